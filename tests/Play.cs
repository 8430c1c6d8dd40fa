using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one shared world: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's game anew for each test, plays it with the example's commands, and reads what
/// a player would see and hear.
/// </summary>
public abstract class Play
{
    readonly StringWriter output = new StringWriter();

    protected Play()
    {
        Engine.Out = output;
        Game.Start();
    }

    protected static void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Do(command);
        }
    }

    /// <summary>What was printed since the last call.</summary>
    protected string Heard()
    {
        string printed = output.ToString();
        output.GetStringBuilder().Clear();
        return printed;
    }

    protected static string Text(string name) => Engine.Active<Text>().FirstOrDefault(t => t.name == name)?.text;

    protected static Transform Player => UnityEngine.Object.FindObjectOfType<PlayerController>().transform;

    protected static string[] Inventory() => GameManager.instance.inventoryItems.Select(i => i == null ? "-" : i.itemName).ToArray();

    /// <summary>Plays from the main menu, reads the quest and closes its dialog.</summary>
    protected static string[] StartQuest()
    {
        Do("click Button_Play", "wait 1");
        return Quest();
    }

    /// <summary>The item names that the open quest dialog lists.</summary>
    protected static string[] QuestItems() => Text("Message").Split('\n', StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray();

    /// <summary>Reads the quest from the open dialog and closes it.</summary>
    protected static string[] Quest()
    {
        string[] quest = QuestItems();
        Do("click Button_EndDialog");
        return quest;
    }

    /// <summary>The items in the maze that are neither asked for nor the easter egg.</summary>
    protected static string[] Others(string[] quest) =>
        GameObject.FindGameObjectsWithTag("GameItem").Select(g => g.name.Replace("(Clone)", "")).Except(quest.Append("Backpack")).ToArray();

    protected static void PickUp(string item) => Do($"goto {item}(Clone)", "hold Fire1", "wait 2", "release Fire1");

    protected static void HandIn() => Do("goto Game Official", "hold Fire1", "wait 2", "release Fire1");
}
