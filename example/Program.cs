// The start: plays the engine's part. It builds the scenes and prefabs in code with the plainest
// objects the scripts need, plays frames at 60 a second, turns typed commands into the on-screen
// buttons and keys, and prints what the screen shows.
using System;
using System.Globalization;
using Stage;
using TelleLio.CannotRise;
using TelleLio.MainGameManager;
using TelleLio.UI;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public const float FRAME_TIME = 1.0f / 60;

    private static GameObject s_Block;
    private static GameObject s_Wall;
    private static Text s_Hud;
    private static GameObject s_Board;
    private static Text s_Score;
    private static Text s_Floor;

    public static void Main(string[] args)
    {
        int seed = Environment.TickCount;
        if (args.Length == 2 && args[0] == "--seed")
        {
            seed = int.Parse(args[1]);
        }
        Start(seed);
        Console.WriteLine(Screen());

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Command(line.Trim()));
        }
    }

    /// <summary>
    /// Registers the prefabs, resources and scenes, then loads "Title".
    /// </summary>
    public static void Start(int seed)
    {
        UnityEngine.Random.InitState(seed);

        Engine.Resource("Fade/FadeCanvas", Engine.Prefab(FadeCanvas));
        foreach (string se in new[] { "Dig01", "Dig02", "Dig03" })
        {
            Engine.Resource("Sound/SE/" + se, new AudioClip(se, 0.5f));
        }
        foreach (string bgm in new[] { "Title_loop", "Stage_loop", "Ending_loop" })
        {
            Engine.Resource("Sound/BGM/" + bgm, new AudioClip(bgm, 60.0f));
        }

        GameObject particle = Engine.Prefab(() => new GameObject("BreakEffect"));
        GameObject ring = Engine.Prefab(() => OParts("Ring"));
        GameObject chalice = Engine.Prefab(() => OParts("Chalice"));
        GameObject ingot = Engine.Prefab(() => OParts("Ingot"));
        s_Block = Engine.Prefab(() =>
        {
            var block = new GameObject("Block");
            block.AddComponent<MeshRenderer>();
            block.AddComponent<BoxCollider>();
            var groundBlock = block.AddComponent<GroundBlock>();
            groundBlock._canMine = true;
            Engine.Set(groundBlock, "m_Particle", particle);
            Engine.Set(groundBlock, "ringOPartsPrefab", ring);
            Engine.Set(groundBlock, "chaliceOPartsPrefab", chalice);
            Engine.Set(groundBlock, "ingotOPartsPrefab", ingot);
            return block;
        });
        s_Wall = Engine.Prefab(() =>
        {
            // 10 units wide, so the walls that Ground.GenerateWall places close the row.
            var wall = new GameObject("Wall");
            wall.transform.localScale = new Vector3(10, 1, 1);
            wall.AddComponent<BoxCollider>();
            return wall;
        });

        Engine.Scene("Title", Shaft);
        Engine.Scene("Main", () =>
        {
            Shaft();
            MainStage();
        });
        Engine.Scene("Credit", () =>
        {
            MainCamera(null);
            new GameObject("ToTitle").AddComponent<ToTitle>();
        });

        Engine.Load("Title");
    }

    /// <summary>
    /// Carries out one typed command, plays a frame and returns what the screen shows.
    /// </summary>
    public static string Command(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var menu = (MainMenu)UnityEngine.Object.FindObjectOfType(typeof(MainMenu));
        float seconds = 0;

        switch (words.Length == 0 ? "" : words[0])
        {
            case "right":
                menu?.RightPushDown();
                break;
            case "left":
                menu?.LeftPushDown();
                break;
            case "x":
                menu?.XPushDown();
                break;
            case "jump":
                menu?.JumpPushDown();
                break;
            case "release":
                menu?.PushUp();
                break;
            case "credit":
                // The credit button is on the score board.
                if (s_Board && s_Board.activeInHierarchy)
                {
                    ((ScoreDisplay)UnityEngine.Object.FindObjectOfType(typeof(ScoreDisplay))).SceneChange();
                }
                break;
            case "space":
                Engine.Key(KeyCode.Space, true);
                Engine.Frame(FRAME_TIME);
                Engine.Key(KeyCode.Space, false);
                return Screen();
            case "wait":
                if (words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    for (int frame = 0; frame < (int)(seconds * 60); frame++)
                    {
                        Engine.Frame(FRAME_TIME);
                    }
                    return Screen();
                }
                goto default;
            default:
                return "commands: right, left, x, jump (buttons, held), release, credit, space, wait SECONDS";
        }

        Engine.Frame(FRAME_TIME);
        return Screen();
    }

    /// <summary>
    /// One line: the scene, the player, the HUD, the score board, the O-Parts and the music.
    /// </summary>
    public static string Screen()
    {
        string screen = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        var player = (CharacterController)UnityEngine.Object.FindObjectOfType(typeof(CharacterController));
        if (player != null)
        {
            screen += " | player " + player.transform.position.x + "," + player.transform.position.y;
        }
        if (s_Hud && s_Hud.text != "")
        {
            screen += " | " + s_Hud.text;
        }
        if (s_Board && s_Board.activeInHierarchy)
        {
            screen += " | " + s_Floor.text + " " + s_Score.text + " [credit]";
        }

        MainGameManager manager = MainGameManager.getInstance;
        if (manager != null)
        {
            screen += " | ingot " + manager.ingotCount + " ring " + manager.ringCount + " chalice " + manager.cheliceCount;
        }

        GameObject bgm = GameObject.Find("BGMStackPrefab");
        AudioSource music = bgm == null ? null : bgm.GetComponent<AudioSource>();
        if (music != null && music.clip != null)
        {
            screen += " | music " + music.clip.name + " " + music.volume.ToString("0.00", CultureInfo.InvariantCulture);
        }
        return screen;
    }

    private static GameObject FadeCanvas()
    {
        var canvas = new GameObject("FadeCanvas");
        var image = new GameObject("FadeImage");
        image.transform.SetParent(canvas.transform);
        image.AddComponent<Image>();
        return canvas;
    }

    private static GameObject OParts(string tag)
    {
        var oParts = new GameObject(tag) { tag = tag };
        oParts.AddComponent<BoxCollider>().isTrigger = true;
        oParts.AddComponent<tansuPickup>();
        oParts.AddComponent<LengthDestroyObj>();
        return oParts;
    }

    private static void MainCamera(Transform holder)
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<UnityEngine.Camera>();
        camera.transform.SetParent(holder);
        if (holder != null)
        {
            camera.transform.localPosition = new Vector3(0, 0, -10);
        }
    }

    /// <summary>
    /// "Title" and "Main": the player on the top row, the shaft and the on-screen menu.
    /// </summary>
    private static void Shaft()
    {
        var player = new GameObject("Player") { tag = "Player" };
        player.transform.position = new Vector3(0, 1, 0);
        player.AddComponent<BoxCollider>();
        player.AddComponent<CharacterController>();
        var cameraPos = new GameObject("CameraPos");
        cameraPos.transform.SetParent(player.transform);
        MainCamera(cameraPos.transform);

        var ground = new GameObject("Ground").AddComponent<Ground>();
        Engine.Set(ground, "blockPrefab", s_Block);
        Engine.Set(ground, "wallPrefab", s_Wall);
        Engine.Set(ground, "oneLineBlocks", 6);
        Engine.Set(ground, "viewableHeight", 10);
        Engine.Set(ground, "canMineTexture", new Material { name = "CanMine" });
        Engine.Set(ground, "cannotMineTexture", new Material { name = "CannotMine" });

        s_Hud = new GameObject("WeponPower").AddComponent<Text>();
        Engine.Set(new GameObject("MainMenu").AddComponent<MainMenu>(), "WeponPower", s_Hud);
        new GameObject("OOPART Label Image");
    }

    /// <summary>
    /// "Main" only: the score board, the barrier, the background and the fade in.
    /// </summary>
    private static void MainStage()
    {
        s_Board = new GameObject("GameEndCanvas");
        s_Score = new GameObject("Score").AddComponent<Text>();
        s_Score.transform.SetParent(s_Board.transform);
        s_Floor = new GameObject("Floor").AddComponent<Text>();
        s_Floor.transform.SetParent(s_Board.transform);
        var scoreDisplay = new GameObject("ScoreDisplay").AddComponent<ScoreDisplay>();
        Engine.Set(scoreDisplay, "text", s_Score);
        Engine.Set(scoreDisplay, "m_GameEndCanvas", s_Board);
        Engine.Set(scoreDisplay, "m_FloorText", s_Floor);

        // Covers every column of the shaft, 5 units above the player.
        var barrier = new GameObject("CannotRise");
        barrier.transform.position = new Vector3(0, 6, 0);
        barrier.transform.localScale = new Vector3(8, 1, 1);
        barrier.AddComponent<BoxCollider>();
        barrier.AddComponent<CannotRise>();

        Engine.Set(new GameObject("BackGround").AddComponent<ScrollBackGround>(), "imageHeight", 40.0f);

        Engine.Set(new GameObject("SceneManager").AddComponent<TelleLio.SceneManager.SceneManager>(), "m_FadeOutObj", FadeCanvas());
    }
}
