// One test a job of ../shared/GAME.md, through the start as a player types it.
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test starts from a new phone with no
    /// PlayerPrefs and both ad states idle; tests don't run in parallel, so this shared static
    /// state belongs to one test at a time.
    /// </summary>
    public JobTests() => Game.NewPhone();

    /// <summary>
    /// Joins command lists, so a prefix such as Game.Play can be followed by single commands.
    /// </summary>
    static string[] With(string[] first, params string[] then) => first.Concat(then).ToArray();

    [Fact]
    public void StartShowsTheFirstStartPanelAndAsksForAds()
    {
        // A start with only show prints exactly one show, which Single checks.
        string output = Game.Run("show");
        var show = Game.Shows(output).Single();
        Assert.Equal("firstStart", show["state"]);
        Assert.Equal("firstStartPanel", show["panels"]);
        Assert.Equal("no", show["visible"]);
        Assert.Equal("off", show["sound icon"]);
        Assert.Equal("stopped", show["music"]);
        var view = Object.FindObjectOfType<CameraManager>();
        Assert.Equal(-5.625f, view.WallLeft.position.x, 3);
        Assert.Equal(5.625f, view.WallRight.position.x, 3);
        // The ad proxy calls are matched as printed text, so the null first argument and the
        // parentheses are part of the check.
        Assert.Contains("com.SDKProxy.SetSideBannerVisible(null, True)", output);
        Assert.Contains("com.SDKProxy.PreloadInterstitialAd(null)", output);
        Assert.Contains("com.SDKProxy.PreloadVideoAd(null)", output);
    }

    [Fact]
    public void MenuClearsTheObstaclesFromAGameOrAGameOver()
    {
        // The first round is left with Escape during play, and the 10 s wait on the menu must
        // leave the timer at 20; the second is left with Escape after a crash into the bottom
        // wall, so both ways back to the menu are covered.
        var shows = Game.Shows(Game.Run(With(Game.Play, "tap left", "key Escape", "wait 10", "show", "click playClicked", "wait 0.1",
            "hit WallDown", "key Escape", "show")));
        Assert.Equal(2, shows.Count);
        Assert.Equal("20", shows[0]["timer"]);
        foreach (var show in shows)
        {
            Assert.Equal("menu", show["state"]);
            Assert.Equal("menuPanel", show["panels"]);
            // The three counts are joined into one string, so one failure message shows all of
            // them.
            Assert.Equal("0 0 0", show["blocks"] + " " + show["small blocks"] + " " + show["gems"]);
            Assert.Equal("sun1 gradient1", show["sky"]);
        }
    }

    [Fact]
    public void PlayStartsAFrozenBirdUnderFourRows()
    {
        var show = Game.Show(Game.Play);
        Assert.Equal("game", show["state"]);
        Assert.Equal("gamePanel", show["panels"]);
        Assert.Equal("shown", show["mini tutorial"]);
        Assert.Equal("SCORE: 0000", show["score"]);
        Assert.Equal("20", show["timer"]);
        // Before the first tap the bird waits frozen at x 0, y -10, with the camera still at the
        // origin.
        Assert.Equal("0.00 -10.00", show["bird"]);
        Assert.Equal("yes", show["frozen"]);
        Assert.Equal("0.00 0.00", show["camera"]);
        Assert.Equal("4", show["blocks"]);
    }

    [Fact]
    public void TapsPushTheBirdUpToTheirSideAndTheCameraFollows()
    {
        // Sound is switched on first so that the jump sound reaches the output, since a new phone
        // starts with the sound off.
        string output = Game.Run(With(Game.Play, "click soundTrigger", "tap left", "show", "tap right", "show"));
        var shows = Game.Shows(output);
        Assert.Equal("no", shows[0]["frozen"]);
        Assert.Equal("hidden", shows[0]["mini tutorial"]);
        // A left tap gives -3 across and 10 up; a right tap gives the mirror, 3 and 10.
        Assert.Equal("-3.00 10.00", shows[0]["velocity"]);
        Assert.Equal("left", shows[0]["facing"]);
        Assert.Equal("3.00 10.00", shows[1]["velocity"]);
        Assert.Equal("right", shows[1]["facing"]);
        Assert.Contains("PlayOneShot jump", output);
        // Go continues the same run, so the climbs start from where the taps above left the bird;
        // precision 1 rounds both heights to one decimal before comparing.
        var climbed = Game.Shows(Game.Go(Game.Climb(4).Append("show").ToArray())).Single();
        Assert.True(Game.Y(climbed["camera"]) > 0);
        Assert.Equal(Game.Y(climbed["bird"]), Game.Y(climbed["camera"]), 1);
    }

    /// <summary>
    /// Finds every disableObstacles component, keeps those on objects named BlockRow(Clone), and
    /// returns their heights from lowest to highest.
    /// </summary>
    static float[] Rows() => Object.FindObjectsOfType(typeof(disableObstacles)).Select(o => ((Component)o).gameObject)
        .Where(o => o.name == "BlockRow(Clone)").Select(o => o.transform.position.y).OrderBy(y => y).ToArray();

    [Fact]
    public void RowsComeThirtyApartAndThoseBelowTheBottomWallGo()
    {
        var show = Game.Show(Game.Play);
        // Four rows start at 12, 42, 72 and 102, each 30 above the last.
        Assert.Equal(new[] { 12f, 42f, 72f, 102f }, Rows());
        Assert.Equal("8", show["small blocks"]);
        // The gem count varies between runs, so only its range is checked.
        Assert.InRange(int.Parse(show["gems"]), 4, 8);
        Game.Go(Game.Climb(20));
        float floor = Object.FindObjectOfType<CameraManager>().WallDown.position.y;
        Assert.Equal(4, Rows().Length);
        // After 20 climbs there are still four rows, the lowest above both the bottom wall and the
        // first row's 12, so low rows were removed and new ones added on top with the same 30
        // spacing.
        Assert.True(Rows()[0] > floor && Rows()[0] > 12);
        Assert.Equal(new[] { 30f, 30f, 30f }, Rows().Zip(Rows().Skip(1), (a, b) => b - a));
    }

    [Fact]
    public void AGemScoresAndGivesTwoSeconds()
    {
        var before = Game.Show(With(Game.Play, With(new[] { "click soundTrigger" }, Game.Climb(6))));
        string output = Game.Go("hit Gem", "wait 0.02", "show");
        var after = Game.Shows(output).Single();
        // Six climbs, 5.88 s of waits, bring the timer from 20 to 18; the gem puts it back to 20
        // and makes the score 1.
        Assert.Equal("18", before["timer"]);
        Assert.Equal("20", after["timer"]);
        Assert.Equal("SCORE: 0001", after["score"]);
        // A new phone has no HiScore, so the first point is stored as the best.
        Assert.Equal(1, PlayerPrefs.GetInt("HiScore"));
        Assert.Equal(int.Parse(before["gems"]) - 1, int.Parse(after["gems"]));
        Assert.Contains("PlayOneShot gem", output);
    }

    [Fact]
    public void AFirstCrashWithAVideoReadyMayContinueOnce()
    {
        // State 2 marks the video as ready, as the ads test below shows, so this crash offers to
        // continue instead of ending the game.
        var crash = Game.Show(With(Game.Play, "tap left", "sdk VideoStateUpdate 2", "hit Block", "wait 0.1"));
        Assert.Equal("continueGame", crash["state"]);
        Assert.Equal("continueGamePanel", crash["panels"]);
        Assert.Equal("yes", crash["frozen"]);
        Assert.NotEqual("0.00 0.00", crash["camera"]);
        // No wait follows ifYes, so the first show sees the state right after the click and the
        // second one a 0.02 s frame later.
        string output = Game.Go("click ifYes", "show", "wait 0.02", "show", "tap right", "hit Block", "show");
        var shows = Game.Shows(output);
        Assert.Contains("com.SDKProxy.ShowVideoAd(null)", output);
        Assert.Equal("game", shows[0]["state"]);
        // After the continue the bird is back at x 0, frozen, with the timer full again.
        Assert.Equal(0, Game.X(shows[0]["bird"]));
        Assert.Equal("yes", shows[0]["frozen"]);
        Assert.Equal("20", shows[0]["timer"]);
        Assert.NotEqual(shows[0]["visible"], shows[1]["visible"]);
        // A block hit right after the tap, with no wait before the show, still leaves the state at
        // game.
        Assert.Equal("game", shows[2]["state"]);
        // After five more climbs a second crash ends the game, as the continue is offered only
        // once.
        var over = Game.Shows(Game.Go(Game.Climb(5).Append("hit Block").Append("show").ToArray())).Single();
        Assert.Equal("gameOver", over["state"]);
    }

    [Fact]
    public void ACrashWithNoVideoReadyEndsTheGame()
    {
        string output = Game.Run(With(Game.Play, "tap left", "hit Block", "show"));
        Assert.Equal("gameOver", Game.Shows(output).Single()["state"]);
        // The search starts at the first SPAWN ROW, past the preload made at start, so only a
        // preload requested again after the crash passes.
        Assert.Contains("PreloadVideoAd()\ncom.SDKProxy.PreloadVideoAd(null)\n", output.Substring(output.IndexOf("SPAWN ROW")));
    }

    [Fact]
    public void FallingBelowTheBottomWallEndsTheGame()
    {
        // Two seconds after one tap the bird is still in play; half a second more and it has
        // dropped below the bottom wall.
        Assert.Equal("game", Game.Show(With(Game.Play, "tap left", "wait 2"))["state"]);
        Assert.Equal("gameOver", Game.Shows(Game.Go("wait 0.5", "show")).Single()["state"]);
    }

    [Fact]
    public void GameOverShowsTheScoresAndCountsTheRound()
    {
        // A stored best of 12 beats this round's 1, so the best score stays 0012.
        PlayerPrefs.SetInt("HiScore", 12);
        var show = Game.Show(With(Game.Play, "tap left", "hit Gem", "hit Block", "wait 0.02"));
        Assert.Equal("gameOver", show["state"]);
        Assert.Equal("gameOverPanel", show["panels"]);
        Assert.Equal("SCORE: 0001", show["game over score"]);
        Assert.Equal("BEST SCORE: 0012", show["best score"]);
        Assert.Equal(1, PlayerPrefs.GetInt("roundsCount"));
        // Waiting 41 s on the game-over screen must not count the round a second time.
        Game.Go("wait 41");
        Assert.Equal(1, PlayerPrefs.GetInt("roundsCount"));
    }

    [Theory]
    [InlineData("RateApp", 1)]
    [InlineData("LaterRate", 0)]
    public void TheEighthRoundAsksForARating(string answer, int rated)
    {
        // Seven stored rounds make this round the eighth.
        PlayerPrefs.SetInt("roundsCount", 7);
        var show = Game.Show(With(Game.Play, Game.Round));
        Assert.Equal("rateGame", show["state"]);
        Assert.Equal("rateGamePanel", show["panels"]);
        string output = Game.Go("click " + answer, "show");
        // Only RateApp opens the store page and stores isRate 1; either answer ends on the
        // game-over state.
        Assert.Equal(rated == 1, output.Contains("OpenURL market://details?id=bird.gravity.light/"));
        Assert.Equal(rated, PlayerPrefs.GetInt("isRate"));
        Assert.Equal("gameOver", Game.Shows(output).Single()["state"]);
    }

    [Fact]
    public void TheTimerCountsDownInWholeSecondsAndRunsOut()
    {
        // The timer reads 20 after 1.86 s of waits and 19 after 2.06 s.
        var shows = Game.Shows(Game.Run(With(Game.Play, "tap left", "wait 1", "tap right", "wait 0.86", "show", "wait 0.2", "show")));
        Assert.Equal(new[] { "20", "19" }, shows.Select(s => s["timer"]));
        // Climb(37) brings the waits to 2.06 + 36.26 = 38.32 s with the game still running; one
        // more climb, 39.30 s, ends it.
        Assert.Equal("game", Game.Shows(Game.Go(Game.Climb(37).Append("show").ToArray())).Single()["state"]);
        Assert.Equal("gameOver", Game.Shows(Game.Go(Game.Climb(1).Append("show").ToArray())).Single()["state"]);
    }

    [Fact]
    public void TheSoundSwitchIsKeptForTheNextStart()
    {
        // Game.Show starts a new run each time while PlayerPrefs stay, so the second start shows
        // what the first switched on; the -1 default tells a stored 0 from a missing key.
        var on = Game.Show("click soundTrigger");
        Assert.Equal("on playing", on["sound icon"] + " " + on["music"]);
        var next = Game.Show();
        Assert.Equal("on playing", next["sound icon"] + " " + next["music"]);
        var off = Game.Shows(Game.Go("click soundTrigger", "show")).Single();
        Assert.Equal("off stopped", off["sound icon"] + " " + off["music"]);
        Assert.Equal(0, PlayerPrefs.GetInt("sound", -1));
    }

    [Fact]
    public void RulesPageForwardAndBackToTheMenu()
    {
        string output = Game.Run("click soundTrigger", "click menu", "click rulesClicked", "show", "click rulesNextClicked", "show",
            "click rulesNextClicked", "click rulesNextClicked", "show", "click rulesNextClicked", "show", "click rulesClicked",
            "click rulesBackClicked", "show");
        var shows = Game.Shows(output);
        // The first rules page offers MENU and NEXT, the second BACK and NEXT, the fourth BACK and
        // MENU; NEXT on the fourth page and BACK from the first both return to the menu.
        Assert.Equal(new[] { "tut1 MENU NEXT", "tut2 BACK NEXT", "tut4 BACK MENU" },
            shows.Take(3).Select(s => s["tutorial"] + " " + s["rules buttons"]));
        Assert.Equal(new[] { "menuPanel", "menuPanel" }, shows.Skip(3).Select(s => s["panels"]));
        // Splitting on the sound name gives one piece more than its occurrences, so this counts
        // five gem sounds.
        Assert.Equal(5, output.Split("PlayOneShot gem").Length - 1);
    }

    [Fact]
    public void ExitQuitsTheGame()
    {
        string output = Game.Run("click menu", "click exitClicked", "show");
        Assert.Contains("Application.Quit", output);
        // Nothing is shown after the quit.
        Assert.Empty(Game.Shows(output));
    }

    [Fact]
    public void TheLightMeshFansOverTheBlocksNearTheBird()
    {
        // On the start screen the mesh has 18 triangles over 19 vertices.
        Assert.Equal("19 vertices 18 triangles", Game.Show()["light mesh"]);
        var show = Game.Show(With(Game.Play, Game.Climb(4)));
        // Each triangle is read as three indices; with 20 triangles, for example, there are 21
        // vertices, the outer ones numbered 1 to 20, and the last triangle is 0, 20, 1, closing
        // the ring back to the first outer vertex.
        int[] triangles = Object.FindObjectOfType<dynLight>().GetComponent<MeshFilter>().sharedMesh.triangles;
        int hits = triangles.Length / 3;
        var fan = Enumerable.Range(0, hits).Select(t => triangles.Skip(t * 3).Take(3).ToArray()).ToList();
        // Near the blocks after four climbs the fan has more triangles than on the start screen.
        Assert.True(hits > 18);
        Assert.Equal(hits + 1 + " vertices " + hits + " triangles", show["light mesh"]);
        Assert.All(fan, t => Assert.Equal(3, t.Distinct().Count()));
        Assert.Equal(Enumerable.Range(1, hits), fan.SelectMany(t => t.Skip(1)).Distinct().OrderBy(v => v));
        Assert.Equal(new[] { 0, hits, 1 }, fan.Last());
    }

    [Fact]
    public void TheMenuBirdBobsOnlyOnTheMenu()
    {
        var shows = Game.Shows(Game.Run("click menu", "show", "wait 1", "show", "wait 1.5", "show", "click playClicked", "wait 1", "show"));
        // On the menu the bird goes from 200 to 225 after 1 s and to 237.5 after 2.5 s; a second
        // of play leaves it at 237.5.
        Assert.Equal(new[] { "200.00", "225.00", "237.50", "237.50" }, shows.Select(s => s["menu bird"]));
        Assert.NotEqual(shows[0]["clouds"], shows[1]["clouds"]);
        // The clouds move on the menu but stay still once play starts.
        Assert.Equal(shows[2]["clouds"], shows[3]["clouds"]);
    }

    [Fact]
    public void GemsSpinOneDegreeAFrame()
    {
        var shows = Game.Shows(Game.Run(With(Game.Play, "show", "wait 0.2", "show")));
        // 0.2 s is ten frames of 0.02 s, so one degree a frame turns a gem 10 degrees, checked to
        // two decimals.
        Assert.Equal(10, float.Parse(shows[1]["gem spin"]) - float.Parse(shows[0]["gem spin"]), 2);
    }

    class Faulty : MonoBehaviour
    {
        /// <summary>
        /// The stub logs what Start throws as an exception, and the test expects a SendCrash line
        /// with its type and message.
        /// </summary>
        void Start() => throw new System.InvalidOperationException("broken");
    }

    [Fact]
    public void AnExceptionIsSentAsACrashReport()
    {
        // The run sets up the game first; the new object's Start runs on a later frame, during the
        // wait.
        Game.Run();
        string output = Game.Output(() => new GameObject("Faulty").AddComponent<Faulty>());
        output += Game.Go("wait 0.5");
        Assert.Contains("SendCrash\nException:InvalidOperationException: broken", output);
    }

    [Fact]
    public void TheAdSdkSetsTheAdStatesAndCountsStarts()
    {
        var show = Game.Show("sdk VideoStateUpdate 2", "sdk InterstitialStateUpdate 3");
        // State 2 reads as Ready and 3 as Fail, and NOADS is off on a new phone.
        Assert.Equal("video Ready interstitial Fail NOADS off", show["ads"]);
        string calls = Game.Output(() =>
        {
            AdSDK.ShowVideoAd();
            AdSDK.ShowInterstitialAd();
            AdSDK.GetWidthSideBanner();
            AdSDK.SendEvent("start");
            AdSDK.SendEventMap("round", "score", "3");
            AdSDK.SendPayment("gems", "id", 1, 0.99, "EUR", "t1");
        });
        // Every call but SendPayment is printed with null as its first argument, and
        // GetWidthSideBanner comes out as getHeightPX.
        foreach (string call in new[] { "ShowVideoAd(null)", "ShowInterstitialAd(null)", "getHeightPX(null)", "SendEvent(null, \"start\")",
            "SendEventMap(null, \"round\", [\"score\", \"3\"])", "SendPayment(\"gems\", \"id\", 1, 0.99, \"EUR\", \"t1\")" })
        {
            Assert.Contains("com.SDKProxy." + call, calls);
        }
        // NewPhone runs only once per test, so these three starts share PlayerPrefs, and only the
        // second sends the conversion.
        Assert.DoesNotContain("SendConversion", Game.Run());
        Assert.Contains("com.SDKProxy.SendConversion(null)", Game.Run());
        Assert.DoesNotContain("SendConversion", Game.Run());
    }

    [Fact]
    public void SetNoADSTrueTurnsOffTheBannerAndInterstitials()
    {
        Game.Run();
        string output = Game.Output(() =>
        {
            AdSDK.SetNoADSTrue();
            AdSDK.SetSideBannerVisible(true);
            AdSDK.ShowInterstitialAd();
            AdSDK.ShowVideoAd();
        });
        // NOADS is stored as 1; the banner and the interstitial are each refused with a warning,
        // two in all, while the video ad still goes out.
        Assert.Equal(1, PlayerPrefs.GetInt("NOADS"));
        Assert.Equal(2, output.Split("WARNING NOADS ENABLED").Length - 1);
        Assert.DoesNotContain("com.SDKProxy.SetSideBannerVisible", output);
        Assert.DoesNotContain("com.SDKProxy.ShowInterstitialAd", output);
        Assert.Contains("com.SDKProxy.ShowVideoAd(null)", output);
    }
}
