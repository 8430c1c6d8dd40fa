/*
 * Drives the game with the text commands of Play (clicks, keys, frame waits, held axes, mouse
 * moves and goto) and checks what a player sees and hears: scene names, UI texts, printed sound
 * and particle lines, positions and the inventory. Every test begins on a freshly started game
 * whose printed output is captured, and Heard returns and clears that output, so each check on it
 * covers only what was printed since the previous call. Board and Win read the results table and
 * play a quest to the win with a chosen delay.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>One test for each job in shared/JOBS.md.</summary>
public class Jobs : Play
{
    [Fact]
    public void MenuButtonsLoadTheirScenesAndQuitEnds()
    {
        // Each scene check follows its click directly, so the test expects a scene to be loaded
        // within the click command itself.
        Do("click Button_About");
        Assert.Equal("Credits", Engine.sceneName);
        Do("click Button_MainMenu");
        Assert.Equal("Main", Engine.sceneName);
        Do("click Button_Play");
        Assert.Equal("Game", Engine.sceneName);
        // One frame lets the level start; escape after the first dialog closes leaves it, so
        // Button_Quit can be clicked and the last printed line must be "quit".
        Do("wait 1", "click Button_EndDialog", "key escape", "click Button_Quit");
        Assert.True(Engine.quitting);
        Assert.EndsWith("quit" + Environment.NewLine, Heard());
    }

    [Fact]
    public void LevelStartsWithItemsPlayerAndAQuestOfFourDistinctItems()
    {
        Do("click Button_Play", "wait 1");
        Assert.NotEmpty(Engine.Active<MeshRenderer>());
        Assert.Equal(20, GameObject.FindGameObjectsWithTag("GameItem").Length);
        Vector3 spawn = GameObject.Find("Spawn Point").transform.position;
        // Only x and z are compared, because the player's height need not match the spawn point's.
        Assert.Equal((spawn.x, spawn.z), (Player.position.x, Player.position.z));
        Assert.Equal("Ready...Set...Scavenge!", Text("Title"));
        Assert.Contains("sound: Ready (Dialog Panel)", Heard());
        // Heard was just cleared, so the four flare lines must be printed during these 250 frames,
        // one for each quest item.
        Do("wait 250");
        string heard = Heard();
        Assert.All(new[] { 1, 2, 3, 4 }, i => Assert.Contains($"particles: Flare {i}", heard));
        // The quest is drawn at random: twenty draws all but surely meet the backpack if it can be drawn.
        for (int draw = 0; draw < 20; draw++)
        {
            // Restarts at the main menu without a new Play, so output still goes to this test's
            // writer.
            Game.Start();
            Do("click Button_Play", "wait 1");
            string[] quest = QuestItems();
            // A distinct count of four proves both that four names are listed and that none
            // repeats.
            Assert.Equal(4, quest.Distinct().Count());
            Assert.DoesNotContain("Backpack", quest);
        }
    }

    [Fact]
    public void ControlsTogglesTheRulesAndBackToTheQuest()
    {
        Do("click Button_Play", "wait 1");
        // Kept so the rules view can be shown to restore the quest text unchanged.
        string quest = Text("Message");
        Do("click Button_Controls");
        Assert.Equal("Here are the rules:", Text("Title"));
        Assert.Equal("Back", Text("Button_Controls"));
        Assert.Contains("sound: Rules", Heard());
        Do("click Button_Controls");
        Assert.Equal("Ready...Set...Scavenge!", Text("Title"));
        Assert.Equal(quest, Text("Message"));
        Assert.Equal("Controls", Text("Button_Controls"));
    }

    [Fact]
    public void TimerStartsWhenTheFirstDialogClosesAndEndsOnEscape()
    {
        // Fifty frames with the first dialog still open leave the timer at zero.
        Do("click Button_Play", "wait 50");
        Assert.Equal("00:00:0", Text("Timer Panel"));
        Do("click Button_EndDialog");
        Assert.Contains("sound: Go (Game Official)", Heard());
        Do("wait 50");
        // The display reads minutes, seconds and tenths, so fifty frames after the dialog closes
        // show as one second.
        Assert.Equal("00:01:0", Text("Timer Panel"));
        Do("key escape");
        // Read right after escape and compared fifty frames later, so the total must stop growing
        // once the level is left.
        float total = GameManager.instance.totalTime;
        Do("wait 50");
        Assert.Equal("Main", Engine.sceneName);
        Assert.Equal(total, GameManager.instance.totalTime);
    }

    [Fact]
    public void PlayerWalksLooksJumpsAndCrouches()
    {
        StartQuest();
        Vector3 start = Player.position;
        // Forward for ten frames, five to coast, sideways for five and five more; ranges rather
        // than exact distances are checked.
        Do("hold Vertical 1", "wait 10", "release Vertical", "wait 5", "hold Horizontal 1", "wait 5", "release Horizontal", "wait 5");
        Assert.InRange(Player.position.z - start.z, 1.5f, 1.8f);
        Assert.InRange(Player.position.x - start.x, 0.7f, 1f);
        Assert.Contains("sound: Footstep", Heard());
        // Mouse x moves turn the player about its y axis; the two moves together must land on 10
        // degrees, to three decimals.
        Do("mouse 1 0", "mouse 2 0");
        Assert.Equal(10, Player.rotation.eulerAngles.y, 3);
        // One frame of Fire3 jumps: ten frames later the player is above 1.2, and fifty more bring
        // it back to 1.
        Do("hold Fire3", "wait 1", "release Fire3", "wait 10");
        Assert.True(Player.position.y > 1.2f);
        // The jump and then the landing must each print a footstep sound.
        Assert.Contains("sound: Footstep", Heard());
        Do("wait 50");
        Assert.Equal(1, Player.position.y, 2);
        Assert.Contains("sound: Footstep", Heard());
        // Holding Fire2 lowers the player from 1 to 0.7 within twenty frames.
        Do("hold Fire2", "wait 20");
        Assert.Equal(0.7f, Player.position.y, 2);
    }

    [Fact]
    public void PickedItemsFillTheSlotsAndBoothsUntilFull()
    {
        string[] quest = StartQuest();
        // Waiting and clearing first keeps the flare lines printed before the pickup out of the
        // later check.
        Do("wait 250");
        Heard();
        PickUp(quest[0]);
        // Empty slots read "-" and the first pickup fills slot 0.
        Assert.Equal(new[] { quest[0], "-", "-", "-" }, Inventory());
        Assert.Contains("sound: Pickup (Sound Manager)", Heard());
        // The picked item must end up under Photo Booth 1's Subject, with its model and the booth
        // camera at fixed local positions.
        Transform booth = GameObject.Find("Photo Booth 1").transform, item = GameObject.Find(quest[0] + "(Clone)").transform;
        Assert.Same(booth.Find("Subject"), item.parent);
        Assert.Equal(new Vector3(0, -0.1f, 0), item.Find("Model").localPosition);
        Assert.Equal(new Vector3(0, 0.5f, -2), booth.Find("Camera").localPosition);
        Do("wait 250");
        Assert.DoesNotContain("particles: Flare 1", Heard());

        // Others leaves out the quest items and the backpack, so extra cannot be asked for.
        string extra = Others(quest)[0];
        // Three more quest items fill the four slots, then extra is tried on a full inventory and
        // must not be stored.
        foreach (string name in quest.Skip(1).Append(extra))
        {
            PickUp(name);
        }
        Assert.Equal(quest, Inventory());
        // The extra item still exists, with z below 20.
        Assert.True(GameObject.Find(extra + "(Clone)").transform.position.z < 20);
    }

    [Fact]
    public void HandingInTooFewListsTheMissingAndTakesTheRest()
    {
        string[] quest = StartQuest();
        string extra = Others(quest)[0];
        PickUp(quest[0]);
        PickUp(extra);
        // One quest item and one extra: the dialog lists the three missing names, each ending in a
        // newline.
        HandIn();
        Assert.Equal("Not Quite...", Text("Title"));
        Assert.Equal("You are still missing:\n" + string.Join("\n", quest.Skip(1)) + "\n", Text("Message"));
        Assert.Contains("sound: Not Quite (Dialog Panel)", Heard());
        Do("wait 1");
        // A frame later the quest item keeps slot 0 and the extra can no longer be found.
        Assert.Equal(new[] { quest[0], "-", "-", "-" }, Inventory());
        Assert.Null(GameObject.Find(extra + "(Clone)"));
    }

    [Fact]
    public void BackpackSetsTheTimerBackUntilItsDialogCloses()
    {
        StartQuest();
        Do("wait 1800");
        PickUp("Backpack");
        HandIn();
        Assert.Equal("Thank You!", Text("Title"));
        // The hand-in leaves the timer at 00:06:1, and it stays there for a hundred frames while
        // the Thank You dialog is open.
        Assert.Equal("00:06:1", Text("Timer Panel"));
        Do("wait 100");
        Assert.Equal("00:06:1", Text("Timer Panel"));
        Do("click Button_EndDialog", "wait 50");
        // Fifty frames after the dialog closes the timer runs again, one second on.
        Assert.Equal("00:07:1", Text("Timer Panel"));
    }

    [Fact]
    public void AllItemsHandedInWinAndTheButtonLoadsTheResults()
    {
        foreach (string item in StartQuest())
        {
            PickUp(item);
        }
        HandIn();
        Assert.Equal("CONGRATULATIONS!", Text("Title"));
        Assert.Equal("Results", Text("Button_EndDialog"));
        Assert.Contains("sound: Congratulations", Heard());
        string time = Text("Timer Panel");
        // A hundred frames must not change the time once all items are handed in.
        Do("wait 100");
        Assert.Equal(time, Text("Timer Panel"));
        Do("click Button_EndDialog");
        Assert.Equal("Results", Engine.sceneName);
    }

    /// <summary>
    /// Pairs Text objects named Name and Time in the order Engine.Active returns them; Zip stops at
    /// the shorter list.
    /// </summary>
    static (string name, string time)[] Board()
    {
        var names = Engine.Active<UnityEngine.UI.Text>().Where(t => t.name == "Name").Select(t => t.text);
        var times = Engine.Active<UnityEngine.UI.Text>().Where(t => t.name == "Time").Select(t => t.text);
        return names.Zip(times).ToArray();
    }

    /// <summary>
    /// The wait before the hand-in makes a round slower by that many frames; one frame after
    /// closing the dialog lets Results load.
    /// </summary>
    static void Win(string[] quest, int waitFrames)
    {
        foreach (string item in quest)
        {
            PickUp(item);
        }
        Do($"wait {waitFrames}");
        HandIn();
        Do("click Button_EndDialog", "wait 1");
    }

    [Fact]
    public void ResultsRankThePlayerAmongRivalsAndKeepTheBestTime()
    {
        Win(StartQuest(), 0);
        var board = Board();
        Assert.Contains("sound: Results Music", Heard());
        // Seven ranked rows, then the personal best row.
        Assert.Equal(8, board.Length);
        Assert.All(board, row => Assert.Matches(@"^\d\d : \d\d : \d\d\d$", row.time));
        // Ordinal order works as time order because every time is zero-padded to the same width,
        // as the pattern above requires.
        Assert.Equal(board.Take(7).Select(r => r.time).OrderBy(t => t, StringComparer.Ordinal), board.Take(7).Select(r => r.time));
        Assert.Equal(7, board.Take(7).Select(r => r.name).Distinct().Count());
        Assert.Contains("You", board.Take(7).Select(r => r.name));
        string first = board.Single(r => r.name == "You").time;
        Assert.Equal(("Personal Best", first), board[7]);

        Do("click Button_PlayAgain", "wait 1");
        Assert.Equal("Ready...Set...Scavenge!", Text("Title"));
        Assert.Equal("Go!", Text("Button_EndDialog"));
        // The second round waits 500 frames, so its time must sort after the first while Personal
        // Best keeps the first.
        Win(Quest(), 500);
        board = Board();
        Assert.True(string.CompareOrdinal(board.Single(r => r.name == "You").time, first) > 0);
        Assert.Equal(("Personal Best", first), board[7]);
    }

    [Fact]
    public void KeysWorkInPlayAndNotWhileADialogIsOpen()
    {
        StartQuest();
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // Tab unlocks the cursor; the second tab below locks it again before the mouse moves.
        Do("key tab");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Do("key tab", "mouse 0 1", "mouse 0 1");
        // Two mouse y moves pitch the player to 5 degrees.
        Assert.Equal(5, Player.rotation.eulerAngles.x, 3);
        // After v, one more mouse move leaves the pitch at 0.
        Do("key v", "mouse 0 1");
        Assert.Equal(0, Player.rotation.eulerAngles.x, 3);
        // M silences sound: thirty frames of walking print no sound line, and the second m turns
        // it back on.
        Do("key m");
        Heard();
        Do("hold Vertical 1", "wait 30", "release Vertical");
        Assert.DoesNotContain("sound:", Heard());
        Do("key m");
        HandIn();
        // With the hand-in dialog open, escape does not leave the level and the cursor stays
        // unlocked.
        Do("key tab", "key escape");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.Equal("Game", Engine.sceneName);
        Do("click Button_EndDialog", "key escape");
        Assert.Equal("Main", Engine.sceneName);
    }

    [Fact]
    public void EachSceneLoopsItsMusicAndBPausesIt()
    {
        Do("wait 3001");
        // Two Main Music lines within 3001 frames show the track was started again.
        Assert.Equal(2, Regex.Matches(Heard(), "sound: Main Music").Count);
        Do("click Button_About", "wait 1");
        Assert.Contains("sound: Credits Music", Heard());
        Do("click Button_MainMenu");
        StartQuest();
        Assert.Contains("sound: Game Music", Heard());
        Do("key b");
        Assert.Contains("paused: Game Music", Heard());
        Do("key b");
        string heard = Heard();
        Assert.Contains("resumed: Game Music", heard);
        // Resuming must not restart the track; it is printed once more over the next 3000 frames.
        Assert.DoesNotContain("sound: Game Music", heard);
        Do("wait 3000");
        Assert.Single(Regex.Matches(Heard(), "sound: Game Music"));
    }
}
