// The example host: starts the game at the main menu and plays it from commands typed on standard input
// (or piped from a file), one a line. See README.md for the commands.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    static void Main()
    {
        Game.Start();
        string line;
        while (!Engine.quitting && (line = Console.ReadLine()) != null)
        {
            Do(line);
        }
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Carries out one command. Every command but wait and show runs one frame after it.</summary>
    public static void Do(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1] : "";
        string[] args = arg.Split(' ');
        switch (words[0])
        {
            case "click":
                var button = Engine.Active<Button>().FirstOrDefault(b => b.name == arg);
                if (button == null)
                {
                    Engine.Out.WriteLine("no button " + arg);
                    return;
                }
                button.onClick.Invoke();
                break;
            case "key":
                Input.PressKey(arg);
                break;
            case "hold":
                Input.Hold(args[0], args.Length > 1 ? Number(args[1]) : 1);
                break;
            case "release":
                Input.Release(arg);
                break;
            case "mouse":
                Input.MoveMouse(Number(args[0]), Number(args[1]));
                break;
            case "goto":
                var target = GameObject.Find(arg);
                var player = UnityEngine.Object.FindObjectOfType<PlayerController>();
                if (target == null || player == null)
                {
                    Engine.Out.WriteLine("nothing to go to: " + arg);
                    return;
                }
                // One unit south of the target, at the player's height, facing the target's center.
                Vector3 to = target.transform.position, from = new Vector3(to.x, player.transform.position.y, to.z - 1);
                player.transform.position = from;
                float pitch = MathF.Atan2(from.y - to.y, 1) * 180 / MathF.PI;
                player.transform.rotation = Quaternion.Euler(new Vector3(pitch, 0, 0));
                break;
            case "wait":
                for (int i = int.Parse(arg); i > 0 && !Engine.quitting; i--)
                {
                    Engine.Frame();
                }
                return;
            case "show":
                Show();
                return;
            case "":
                return;
            default:
                Engine.Out.WriteLine("unknown command: " + line);
                return;
        }
        if (!Engine.quitting)
        {
            Engine.Frame();
        }
    }

    /// <summary>Prints the screen: the scene, every active Text, the cursor, the inventory and the player.</summary>
    static void Show()
    {
        Engine.Out.WriteLine("[" + Engine.sceneName + "]");
        foreach (var text in Engine.Active<Text>())
        {
            Engine.Out.WriteLine($"{text.name}: {text.text?.Trim().Replace("\n", " | ")}");
        }
        Engine.Out.WriteLine("cursor: " + Cursor.lockState);
        var slots = GameManager.instance?.inventoryItems;
        if (slots != null && Engine.sceneName == "Game")
        {
            Engine.Out.WriteLine("inventory: " + string.Join(", ", slots.Select(item => item == null ? "-" : item.itemName)));
        }
        var player = UnityEngine.Object.FindObjectOfType<PlayerController>();
        if (player != null)
        {
            Engine.Out.WriteLine($"player: at {player.transform.position} turned {player.transform.rotation}");
        }
    }
}
