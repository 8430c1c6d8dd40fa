/*
 * Checks the rules beneath the jobs on the level built from Game.maze: floors and walls made of
 * scaled bricks that cover its cells exactly, items on its item cells with flares over the quest
 * items, the timer display's formatting and limits, and the quest event channel. Cells and
 * MazeCells turn bricks and maze characters into one integer (x, z) grid so the two can be
 * compared.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>The rules that the jobs rest on, on the example's own level.</summary>
public class Rules : Play
{
    /// <summary>
    /// A brick is centred on its position, so its cells start half its scale below it: x 6.5 with
    /// scale 3 gives (int)5, then cells 5, 6 and 7.
    /// </summary>
    static IEnumerable<(int x, int z)> Cells(Transform brick)
    {
        Vector3 p = brick.position, s = brick.localScale;
        for (int x = 0; x < s.x; x++)
        {
            for (int z = 0; z < s.z; z++)
            {
                yield return ((int)(p.x - s.x / 2) + x, (int)(p.z - s.z / 2) + z);
            }
        }
    }

    /// <summary>
    /// The last text row is z 0, so rows are read from the bottom up; every row is taken to be as
    /// long as the first.
    /// </summary>
    static IEnumerable<(int x, int z)> MazeCells(char kind) =>
        from z in Enumerable.Range(0, Game.maze.Length)
        from x in Enumerable.Range(0, Game.maze[0].Length)
        where Game.maze[Game.maze.Length - 1 - z][x] == kind
        select (x, z);

    [Fact]
    public void FloorsMergeIntoRectanglesAndWallsIntoRunsOfAtMostMaxRun()
    {
        Do("click Button_Play", "wait 1");
        var bricks = Engine.Active<MeshRenderer>().ToList();
        // Floors lie below y 0 and every other brick is a wall.
        var floors = bricks.Where(b => b.transform.position.y < 0).ToList();
        var walls = bricks.Except(floors).ToList();

        var floorCells = new Dictionary<(int x, int z), string>();
        foreach (var floor in floors)
        {
            Vector3 s = floor.transform.localScale;
            // Carpet repeats its texture once per cell, other floors once per two cells.
            float texScale = floor.material.name == "Carpet" ? 1 : 0.5f;
            Assert.Equal(new Vector2(s.x, s.z) * texScale, floor.material.GetTextureScale("_MainTex"));
            // TryAdd fails on a cell already taken, so no two floors may overlap.
            Assert.All(Cells(floor.transform), cell => Assert.True(floorCells.TryAdd(cell, floor.material.name)));
        }
        Assert.Equal(5, floors.Count);
        // Five floors must cover all 13 by 11 cells, with carpet on x 4 to 8 and z 3 to 7.
        Assert.Equal(13 * 11, floorCells.Count);
        Assert.All(floorCells, c => Assert.Equal(c.Key.x is >= 4 and <= 8 && c.Key.z is >= 3 and <= 7 ? "Carpet" : "Floor", c.Value));

        var wallCells = new List<(int, int)>();
        foreach (var wall in walls)
        {
            Vector3 s = wall.transform.localScale;
            // Walls are one cell thick and at most eight long.
            Assert.Equal(1, Mathf.Min(s.x, s.z));
            Assert.InRange(Mathf.Max(s.x, s.z), 1, 8);
            Assert.Equal(new Vector2(Mathf.Max(s.x, s.z), 1) * 0.5f, wall.material.GetTextureScale("_MainTex"));
            wallCells.AddRange(Cells(wall.transform));
        }
        Assert.Equal(11, walls.Count);
        // Comparing sorted lists means every wall cell is a '#' cell and every '#' cell is covered
        // exactly once.
        Assert.Equal(MazeCells('#').OrderBy(c => c), wallCells.OrderBy(c => c));
    }

    [Fact]
    public void ItemsTakeATileEachQuestItemsAreFlaredAndAnUnknownItemStaysAtZero()
    {
        Do("click Button_Play");
        var grid = GameObject.Find("Items Grid").GetComponent<TileToItems>();
        Do("wait 1");
        string[] quest = Quest();
        var items = GameObject.FindGameObjectsWithTag("GameItem");
        // Each item sits in the middle of its 'i' cell, half a unit from the cell's corner.
        Assert.Equal(MazeCells('i').Select(c => (c.x + 0.5f, c.z + 0.5f)).OrderBy(c => c),
            items.Select(i => (i.transform.position.x, i.transform.position.z)).OrderBy(c => c));
        for (int i = 0; i < quest.Length; i++)
        {
            Vector3 item = GameObject.Find(quest[i] + "(Clone)").transform.position;
            // Flare i+1 stands over the quest's item i, at height 1.
            Assert.Equal(new Vector3(item.x, 1, item.z), GameObject.Find("Flare " + (i + 1)).transform.position);
        }
        // An item id of None is placed at the origin.
        Assert.Equal(new[] { Vector3.zero }, grid.PlaceItems(new[] { GameItem.ItemId.None }));
    }

    [Fact]
    public void TimerShowsOnlyNewTenthsStopsAtMaxMinutesAndIsNeverSetBelowZero()
    {
        Do("click Button_Play", "wait 1");
        var timer = GameObject.Find("Timer Panel").GetComponent<TimerDisplay>();
        // The last argument shows as tenths: 300 gives 3.
        timer.SetTimer(1, 2, 300);
        Assert.Equal("01:02:3", Text("Timer Panel"));
        // 350 is still 3 tenths, so the display is not redrawn even though the seconds changed.
        timer.SetTimer(1, 3, 350);
        Assert.Equal("01:02:3", Text("Timer Panel"));
        // Sixty minutes is held at 59:59:9.
        timer.SetTimer(60, 0, 0);
        Assert.Equal("59:59:9", Text("Timer Panel"));
        Do("click Button_EndDialog", "wait 100");
        // A backpack handed in a hundred frames into play would set the timer below zero; it shows
        // 00:00:0 instead.
        PickUp("Backpack");
        HandIn();
        Assert.Equal("00:00:0", Text("Timer Panel"));
    }

    [Fact]
    public void EventsReachTheirSubscribersUntilUnsubscribed()
    {
        var events = EventManager.instance.questEvents;
        var heard = new List<int>();
        UnityAction<int> listener = heard.Add;
        // A trigger with no subscribers does nothing; only the Ping sent while subscribed is
        // heard.
        events.Trigger("Nobody", 1);
        events.Subscribe("Ping", listener);
        events.Trigger("Ping", 2);
        events.Trigger("Pong", 3);
        events.Unsubscribe("Ping", listener);
        events.Trigger("Ping", 4);
        Assert.Equal(new[] { 2 }, heard);
    }
}
