/*
 * Checks the scripts the game rests on: the HUD, scene fades, sound effects, music, camera shake,
 * the background's follow, the end score count-up, the singletons and a plane collider for dynamic
 * bones. Tests start from Title with Program.Start(1), or from Main through PlayTests.StartMain,
 * and advance time either with "wait" commands or with single Engine.Frame calls when a change
 * must show within one frame. Assertions read objects found by name, the active scene's name, and
 * the text returned by Program.Command and Program.Screen. The plane collider test builds its own
 * object and never starts the program.
 */
using System;
using System.IO;
using TelleLio.MainGameManager;
using TelleLio.SoundManager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The scripts that the game rests on, in the scenes that the start builds.
/// </summary>
public class SystemTests
{
    private static string Scene() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    /// <summary>
    /// In Title the HUD shows no level text and its label image is inactive; after Main loads, both
    /// show. Placing the player at y -25 makes the floor read 3F within 0.05 s.
    /// </summary>
    [Fact]
    public void HudShowsLevelAndFloorOnlyInMain()
    {
        Program.Start(1);
        GameObject label = GameObject.Find("OOPART Label Image");
        Assert.DoesNotContain("Level", Program.Command("wait 0.1"));
        Assert.False(label.activeInHierarchy);

        PlayTests.StartMain();
        Assert.Contains("| Level: 1 Floor: 1F |", Program.Screen());
        Assert.True(GameObject.Find("OOPART Label Image").activeInHierarchy);
        PlayTests.Player().position = new Vector3(0, -25, 0);
        Assert.Contains("Floor: 3F", Program.Command("wait 0.05"));
    }

    /// <summary>
    /// A faded change keeps Title loaded until the fade finishes. At 0.5 s the image is about half
    /// opaque, and by 1.1 s Credit is active. Passing false loads Main in the very next frame, and
    /// the FadeCanvas found there fades out over about a second and is then destroyed.
    /// </summary>
    [Fact]
    public void ChangeSceneLoadsOnceFadedOrAtOnceAndFadeOutIsRemoved()
    {
        Program.Start(1);
        Program.Command("wait 0.1");
        TelleLio.SceneManager.SceneManager.Instance.ChangeScene("Credit");
        // The fade canvas is looked up only after ChangeScene, because the clone it finds does not
        // exist before the call.
        Image fade = GameObject.Find("FadeCanvas(Clone)").transform.Find("FadeImage").GetComponent<Image>();
        Program.Command("wait 0.5");
        Assert.Equal("Title", Scene());
        Assert.InRange(fade.color.a, 0.4f, 0.6f);
        Program.Command("wait 0.6");
        Assert.Equal("Credit", Scene());

        TelleLio.SceneManager.SceneManager.Instance.ChangeScene("Main", false);
        Engine.Frame(Program.FRAME_TIME);
        Assert.Equal("Main", Scene());
        GameObject fadeOut = GameObject.Find("FadeCanvas");
        Program.Command("wait 0.5");
        Assert.InRange(fadeOut.transform.Find("FadeImage").GetComponent<Image>().color.a, 0.4f, 0.6f);
        Program.Command("wait 0.6");
        Assert.True(fadeOut == null);
    }

    /// <summary>
    /// Playing Dig01 twice at once leaves the camera with 2 children, and Dig02 raises the count to
    /// 3. After 0.6 s, Dig01 plays again on a pooled source, so the count stays at 3.
    /// </summary>
    [Fact]
    public void SEPlaysANameOncePerWindowOnPooledSourcesAndReportsWhatIsMissing()
    {
        Program.Start(1);
        Program.Command("wait 0.1");
        Transform camera = Camera.main.transform;
        SoundManager.Instance.SEPlay("Dig01");
        SoundManager.Instance.SEPlay("Dig01");
        Assert.Equal(2, camera.childCount);
        SoundManager.Instance.SEPlay("Dig02");
        Assert.Equal(3, camera.childCount);
        Program.Command("wait 0.6");
        SoundManager.Instance.SEPlay("Dig01");
        Assert.Equal(3, camera.childCount);

        // Console output goes to a StringWriter so the logged messages can be read. The last line
        // restores standard output with AutoFlush so later tests still print.
        var log = new StringWriter();
        Console.SetOut(log);
        SoundManager.Instance.SEPlay("Missing");
        Assert.Contains("SE読み込み失敗", log.ToString());
        // Registers a new empty scene, so loading it leaves no main camera; SEPlay then logs a
        // message and makes no SEStackPrefab.
        Engine.Scene("NoCamera", () => { });
        Engine.Load("NoCamera");
        SoundManager.Instance.SEPlay("Dig01");
        Assert.Contains("メインカメラが読み込まれていません", log.ToString());
        Assert.Null(GameObject.Find("SEStackPrefab"));
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
    }

    /// <summary>
    /// Title_loop reaches full volume by 1.1 s. A new track first fades the old one, which reads
    /// 0.5 at 0.45 s, then starts the new one silent (0.0 by 1.05 s) and raises it to 1.00 within
    /// another second. An empty name leaves no music at all.
    /// </summary>
    [Fact]
    public void BGMFadesOutThenInSilenceOrSwitchesAtOnce()
    {
        Program.Start(1);
        Assert.Contains("music Title_loop 1.00", Program.Command("wait 1.1"));
        SoundManager.Instance.BGMPlay("Stage_loop");
        Assert.Contains("music Title_loop 0.5", Program.Command("wait 0.45"));
        Assert.Contains("music Stage_loop 0.0", Program.Command("wait 0.6"));
        Assert.Contains("music Stage_loop 1.00", Program.Command("wait 1"));
        SoundManager.Instance.BGMPlay("");
        Assert.DoesNotContain("music", Program.Command("wait 1.1"));

        // A change without fade during a fade plays at full volume.
        SoundManager.Instance.BGMPlay("Stage_loop");
        Assert.Contains("music Stage_loop 0.5", Program.Command("wait 0.5"));
        // With fade turned off, the callback runs inside BGMPlay itself, and the screen already
        // shows Ending_loop at 1.00 before any frame runs.
        bool ran = false;
        SoundManager.Instance.BGMPlay("Ending_loop", false, () => ran = true);
        Assert.True(ran);
        Assert.Contains("music Ending_loop 1.00", Program.Screen());
    }

    /// <summary>
    /// Shake moves CameraPos while it runs and, after 0.6 s in all, puts it back exactly at the
    /// local position it had before, (1, 2, 0).
    /// </summary>
    [Fact]
    public void ShakeMovesCameraPosAndEndsWhereItStarted()
    {
        PlayTests.StartMain();
        Transform cameraPos = GameObject.Find("CameraPos").transform;
        cameraPos.localPosition = new Vector3(1, 2, 0);
        MainGameManager.Instance.Shake(null, 0.5f, 0.12f);
        Program.Command("wait 0.1");
        Assert.NotEqual(new Vector3(1, 2, 0), cameraPos.localPosition);
        Program.Command("wait 0.5");
        Assert.Equal(new Vector3(1, 2, 0), cameraPos.localPosition);
    }

    /// <summary>
    /// Each move takes effect in a single frame. The background stays at 0 with the player at -9,
    /// goes to -10 with the player at -10, and returns to 0 with the player at 5.
    /// </summary>
    [Fact]
    public void BackgroundFollowsPastAQuarterImageAndNeverRises()
    {
        PlayTests.StartMain();
        Transform background = GameObject.Find("BackGround").transform;
        PlayTests.Player().position = new Vector3(0, -9, 0);
        Engine.Frame(Program.FRAME_TIME);
        Assert.Equal(0, background.position.y);
        PlayTests.Player().position = new Vector3(0, -10, 0);
        Engine.Frame(Program.FRAME_TIME);
        Assert.Equal(-10, background.position.y);
        PlayTests.Player().position = new Vector3(0, 5, 0);
        Engine.Frame(Program.FRAME_TIME);
        Assert.Equal(0, background.position.y);
        // A player in place of a destroyed one is found and followed.
        Object.Destroy(PlayTests.Player().gameObject);
        // The replacement player is found through its CharacterController; within two frames the
        // background is at -40 or lower.
        new GameObject("Player").AddComponent<CharacterController>().transform.position = new Vector3(0, -40, 0);
        Engine.Frame(Program.FRAME_TIME);
        Engine.Frame(Program.FRAME_TIME);
        Assert.True(background.position.y <= -40);
    }

    /// <summary>
    /// Before GameEnd, a 1000-point add leaves the score text empty even after 2.5 s. After
    /// GameEnd, the count is part way, between 1 and 999, at 1 s.
    /// </summary>
    [Fact]
    public void ScoreCountsUpToTheExactScoreOnlyWhileShown()
    {
        Program.Start(1);
        Engine.Load("Main");
        Text score = GameObject.Find("GameEndCanvas").transform.Find("Score").GetComponent<Text>();
        var display = (ScoreDisplay)Object.FindObjectOfType(typeof(ScoreDisplay));
        Program.Command("wait 0.1");
        display.OnAddScore(1000);
        Program.Command("wait 2.5");
        Assert.Equal("", score.text);

        display.GameEnd();
        display.OnAddScore(1000);
        Program.Command("wait 1");
        Assert.InRange(int.Parse(score.text.Substring("SCORE:".Length)), 1, 999);
        // Frames of 0.3 s end the count short of 2 s: only the last line shows the exact score.
        for (int frame = 0; frame < 8; frame++)
        {
            // Eight frames of 0.3 s advance 2.4 s in total.
            Engine.Frame(0.3f);
        }
        Assert.Equal("SCORE:1000", score.text);
    }

    /// <summary>
    /// getInstance stays null until Instance is read, and that read makes an object named
    /// MainGameManager. A second manager added to Copy is removed in the next frame, while Copy
    /// itself survives, as the object's bool conversion shows. Loading Main destroys the first
    /// manager, and Instance then gives a different one.
    /// </summary>
    [Fact]
    public void SingletonsFindOrMakeOneAndRemoveASecondCopy()
    {
        Program.Start(1);
        Assert.Null(MainGameManager.getInstance);
        MainGameManager manager = MainGameManager.Instance;
        Assert.Equal("MainGameManager", manager.gameObject.name);
        Assert.Same(manager, MainGameManager.getInstance);

        var copy = new GameObject("Copy");
        copy.AddComponent<MainGameManager>();
        Engine.Frame(Program.FRAME_TIME);
        Assert.Null(copy.GetComponent<MainGameManager>());
        Assert.True(copy);

        Engine.Load("Main");
        Assert.True(manager == null);
        Assert.NotSame(manager, MainGameManager.Instance);
    }

    [Fact]
    public void PlaneColliderKeepsAParticleOnItsSide()
    {
        // A plane along Y at y 1 with the default bound moves a particle at y 0.7 to 1 and reports
        // a hit, but leaves a particle at 1.5 alone. With Bound.Inside, the particle at 1.5 is
        // moved to 1 instead.
        var plane = new GameObject("Plane").AddComponent<DynamicBonePlaneCollider>();
        plane.m_Direction = DynamicBoneColliderBase.Direction.Y;
        plane.transform.position = new Vector3(0, 1, 0);

        var particle = new Vector3(2, 0.7f, 0);
        Assert.True(plane.Collide(ref particle, 0.1f));
        Assert.Equal(1, particle.y, 5);
        particle = new Vector3(2, 1.5f, 0);
        Assert.False(plane.Collide(ref particle, 0.1f));
        Assert.Equal(1.5f, particle.y);

        plane.m_Bound = DynamicBoneColliderBase.Bound.Inside;
        Assert.True(plane.Collide(ref particle, 0.1f));
        Assert.Equal(1, particle.y, 5);
    }
}
