// The host's part of the game, which the Unity editor would hold: the prefabs and the four scenes in
// build order, each with just the objects and settings that the scripts look up or need. The art is a
// blank placeholder: clips with a name and a length, plain materials and sprites.
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// Builds every object of the game in code. MakePrefabs fills the static prefab fields below, and
/// MainMenu and Level read them, so those two builders rely on MakePrefabs having run first. Start
/// hands all five builders to Engine.Start, pairing each scene name with its builder.
/// </summary>
public static class Game
{
    /// <summary>The maze, top row first: # wall, i item tile, S spawn point, O the official.</summary>
    public static readonly string[] maze =
    {
        "#############",
        "#....#####..#",
        "#.i#i.i.i.i.#",
        "#..#........#",
        "#.i#i.i.i.i.#",
        "#O.#.....#..#",
        "#.i.i.i.i#i.#",
        "#........#..#",
        "#.i.i.i.i#i.#",
        "#S..........#",
        "#############",
    };

    /// <summary>
    /// Prefabs shared by the scene builders. Each stays null until MakePrefabs assigns it, and the
    /// scenes are handed these same objects rather than new ones.
    /// </summary>
    static GameObject player, canvas, itemList, brick;
    static RenderTexture[] inventoryTextures;
    static GameItem[] items;

    /// <summary>
    /// Lengths are in seconds. Every clip made through Sound gets the default of 1, while Music
    /// passes 60.
    /// </summary>
    static AudioClip Clip(string name, float length = 1) => new AudioClip(name, length);

    /// <summary>Starts the game anew at the main menu.</summary>
    public static void Start() =>
        Engine.Start(MakePrefabs, ("Main", MainMenu), ("Credits", Credits), ("Results", Results), ("Game", Level));

    static GameObject Make(string name, Transform parent = null, string tag = "Untagged", string layer = "Default")
    {
        var go = new GameObject(name) { tag = tag, layer = LayerMask.NameToLayer(layer) };
        go.transform.parent = parent;
        // Setting the parent keeps the world position, which would leave the child offset by minus
        // the parent's position. Resetting it here puts every new child at its parent's origin;
        // for a root object it is already zero.
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    /// <summary>
    /// The scale arguments default to 1, so a call that gives only a position also resets the
    /// scale. For a child the position is local, and it is multiplied by the parent's scale in
    /// world space.
    /// </summary>
    static GameObject Place(GameObject go, float x, float y, float z, float scaleX = 1, float scaleY = 1, float scaleZ = 1)
    {
        go.transform.localPosition = new Vector3(x, y, z);
        go.transform.localScale = new Vector3(scaleX, scaleY, scaleZ);
        return go;
    }

    static Text Label(GameObject go, string text)
    {
        var label = go.AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Each call adds a new AudioSource with a new clip of its own. Several calls on one object, as
    /// on the dialog panel, give several sources side by side.
    /// </summary>
    static AudioSource Sound(GameObject go, string clip)
    {
        var source = go.AddComponent<AudioSource>();
        source.clip = Clip(clip);
        return source;
    }

    static void MakePrefabs()
    {
        player = Place(Make("Player"), 0, 0, 0, 0.5f, 2, 0.5f);
        player.AddComponent<Rigidbody>();
        player.AddComponent<BoxCollider>();
        var controller = player.AddComponent<PlayerController>();
        controller.distanceToGround = 1.1f;
        controller.jumpImpulse = 3;
        // Each foot is a child at the player's origin with its own source, and both play a clip
        // named Footstep.
        controller.audioLeftFoot = Sound(Make("Left Foot", player.transform), "Footstep");
        controller.audioRightFoot = Sound(Make("Right Foot", player.transform), "Footstep");

        canvas = Make("Game Canvas");
        var timerPanel = Make("Timer Panel", canvas.transform);
        var timer = timerPanel.AddComponent<TimerDisplay>();
        timer.textGroup = new[] { Label(timerPanel, "00:00:0") };
        timer.maxMinutes = 59;
        var dialogPanel = Make("Dialog Panel", canvas.transform);
        var dialog = dialogPanel.AddComponent<DialogDisplay>();
        dialog.title = Label(Make("Title", dialogPanel.transform), "");
        dialog.message = Label(Make("Message", dialogPanel.transform), "");
        var endDialog = Make("Button_EndDialog", dialogPanel.transform, "NavButton");
        dialog.button = endDialog.AddComponent<Button>();
        dialog.buttonText = Label(endDialog, "Go!");
        var controls = Make("Button_Controls", dialogPanel.transform, "NavButton");
        dialog.controls = controls.AddComponent<Button>();
        dialog.controlsText = Label(controls, "Controls");
        dialog.ready = Sound(dialogPanel, "Ready");
        dialog.notQuite = Sound(dialogPanel, "Not Quite");
        dialog.congrats = Sound(dialogPanel, "Congratulations");
        dialog.rules = Sound(dialogPanel, "Rules");
        dialog.easterEgg = Sound(dialogPanel, "Easter Egg");

        var pickup = Clip("Pickup");
        // One item per ItemId except None, in the order Enum.GetValues returns them, which is by
        // value.
        items = System.Enum.GetValues<GameItem.ItemId>().Where(id => id != GameItem.ItemId.None).Select(id =>
        {
            // Inserts a space between a lower-case and an upper-case letter, and before the last
            // capital of a run that is followed by a lower-case letter: RedHat gives Red Hat, and
            // ABCWord gives ABC Word. The result is both the object's name and the itemName
            // printed for the inventory.
            string itemName = Regex.Replace(id.ToString(), "(?<=[a-z])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
            // Items are root objects at half scale, with both tag and layer set to GameItem.
            var item = Place(Make(itemName, null, "GameItem", "GameItem"), 0, 0, 0, 0.5f, 0.5f, 0.5f);
            item.AddComponent<BoxCollider>();
            var gameItem = item.AddComponent<GameItem>();
            gameItem.itemName = itemName;
            gameItem.itemId = id;
            gameItem.body = item.AddComponent<Rigidbody>();
            gameItem.center = new Vector3(0, -0.1f, 0);
            gameItem.cameraAngle = new Vector3(20, 30, 0);
            gameItem.cameraDistance = 1.5f;
            // All items share the one Pickup clip made above.
            gameItem.pickupSound = new GameItem.PickupSound { clip = pickup };
            Make("Model", item.transform);
            return gameItem;
        }).ToArray();
        itemList = Make("Item List");
        // ItemList holds the same array, not a copy.
        itemList.AddComponent<ItemList>().itemList = items;

        brick = Make("Brick", null, "Untagged", "Ground");
        brick.AddComponent<BoxCollider>();
        brick.AddComponent<MeshRenderer>().materials = new[] { new Material("Plain") };

        // Range(1, 4) counts four values starting at 1, so the textures are Slot 1 to Slot 4.
        inventoryTextures = Enumerable.Range(1, 4).Select(i => new RenderTexture { name = "Slot " + i }).ToArray();
    }

    /// <summary>
    /// Every scene builder calls this, so each scene gets its own Music Manager. The AudioSource is
    /// added before MusicManager, so it is already on the object when MusicManager is added.
    /// </summary>
    static void Music()
    {
        var go = Make("Music Manager");
        go.AddComponent<AudioSource>();
        var music = go.AddComponent<MusicManager>();
        music.mainMenu = Clip("Main Music", 60);
        music.playGame = Clip("Game Music", 60);
        music.credits = Clip("Credits Music", 60);
        music.results = Clip("Results Music", 60);
    }

    static void NavButtons(params string[] names)
    {
        foreach (string name in names)
        {
            var go = Make(name, null, "NavButton");
            go.AddComponent<Button>();
            // The label is the name less its first seven characters, so every name must start with
            // Button_: Button_PlayAgain shows PlayAgain. A name shorter than seven characters
            // throws.
            Label(go, name.Substring("Button_".Length));
        }
    }

    /// <summary>
    /// Only this scene creates the event, game, UI and sound managers. It hands the game manager
    /// the player prefab and the four inventory textures, and the UI manager the canvas prefab.
    /// </summary>
    static void MainMenu()
    {
        Make("Event Manager").AddComponent<EventManager>();
        var gameManager = Make("Game Manager").AddComponent<GameManager>();
        gameManager.playerPrefab = player;
        gameManager.inventoryTextures = inventoryTextures;
        Make("UI Manager").AddComponent<UI_Manager>().gameCanvasPrefab = canvas;
        var sound = Make("Sound Manager");
        sound.AddComponent<SoundManager>();
        sound.AddComponent<AudioSource>();
        Music();
        NavButtons("Button_Play", "Button_About", "Button_Quit");
    }

    static void Credits()
    {
        Music();
        NavButtons("Button_MainMenu");
    }

    static void Results()
    {
        Music();
        var board = Make("Results Board");
        board.AddComponent<GameResultCreator>();
        var container = Make("HighScoreContainer", board.transform);
        // Built with new GameObject rather than Make, because a RectTransform replaces the
        // Transform only while the object has no parent. The parent is therefore set only after
        // the RectTransform is added.
        var entry = new GameObject("ScoreEntry");
        entry.AddComponent<RectTransform>();
        entry.transform.parent = container.transform;
        Label(Make("Name", entry.transform), "");
        Label(Make("Time", entry.transform), "");
        NavButtons("Button_PlayAgain", "Button_MainMenu");
    }

    /// <summary>
    /// Materials are made one per tile name, in the same order, and textureScale is passed as a
    /// parallel array: for the floor, 0.5 goes with Floor and 1 goes with Carpet.
    /// </summary>
    static TileToBricks Bricks(string name, TileToBricks.BrickType type, float offsetY, string[] tileNames, float[] textureScale)
    {
        var go = Make(name);
        var bricks = go.AddComponent<TileToBricks>();
        bricks.tileMap = go.AddComponent<Tilemap>();
        bricks.brickPrefab = brick;
        bricks.brickType = type;
        bricks.centerOffset = new Vector3(0.5f, offsetY, 0.5f);
        bricks.tileNames = tileNames;
        bricks.materials = tileNames.Select(n => new Material(n)).ToArray();
        bricks.textureScale = textureScale;
        return bricks;
    }

    static void Level()
    {
        Music();
        var floor = Bricks("Floor", TileToBricks.BrickType.Floor, -0.5f, new[] { "Floor", "Carpet" }, new[] { 0.5f, 1f });
        var walls = Bricks("Walls", TileToBricks.BrickType.Wall, 0.5f, new[] { "Wall" }, new[] { 0.5f });
        // Offset by half a cell in x and z, the same half cell that is added to the spawn point
        // and official positions below.
        var grid = Place(Make("Items Grid"), 0.5f, 0, 0.5f);
        var itemsGrid = grid.AddComponent<TileToItems>();
        itemsGrid.tileMap = grid.AddComponent<Tilemap>();
        itemsGrid.itemListPrefab = itemList;

        Tile floorTile = new Tile { sprite = new Sprite { name = "Floor" } }, carpet = new Tile { sprite = new Sprite { name = "Carpet" } };
        Tile wall = new Tile { sprite = new Sprite { name = "Wall" } }, itemTile = new Tile { sprite = new Sprite { name = "Item" } };
        // z counts rows from the bottom of the maze text, so the top string has the highest z. S
        // sits in the second string from the bottom, which gives z = 1 and x = 1, so the spawn
        // point lands at (1.5, 1, 1.5).
        for (int z = 0; z < maze.Length; z++)
        {
            // Every row is read with the first row's width; all rows are 13 characters.
            for (int x = 0; x < maze[0].Length; x++)
            {
                char cell = maze[maze.Length - 1 - z][x];
                var at = new Vector3Int(x, z, 0);
                // Every cell, walls included, gets a floor tile. A 5 by 5 square, x 4 to 8 and z 3
                // to 7, gets carpet instead.
                floor.tileMap.SetTile(at, x >= 4 && x <= 8 && z >= 3 && z <= 7 ? carpet : floorTile);
                // Cells holding a dot get only the floor tile.
                if (cell == '#')
                {
                    walls.tileMap.SetTile(at, wall);
                }
                else if (cell == 'i')
                {
                    itemsGrid.tileMap.SetTile(at, itemTile);
                }
                else if (cell == 'S')
                {
                    Place(Make("Spawn Point"), x + 0.5f, 1, z + 0.5f);
                }
                else if (cell == 'O')
                {
                    // O stands in the sixth string from the top, so z = 5 and x = 1, and the
                    // official is placed at (1.5, 1, 5.5).
                    var go = Place(Make("Game Official", null, "Official", "Official"), x + 0.5f, 1, z + 0.5f, 0.6f, 2, 0.6f);
                    go.AddComponent<BoxCollider>();
                    var official = go.AddComponent<GameOfficial>();
                    official.animator = go.AddComponent<Animator>();
                    official.go = Sound(go, "Go");
                    official.easterEgg = GameItem.ItemId.Backpack;
                    // Four flares, Flare 1 to Flare 4, each with its own ParticleSystem. They are
                    // root objects, not children of the official.
                    official.flares = Enumerable.Range(1, 4).Select(i =>
                    {
                        var flare = Make("Flare " + i).AddComponent<ItemFlare>();
                        flare.flareSystem = flare.gameObject.AddComponent<ParticleSystem>();
                        return flare;
                    }).ToArray();
                }
            }
        }

        // Four booths at x 100, 110, 120 and 130, z 100, well away from the maze, which spans 0 to
        // 13 in x and 0 to 11 in z. Each camera sits 2 units back in z and 0.5 up, so the first is
        // at (100, 0.5, 98), while the subject sits at the booth's origin.
        for (int i = 0; i < 4; i++)
        {
            var booth = Place(Make("Photo Booth " + (i + 1), null, "PhotoBooth"), 100 + 10 * i, 0, 100).AddComponent<PhotoBooth>();
            booth.camera = Place(Make("Camera", booth.transform), 0, 0.5f, -2).AddComponent<Camera>();
            booth.subject = Make("Subject", booth.transform);
        }
    }
}
