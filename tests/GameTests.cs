/*
 * Drives the game end to end: each test loads a scene by name, advances whole frames with
 * PlayerLoop.RunFrame or Program's Tap, Drag, Wait and Click helpers, and then checks positions,
 * texts, sounds, saved preferences and the active scene. The constructor runs before each test: it
 * calls Scenes.Register, wipes saved preferences and seeds UnityEngine.Random with 1, so every
 * random draw repeats from run to run. Time, the object list, coroutines and the pending scene all
 * live in statics that every test shares, so parallel test runs are turned off for the assembly.
 * Short helpers find the player, the engine script, texts, buttons and platforms in the live scene
 * by name or type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test builds its scene as the example does and drives frames and input through the engine stand-in.</summary>
public class GameTests
{
    public GameTests()
    {
        Scenes.Register();
        // Without this, the demo flag set by one test would send the next Loader run straight to
        // Game, and a best score left by an earlier test would change which high-score text shows.
        PlayerPrefs.DeleteAll();
        // The seed is fixed so that layouts checked against exact numbers, such as saw group and
        // platform positions, come out the same in every run.
        Random.InitState(1);
    }

    static Transform Player => GameObject.Find("female").transform;
    /// <summary>
    /// LoadScene clears GameObject.all, so after a reload this gives the new scene's engine rather
    /// than the old one.
    /// </summary>
    static EngineScript Engine => Object.FindObjectsOfType<EngineScript>()[0];
    static string Scene => SceneManager.GetActiveScene().name;
    static string Text(GameObject holder) => holder.GetComponentInChildren<TextMeshProUGUI>().text;
    static bool Playing(string name) => GameObject.Find(name).GetComponent<AudioSource>().isPlaying;
    /// <summary>
    /// Gives the names of every object with a RectTransform, in the order found. The game-over test
    /// compares this as an exact ordered list.
    /// </summary>
    static string[] Buttons => Object.FindObjectsOfType<RectTransform>().Select(b => b.gameObject.name).ToArray();
    /// <summary>
    /// Sorted left to right, so index 0 is the leftmost platform still alive and tests can take the
    /// next one along the track.
    /// </summary>
    static Transform[] Platforms => Object.FindObjectsOfType<CScript>().Select(c => c.transform).OrderBy(t => t.position.x).ToArray();

    /// <summary>
    /// The frame after the load sends Start to every new behaviour before the test reads or taps
    /// anything.
    /// </summary>
    static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        PlayerLoop.RunFrame();
    }

    /// <summary>Game, started by a tap, with the player moved to height y (6.5 passes between the saws).</summary>
    static void StartGame(float y = 4.15f)
    {
        Load("Game");
        Program.Tap(960, 540);
        // Only the height changes; x is kept. The default 4.15 is the starting height that the
        // jump tests measure from.
        Player.position = new Vector3(Player.position.x, y, 0);
    }

    [Fact]
    public void FirstLaunchOpensDemoAndLaterOnesGame()
    {
        Load("Loader");
        Assert.Equal("Demo", Scene);
        // The flag is written on the first launch, and the second Loader run below reads it and
        // goes to Game instead.
        Assert.Equal(1, PlayerPrefs.GetInt("demo"));
        Load("Loader");
        Assert.Equal("Game", Scene);
    }

    [Fact]
    public void DemoBobsTheHandPromptsJumpsTwiceAndOpensGame()
    {
        Load("Demo");
        Program.Wait(1.5f);
        // The hand should sit at 6 + sin(t). The time is 1.5 s plus the load frame, so 6 + sin
        // 1.517 ≈ 6.998, and with one decimal place this matches 6 + sin 1.5 ≈ 6.997.
        Assert.Equal(6 + Math.Sin(1.5), GameObject.Find("hand").transform.position.y, 1);
        Program.Wait(3);
        Assert.Equal("Touch to Jump", Text(GameObject.Find("Text")));
        Program.Wait(2.2f);
        Assert.True(Player.position.y > 4.15f);
        // Advances one frame at a time until the player passes x = -6, then expects it to be
        // rising 0.3 s later, to catch the demo's second jump.
        while (Player.position.x <= -6)
            PlayerLoop.RunFrame();
        float y = Player.position.y;
        Program.Wait(0.3f);
        Assert.True(Player.position.y > y);
        Program.Wait(2);
        Assert.Equal("Game", Scene);
    }

    [Fact]
    public void GameStaysFrozenUntilTheFirstTouchEnds()
    {
        Load("Game");
        float x = Player.position.x;
        Program.Wait(1);
        // With timeScale 0, RunFrame adds nothing to Time.time or to the fixed-step clock, so no
        // FixedUpdate runs and x cannot change.
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("Score: 0", Text(GameObject.Find("ScoreText")));
        Assert.Equal(x, Player.position.x);
        Program.Tap(960, 540);
        Assert.Equal(1, Time.timeScale);
        Assert.Null(GameObject.Find("TouchToStart"));
        Assert.True(Playing("AudioBackgroundMusic") && Playing("AudioBtnClick"));
    }

    [Fact]
    public void TrackIsLaidAheadOfThePlayerAndRemovedBehindTheCamera()
    {
        StartGame(6.5f);
        Program.Wait(1);
        Assert.Equal(new[] { 0f, 10f }, Object.FindObjectsOfType<OScript>().Select(g => g.transform.position.x));
        Assert.Equal(new[] { 2f, 9f, 16f, 23f, 30f }, Platforms.Select(p => p.position.x));
        foreach (var saw in Object.FindObjectsOfType<SawScript>())
        {
            var parts = Object.FindObjectsOfType<Transform>().Where(t => t.parent == saw.transform).ToArray();
            Assert.Equal("Blade", parts[0].tag);
            Assert.StartsWith("Particle", parts[1].gameObject.name);
            Assert.NotEqual(0, parts[0].localEulerAngles.z);
        }
        Program.Wait(8);
        float cameraX = Camera.main.transform.position.x;
        // Groups lie 10 apart, so x + 10 is each group's right end. After 8 more seconds, no group
        // may end more than 20 behind the camera and no saw may sit more than 15 behind it.
        Assert.All(Object.FindObjectsOfType<OScript>(), g => Assert.True(g.transform.position.x + 10 >= cameraX - 20));
        Assert.All(Object.FindObjectsOfType<SawScript>(), s => Assert.True(s.transform.position.x > cameraX - 15));
        Assert.True(Platforms[0].position.x >= cameraX - 20);
    }

    [Fact]
    public void TrackRules()
    {
        StartGame(6.5f);
        // The opening group never has the mid flag.
        var first = Object.FindObjectsOfType<OScript>().OrderBy(g => g.transform.position.x).First().gameObject.name;
        Assert.Contains(first, new[] { 12, 31, 32, 34, 36, 38, 40, 41, 42, 44, 45 }.Select(i => "SawGroup" + i + "(Clone)"));
        // Each platform within 3 of the last, all in 2..10.
        Program.Wait(8);
        var heights = Platforms.Select(p => p.position.y).ToArray();
        // Zip with Skip(1) pairs each height with the next: heights 4, 6, 3 give the pairs (4, 6)
        // and (6, 3), with differences 2 and 3, both within range.
        Assert.All(heights.Zip(heights.Skip(1)), p => Assert.InRange(Math.Abs(p.First - p.Second), 0, 3));
        Assert.All(heights, h => Assert.InRange(h, 2, 10));
    }

    [Fact]
    public void ScoreCountsTenPointsASecondOfPlay()
    {
        StartGame();
        // 2.55 s at ten points a second is 25.5. The expected text is 25, so a part point is not
        // shown.
        Program.Wait(2.55f);
        Assert.Equal("Score: 25", Text(GameObject.Find("ScoreText")));
    }

    [Fact]
    public void TapOrSpaceJumpsAlongTheArcAndASwipeDoesNot()
    {
        StartGame();
        // An upward drag of 400 pixels is well past the 25-pixel tap limit, so it counts as a
        // swipe and the height must stay exactly 4.15.
        Program.Drag(960, 300, 960, 700);
        Assert.Equal(4.15f, Player.position.y);
        Program.Tap(960, 540);
        Program.Wait(0.75f);
        Assert.Equal(5.15f, Player.position.y, 2);
        Load("Game");
        Program.Tap(960, 540);
        // A fresh Game scene, started by its own tap, so the space key makes the first jump here
        // and must reach the same 5.15 at 0.75 s.
        Program.Run("key space");
        Program.Wait(0.75f);
        Assert.Equal(5.15f, Player.position.y, 2);
    }

    [Fact]
    public void JumpRules()
    {
        StartGame();
        // A move under 25 pixels is still a tap.
        Program.Drag(960, 540, 980, 540);
        Program.Wait(0.5f);
        Assert.True(Player.position.y > 4.15f);
        // A descent onto a platform lands 0.2 above it.
        Load("Game");
        Program.Tap(960, 540);
        var platform = Platforms[1].position;
        Player.position = new Vector3(platform.x - 3, platform.y + 1.5f, 0);
        Program.Tap(960, 540);
        Program.Wait(1.1f);
        Assert.Equal(platform.y + 0.2f, Player.position.y, 3);
        // Running on onto an adjacent platform keeps the player on the ground.
        Platforms[2].position = new Vector3(platform.x + 4, platform.y, 0);
        // The second platform now sits 4 to the right at the same height, so this runs the player
        // from the first platform onto it without a jump.
        while (Player.position.x < platform.x + 2.5f)
            PlayerLoop.RunFrame();
        // From there, one extra jump in the air and no more.
        Assert.True(Jumped());
        Program.Wait(0.3f);
        // The first tap is the ground jump and the second, 0.3 s later, is the one air jump, so
        // the third tap must do nothing.
        Assert.True(Jumped());
        Assert.False(Jumped());
    }

    /// <summary>A tap; a jump plays the player's sound.</summary>
    static bool Jumped()
    {
        var sound = Player.GetComponent<AudioSource>();
        // The sound is stopped first, so isPlaying after the tap can only come from this jump.
        sound.Stop();
        Program.Tap(960, 540);
        return sound.isPlaying;
    }

    [Fact]
    public void DraggingAPlatformMovesItAndThePlayerOnIt()
    {
        StartGame();
        var platform = Platforms[0];
        float platformY = platform.position.y;
        Player.position = new Vector3(platform.position.x - 2, platformY + 0.2f, 0);
        // The player's height is read after a frame, so the later check compares against where
        // that frame left it, not the value set above.
        PlayerLoop.RunFrame();
        // Converts world to screen at 100 pixels a unit, with the screen centre (960, 540) at the
        // camera's x and at height 5.3. A platform 3 right of the camera at y 4 gives pixel (1260,
        // 410).
        float playerY = Player.position.y, pixelX = 960 + (platform.position.x - Camera.main.transform.position.x) * 100, pixelY = 540 + (platformY - 5.3f) * 100;
        Program.Drag(pixelX, pixelY, pixelX, pixelY + 100);
        Assert.Equal(platformY + 1, platform.position.y, 3);
        Assert.Equal(playerY + 1, Player.position.y, 3);
    }

    [Fact]
    public void SpikesBehindTheCameraMoveAheadOfTheirPartner()
    {
        StartGame(6.5f);
        Program.Wait(5);
        // 12.9 + 27.9 = 40.8: after five seconds b1 and b3 have each moved 27.9 ahead, while b2
        // stays at 12.9.
        Assert.Equal(12.9f + 27.9f, Engine.b1.transform.position.x, 3);
        Assert.Equal(12.9f + 27.9f, Engine.b3.transform.position.x, 3);
        Assert.Equal(12.9f, Engine.b2.transform.position.x);
    }

    [Fact]
    public void PastTenSecondsTheLevelRises()
    {
        StartGame(6.5f);
        Program.Wait(10.3f);
        Assert.True(Playing("AudioLevelUp"));
        Assert.Equal(1.05f, Player.GetComponent<Animator>().GetFloat("speed"), 3);
        var smoke = GameObject.Find("Smoke").GetComponent<Renderer>().material;
        // 0.3 of the way from #84A8D2 to #D18E83, which holds from 11 s.
        Assert.Equal("9BA0BA", ColorUtility.ToHtmlStringRGB(smoke.GetColor("_Color")));
        Program.Wait(1.2f);
        Assert.Equal("D18E83", ColorUtility.ToHtmlStringRGB(smoke.GetColor("_Color")));
    }

    [Fact]
    public void TouchingASawEndsTheGameAndSavesANewBest()
    {
        StartGame();
        Program.Wait(1);
        var saw = Object.FindObjectsOfType<SawScript>()[0].transform.position;
        // Places the player 1.5 left of the first saw at the saw's height, so half a second of
        // running carries it into the saw.
        Player.position = new Vector3(saw.x - 1.5f, saw.y, 0);
        Program.Wait(0.5f);
        Assert.Equal(0, Time.timeScale);
        Assert.True(Playing("AudioGameOver"));
        Assert.Equal(new[] { "BtnPlay", "BtnGameOver", "BtnDemo", "BtnHighScore" }, Buttons);
        // Substring(7) drops the seven characters of "Score: " and leaves the number.
        int score = int.Parse(Text(GameObject.Find("ScoreText")).Substring(7));
        Assert.Equal($"New High Score ({score})", Text(Engine.BtnHighScore));
        Assert.Equal(score, PlayerPrefs.GetInt("Score"));
    }

    [Fact]
    public void LeavingTheBandWithAScoreUnderTheBestEndsTheGameWithoutSavingIt()
    {
        // A best of 1000 cannot be reached in half a second of play, so the game ends without a
        // new best.
        PlayerPrefs.SetInt("Score", 1000);
        StartGame();
        Program.Wait(0.5f);
        // Below the play band and clear of the spikes.
        Player.position = new Vector3(Player.position.x, -1, 0);
        PlayerLoop.RunFrame();
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("High Score", Text(Engine.BtnHighScore));
        Assert.Equal(1000, PlayerPrefs.GetInt("Score"));
    }

    [Fact]
    public void ButtonsPlayOpenDemoAndShowOrHideTheHighScores()
    {
        Load("Game");
        Program.Click("ShowHighScore");
        Assert.Contains("BtnHighScoresList", Buttons);
        Program.Click("CloseHighScore");
        Assert.DoesNotContain("BtnHighScoresList", Buttons);
        var engine = Engine;
        Program.Click("PlayBtnClick");
        Assert.Equal("Game", Scene);
        // A different engine instance shows that PlayBtnClick reloaded the scene.
        Assert.NotSame(engine, Engine);
        Program.Click("LoadDemo");
        Assert.Equal("Demo", Scene);
    }

    static void Post(string device, int score)
    {
        // Logs in as a device with this name, creating its account, then posts the score to
        // ScoreLeaderboard. Both callbacks are empty, so results are seen only through the
        // high-score list.
        PlayFabClientAPI.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest { AndroidDeviceId = device, CreateAccount = true }, r => { }, e => { });
        var update = new StatisticUpdate { StatisticName = "ScoreLeaderboard", Value = score };
        PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest { Statistics = new List<StatisticUpdate> { update } }, r => { }, e => { });
    }

    static (string, string) HighScores()
    {
        // Opens the list, then returns the ranks and the scores as two newline-separated texts.
        Program.Click("ShowHighScore");
        var list = Engine.GetComponent<PlayFabScript>();
        return (Text(list.PositionText), Text(list.ScoreText));
    }

    [Fact]
    public void HighScoresShowTheTopListWithYouOrTheTopThreeThenThePlayersAroundYou()
    {
        foreach (var score in new[] { 30, 20, 5 })
            Post("other" + score, score);
        StartGame();
        Program.Wait(1.05f);
        Engine.GameOver();
        // The board holds 30, 20 and 5, and the player ends with 10 after 1.05 s at ten points a
        // second. The player therefore ranks third, which is position 2 because positions count
        // from 0.
        Assert.Equal(("0\n1\n2 (You)\n3\n", "30\n20\n10\n5\n"), HighScores());
        for (int score = 100; score < 110; score++)
            Post("other" + score, score);
        Load("Game");
        // There are fourteen entries now. Positions 0 to 2 are shown, two dots stand for 3 to 6,
        // and then 7 to 13 surround the player at 12, with the scores in the same rows.
        Assert.Equal(("0\n1\n2\n.\n.\n7\n8\n9\n10\n11\n12 (You)\n13\n", "109\n108\n107\n.\n.\n102\n101\n100\n30\n20\n10\n5\n"), HighScores());
    }

    [Fact]
    public void ShowAdShowsTheVideoPlacement()
    {
        var output = new StringWriter();
        var standardOutput = Console.Out;
        // Output is redirected only around the click, so the captured text holds just the ad line.
        Console.SetOut(output);
        Load("Game");
        Program.Click("ShowAd");
        Console.SetOut(standardOutput);
        Assert.Equal("Ad shown: video" + Environment.NewLine, output.ToString());
    }

    [Fact]
    public void BezierCurveClampsItsParameterAndMeetsTheMidpoint()
    {
        var points = new[] { new Vector3(0, 0, 0), new Vector3(2, 3, 0), new Vector3(4, 3, 0), new Vector3(6, -10, 0) };
        var curve = new BezierCurve(points);
        // Parameters outside 0..1 are clamped, so −1 gives the first point and 2 gives the last.
        Assert.Equal(points[0], curve.GetPoint(-1));
        Assert.Equal(points[3], curve.GetPoint(2));
        // At t = 0.5 the cubic weights are 1, 3, 3, 1 over 8. So x = (0 + 6 + 12 + 6) / 8 = 3 and
        // y = (0 + 9 + 9 − 10) / 8 = 1.
        Assert.Equal(new Vector3(3, 1, 0), curve.GetPoint(0.5f));
    }
}
