/*
 * Plays the game end to end and checks what the player would see. The constructor clears
 * PlayerPrefs, Launch loads a scene, and Run feeds it text commands while capturing everything
 * written to Console. Each test then checks the captured screen lines, the saved figures read
 * through the PersistenceEngine singleton and the positions of the level's objects. Screen picks
 * one screen's status line out of a capture. Calling Launch again within a test reloads the scene
 * over the same prefs, which is how persistence across launches is checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GoogleMobileAds.Api;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

// Static events and singletons are shared, so the tests run one at a time, each on a fresh scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the game through the example's scene and commands, and looks at what the player
/// would see and at the saved state.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Set by Launch, or built directly by tests that must change settings before Engine.Load;
    /// Platforms and Run dereference it, so one of these must come first.
    /// </summary>
    Scene _scene;

    public GameTests()
    {
        // xUnit builds a new instance for every test, so every test starts with no saved score,
        // diamonds, settings or unlocks.
        PlayerPrefs.DeleteAll();
    }

    static PersistenceEngine Saved { get { return MonoSingleton<PersistenceEngine>.Instance; } }
    static int Score { get { return MonoSingleton<ScoreController>.Instance.CurrentScore; } }
    /// <summary>
    /// The level's first child is taken as the platform container. The last test also reads child 1
    /// as the pillar blocks and moves child 2 to change where the level starts.
    /// </summary>
    Transform Platforms { get { return _scene.Level.transform.GetChild(0); } }

    void Launch()
    {
        _scene = Scene.Load();
    }

    /// <summary>
    /// Runs the commands and returns what they printed.
    /// </summary>
    string Run(params string[] commands)
    {
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            foreach (string command in commands) _scene.Do(command);
        }
        finally
        {
            // Restored in finally so that a throwing command doesn't leave later output going into
            // this test's writer.
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>
    /// The screen's line in the last show, or null when it wasn't visible.
    /// </summary>
    static string Screen(string output, string screen)
    {
        // A capture can hold several shows, and the last matching line wins. Lines keep any
        // trailing '\r' from a "\r\n" newline, which is why the exact comparison of the score line
        // trims it.
        return output.Split('\n').LastOrDefault(line => line.StartsWith(screen + ":"));
    }

    static IEnumerable<Transform> Children(Transform parent)
    {
        // The child count is read when this is called, but GetChild runs only as the result is
        // enumerated, so enumerate it before the hierarchy changes.
        return Enumerable.Range(0, parent.childCount).Select(parent.GetChild);
    }

    int PlatformSteps()
    {
        // Counts distinct z values, so a side pair of two platforms at one z is one step.
        return Children(Platforms).Select(p => p.position.z).Distinct().Count();
    }

    [Fact]
    public void LaunchShowsTheSavedFigures()
    {
        Launch();
        Saved.HighScore = 57;
        Saved.Diamonds = 12;
        Saved.MaxSpeed = 3.47f;
        // Relaunching makes the title show the figures as loaded from prefs, not as held in
        // memory.
        Launch();

        string title = Screen(Run("show"), "TitleScreen");

        Assert.Contains("Highscore \"57\"", title);
        Assert.Contains("Diamonds \"12\"", title);
        // The expected text turns 3.47 into 35, that is ten times the value rounded (34.7 → 35).
        Assert.Contains("MaxSpeed \"35\"", title);
    }

    [Theory]
    [InlineData("press Start")]
    [InlineData("tap")]
    public void StartingFromTheTitleBeginsARun(string start)
    {
        Launch();

        string output = Run(start, "wait 1", "show");

        Assert.Null(Screen(output, "TitleScreen"));
        Assert.NotNull(Screen(output, "GameplayScreen"));
        Assert.Contains("music on", output);
        // A fresh run expects exactly 50 platform rows ahead of the ball.
        Assert.Equal(50, PlatformSteps());
    }

    [Fact]
    public void PlayingScoresTheDistanceRenewsPlatformsAndCountsDiamonds()
    {
        Launch();
        Run("press Start", "wait 1");
        Transform first = Platforms.GetChild(0);
        // Taken before the run moves on, so the checks below can see the first platform removed
        // and new ones placed beyond the old far end.
        float farEnd = Children(Platforms).Max(p => p.position.z);

        string gameplay = Screen(Run("wait 6", "show"), "GameplayScreen");
        float ballZ = _scene.Ball.transform.position.z;

        // The displayed score is the ball's z less one, truncated: a ball at z 37.8 gives "Score
        // \"36\"".
        Assert.Equal("GameplayScreen: Score \"" + (int)(ballZ - 1) + "\"", gameplay.Trim());
        // Relies on UnityEngine.Object's == reporting a destroyed object as null.
        Assert.True(first == null);
        // Platforms more than 16 units behind the ball must be gone.
        Assert.True(Children(Platforms).Min(p => p.position.z) >= ballZ - 16);
        Assert.True(Children(Platforms).Max(p => p.position.z) > farEnd);

        Run("diamond");
        // Prefs were cleared in the constructor, so one diamond gives exactly 1.
        Assert.Equal(1, Saved.Diamonds);
    }

    [Fact]
    public void CrashEndsTheRunAndOnlyABetterScoreIsSaved()
    {
        Launch();

        string output = Run("press Start", "wait 3", "crash", "wait 1", "show");
        string gameOver = Screen(output, "GameOverScreen");
        int score = Score;

        Assert.True(score > 0);
        // With prefs cleared, any positive first score is also the high score.
        Assert.Contains("Score \"" + score + "\", Highscore \"" + score + "\"", gameOver);
        Assert.Contains("NewHighscore", gameOver);
        Assert.Equal(score, Saved.HighScore);
        // The leaderboard report is read from GameServices' log line.
        Assert.Contains("score " + score + " reported to best_distance", output);

        // The second run crashes after one second instead of three, so it relies on scoring less
        // than the first.
        output = Run("press Restart", "wait 1", "crash", "wait 1", "show");

        Assert.DoesNotContain("NewHighscore", Screen(output, "GameOverScreen"));
        Assert.DoesNotContain("reported", output);
        Assert.Equal(score, Saved.HighScore);
    }

    [Fact]
    public void FallFadesPutsTheBallBackOnItsLastPlatformAndEndsTheRun()
    {
        Launch();
        // Two landings give the ball a last platform whose start position is read next.
        Run("press Start", "wait 1", "land", "land");
        Vector3 platformStart = _scene.Ball.GetComponent<BallController>().LastPlatformStartPosition;

        string output = Run("fall", "wait 0.2", "show");

        Assert.NotNull(Screen(output, "GameOverScreen"));
        // After 0.2 s the game-over screen is already up while the output has no "fade 0.00" line
        // yet; a second later it has one.
        Assert.DoesNotContain("fade 0.00", output);

        output = Run("wait 1", "show");

        // The ball is put back half a unit along z from the start of its last platform.
        Assert.Equal(platformStart + new Vector3(0, 0, 0.5f), _scene.Ball.transform.position);
        Assert.Contains("fade 0.00", output);
    }

    [Fact]
    public void ReviveNeedsTheRewardAndComesOncePerRun()
    {
        Launch();
        Run("press Start", "wait 3", "crash", "wait 1");
        int score = Score;
        // Taken so the test can close a video without its reward directly, without pressing
        // anything.
        GameOverScreenController gameOver = UnityEngine.Object.FindObjectOfType<GameOverScreenController>();

        // A video closed without its reward revives nothing.
        gameOver.OnRewardedVideoClosed(null, EventArgs.Empty);
        Assert.NotNull(Screen(Run("wait 1", "show"), "GameOverScreen"));

        string output = Run("press Revive", "wait 1", "show");

        Assert.Contains("RewardBasedVideoAd android-rewarded shown", output);
        Assert.NotNull(Screen(output, "GameplayScreen"));
        Assert.True(_scene.Ball.activeSelf);
        // A revive continues the same run, so the score is kept, not reset.
        Assert.Equal(score, Score);

        string again = Screen(Run("wait 6", "crash", "wait 1", "show"), "GameOverScreen");

        Assert.True(Score > score);
        // On the second loss of the same run the revive offer (PreGameOver) is gone, and only the
        // PostRevive part shows.
        Assert.DoesNotContain("PreGameOver", again);
        Assert.Contains("PostRevive", again);
    }

    [Fact]
    public void ReviveIsOfferedOnlyWhenARewardedVideoIsLoaded()
    {
        Launch();
        Run("press Start", "wait 1");
        // With no rewarded video loaded at the crash, the game-over screen skips the revive offer.
        RewardBasedVideoAd.Instance.Destroy();

        string gameOver = Screen(Run("crash", "show"), "GameOverScreen");

        Assert.DoesNotContain("PreGameOver", gameOver);
        Assert.Contains("PostRevive", gameOver);
    }

    [Fact]
    public void RestartRebuildsTheLevelAndBringsBackTheFirstColours()
    {
        Launch();
        Color sky = _scene.Camera.backgroundColor, pillars = _scene.PillarMaterial.color;
        Run("press Start", "wait 2", "crash", "wait 1");
        Transform first = Platforms.GetChild(0);
        _scene.Camera.backgroundColor = new Color(0, 0, 0);
        // Blacked out so that the restart has to set both colours back for the equality checks to
        // pass.
        _scene.PillarMaterial.color = new Color(0, 0, 0);

        string output = Run("press Restart", "wait 1", "show");

        Assert.NotNull(Screen(output, "GameplayScreen"));
        Assert.True(first == null);
        Assert.Equal(50, PlatformSteps());
        Assert.Equal(sky, _scene.Camera.backgroundColor);
        Assert.Equal(pillars, _scene.PillarMaterial.color);
    }

    [Fact]
    public void BoostAndAirtimeWidenTheViewAndShowSpeedLines()
    {
        Launch();

        string output = Run("press Start", "boost", "wait 1", "show");

        // Boosting widens the field of view to 77, against the 60 expected once the flight is
        // over.
        Assert.Contains("fov 77, ", output);
        Assert.Contains("speed lines on", output);

        // The lines stay while the ball flies after the boost has ended.
        Assert.Contains("speed lines on", Run("air", "wait 4", "show"));
        Assert.Contains("fov 60, ", Run("show"));
        // Landing is what turns the lines off.
        Assert.Contains("speed lines off", Run("land", "show"));
    }

    [Fact]
    public void InterstitialComesAfterALaterLossTwentySecondsOnUnlessAdsAreOff()
    {
        Launch();

        // The first loss never brings an interstitial.
        Assert.DoesNotContain("InterstitialAd", Run("press Start", "wait 1", "crash", "wait 1"));

        // Sleeps twenty seconds of real time, so this test alone takes that long. The next losses
        // then fall past the twenty seconds the test name refers to.
        Thread.Sleep(20000);
        // With the "Ads" pref at 0 the later loss stays ad-free; setting it back to 1 lets the
        // next one show the interstitial.
        PlayerPrefs.SetInt("Ads", 0);
        Assert.DoesNotContain("InterstitialAd", Run("press Restart", "wait 1", "crash", "wait 1"));

        PlayerPrefs.SetInt("Ads", 1);
        Assert.Contains("InterstitialAd android-interstitial shown", Run("press Restart", "wait 1", "crash", "wait 1"));
    }

    [Fact]
    public void RemoveAdsTakesAPaymentAndRestoreFindsNothing()
    {
        Launch();

        // The store answers a frame later, so "wait 1" lets both the empty restore and the unpaid
        // purchase come back before the asserts.
        string output = Run("press Settings", "wait 1", "press RestoreIAP", "press RemoveAds", "wait 1");

        Assert.Contains("Count of transaction information received = 0.", output);
        Assert.Contains("purchase of removeadsslopey not paid", output);
        Assert.True(MonoSingleton<SettingsController>.Instance.Ads);

        // Only after this does the store take payment, so the second press buys the product, turns
        // ads off and hides the banner.
        NPBinding.Billing.AcceptPayment("removeadsslopey");
        output = Run("press RemoveAds", "wait 1");

        Assert.False(MonoSingleton<SettingsController>.Instance.Ads);
        Assert.Contains("banner android-banner hidden", output);
    }

    [Fact]
    public void AFailedProductRequestLeavesNoProduct()
    {
        Engine.UnloadAll();
        _scene = new Scene();
        NPSettings.Billing.Products = new BillingProduct[0];
        // The products are emptied before the game loads. The store then answers the product
        // request with an error, which the game logs as "IAP: Error", and the product stays
        // unknown.
        Engine.Load();

        Assert.Contains("IAP: Error", Run("wait 1"));
        Assert.Null(MonoSingleton<IAPController>.Instance.GetProduct("removeadsslopey"));
    }

    [Fact]
    public void MusicTurnsOffAndOnAndStaysOffAfterALaunch()
    {
        Launch();

        string settings = Screen(Run("press Settings", "wait 1", "press Music", "show"), "SettingsScreen");

        Assert.Contains("Music [MusicOff]", settings);
        Assert.Equal(0, PlayerPrefs.GetInt("Music"));
        // Music off is saved as 0 and pauses the audio listener, and the relaunch below must keep
        // it paused.
        Assert.True(AudioListener.pause);

        Launch();
        Assert.True(AudioListener.pause);
        settings = Screen(Run("press Settings", "wait 1", "press Music", "show"), "SettingsScreen");

        Assert.Contains("Music [MusicOn]", settings);
        Assert.Equal(1, PlayerPrefs.GetInt("Music"));
        Assert.False(AudioListener.pause);
        Assert.NotNull(Screen(Run("press Back", "wait 1", "show"), "TitleScreen"));
    }

    [Fact]
    public void ThemesScreenShowsWhichThemesAreLocked()
    {
        Launch();
        // Unlocks go by goal id such as "ice_score", while the screen and StoreItems use the theme
        // name.
        Saved.StoreItemUnlock("ice_score");

        string themes = Screen(Run("press Themes", "wait 1", "show"), "ThemesScreen");

        Assert.Contains("FireLocked", themes);
        Assert.Contains("GoldLocked", themes);
        Assert.DoesNotContain("IceLocked", themes);
        Assert.DoesNotContain("ClassicLocked", themes);
    }

    [Fact]
    public void DailyChestGivesAThemeOnceADayAndRemindsOnce()
    {
        Launch();

        Assert.Contains("OpenChest", Screen(Run("press Themes", "wait 1", "show"), "ThemesScreen"));

        string themes = Screen(Run("press OpenChest", "wait 1", "press Claim", "wait 1", "show"), "ThemesScreen");
        // The claimed prize becomes the chosen theme: unlocked, no longer marked locked, and the
        // ball's material takes its name.
        string prize = Saved.ChosenTheme;

        Assert.NotEqual("Classic", prize);
        Assert.False(Saved.StoreItems[prize].Locked);
        Assert.DoesNotContain(prize + "Locked", themes);
        Assert.Equal(prize, _scene.Ball.GetComponent<Renderer>().material.name);
        Assert.Contains("LockedChest", themes);
        Assert.Contains("Remind", themes);
        Assert.Contains("asked for permission", Run("press Remind", "wait 1"));

        themes = Screen(Run("press Back", "wait 1", "press Themes", "wait 1", "show"), "ThemesScreen");
        // The same day the chest can't be opened again.
        Assert.DoesNotContain("OpenChest", themes);

        // Moving the unlock date back a day makes the chest openable again.
        Saved.FreeRewardUnlockDate = DateTime.Today.AddDays(-1);
        themes = Screen(Run("press Back", "wait 1", "press Themes", "wait 1", "press OpenChest", "wait 1", "press Claim", "wait 1", "show"), "ThemesScreen");
        Assert.Contains("RemindScreen", themes);
        // The comma separates the Remind button's entry from "RemindScreen", so only the button is
        // checked absent: reminding is offered once.
        Assert.DoesNotContain("Remind,", themes);

        // With every theme won, the chest stays locked: it has nothing left to give.
        foreach (string id in new[] { "fire_score", "ice_score", "gold_score" }) Saved.StoreItemUnlock(id);
        Saved.FreeRewardUnlockDate = DateTime.Today.AddDays(-1);
        Launch();
        themes = Screen(Run("press Themes", "wait 1", "show"), "ThemesScreen");
        Assert.Contains("LockedChest", themes);
        Assert.DoesNotContain("OpenChest", themes);
    }

    [Fact]
    public void ReachingAScoreGoalUnlocksItsThemeUntilTheThemesAreSeen()
    {
        Launch();

        // Six landings are expected to lift the score to at least 20, the goal that unlocks Fire.
        string gameOver = Screen(Run("press Start", "land", "land", "land", "land", "land", "land", "crash", "show"), "GameOverScreen");

        Assert.True(Score >= 20);
        Assert.False(Saved.StoreItems["Fire"].Locked);
        Assert.Contains("UnlockImage", gameOver);
        Assert.Contains("UnlockNotice", gameOver);

        gameOver = Screen(Run("press Restart", "wait 1", "crash", "show"), "GameOverScreen");
        Assert.DoesNotContain("UnlockImage", gameOver);
        // The unlock image belongs to the run that earned the unlock, but the notice stays on
        // later game-over screens.
        Assert.Contains("UnlockNotice", gameOver);

        // Visiting the themes screen is what clears the notice.
        gameOver = Screen(Run("press Themes", "wait 1", "press Back", "wait 1", "press Start", "wait 1", "crash", "show"), "GameOverScreen");
        Assert.DoesNotContain("UnlockNotice", gameOver);
    }

    [Fact]
    public void LeaderboardShareAndRateCarryTheGamesData()
    {
        Launch();
        Run("press Start", "wait 2", "crash", "wait 1");
        int score = Saved.HighScore;

        // Missions opens the leaderboard; its log line carries the best score kept for
        // "best_distance".
        string output = Run("press Missions", "press Share", "press Rate");

        Assert.Contains("leaderboard best_distance (ALL_TIME): local player " + score, output);
        Assert.Contains("Sharing: " + score + " in #", output);
        Assert.Contains("My highscore is " + score + " [screenshot attached]", output);
        Assert.Contains("RateMyApp: review requested", output);
    }

    [Fact]
    public void LevelHasProgressionPlatformsAndPillarsClearOfThePath()
    {
        Launch();

        float[] z = Children(Platforms).Select(p => p.position.z).ToArray();
        // Positions are 1-based: the tenth child counts as 10.
        int[] progression = Children(Platforms).Select((p, i) => p.gameObject.CompareTag("progression") ? i + 1 : 0).Where(n => n > 0).ToArray();

        // A side pair (two platforms at one z) counts two, so it may push a progression platform
        // one later.
        Assert.Equal(new[] { 10, 20, 40 }, progression.Select(n => n == 11 || n == 21 || n == 41 ? n - 1 : n));
        // For a progression platform pushed one later, say at 21, z[18] and z[19] (the 19th and
        // 20th platforms) must share a z, proving a side pair caused the shift.
        Assert.All(progression.Where(n => n % 10 == 1), n => Assert.Equal(z[n - 3], z[n - 2]));
        // Every pillar stands at least 1.5 units to either side of the centre line the ball runs
        // on.
        Assert.All(Children(_scene.Level.transform.GetChild(1)), p => Assert.True(Math.Abs(p.position.x) >= 1.5f));

        Transform slope = UnityEngine.Object.FindObjectOfType<PillarsSpawner>().transform;
        // The slope's pillars must end between z 69 and 91.
        Assert.InRange(Children(slope).Max(p => p.position.z), 69f, 91f);

        // A level that starts further on gets pillar blocks all the way to its first platform.
        Engine.UnloadAll();
        _scene = new Scene();
        _scene.Level.transform.GetChild(2).position = new Vector3(0, 0, 30);
        // Loads on a task with a ten-second limit, so a load that never finishes fails the test
        // instead of hanging it.
        Assert.True(System.Threading.Tasks.Task.Run(() => Engine.Load()).Wait(10000));
        Assert.True(Children(_scene.Level.transform.GetChild(1)).Max(p => p.position.z) > 30);
    }
}
