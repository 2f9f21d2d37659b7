// The rules and branches that the jobs rest on: rounds, the continue ring, the sky of every third game.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests
{
    /// <summary>
    /// Each test starts from a new phone.
    /// </summary>
    public RuleTests() => Game.NewPhone();

    /// <summary>
    /// With the interstitial at state 2, the fifth and fortieth rounds show it, but state 1 or a
    /// fourth round shows none; the sixteenth round asks for a rating unless isRate is 1, when it
    /// ends on game over.
    /// </summary>
    [Theory]
    [InlineData(4, 2, 0, "gameOver", true)]
    [InlineData(4, 1, 0, "gameOver", false)]
    [InlineData(3, 2, 0, "gameOver", false)]
    [InlineData(39, 2, 0, "gameOver", true)]
    [InlineData(15, 2, 0, "rateGame", false)]
    [InlineData(15, 2, 1, "rateGame", false)]
    public void RoundsBringTheInterstitialOrTheRatePanel(int rounds, int interstitial, int rated, string state, bool shown)
    {
        PlayerPrefs.SetInt("roundsCount", rounds);
        PlayerPrefs.SetInt("isRate", rated);
        // The first run only reaches the menu, so the round played next adds one to the stored
        // rounds.
        string output = Game.Run("sdk InterstitialStateUpdate " + interstitial, "click menu");
        output = Game.Go(Game.Round.Append("show").ToArray());
        Assert.Equal(rated == 1 ? "gameOver" : state, Game.Shows(output).Single()["state"]);
        Assert.Equal(shown, output.Contains("com.SDKProxy.ShowInterstitialAd"));
        Assert.Equal(rounds + 1, PlayerPrefs.GetInt("roundsCount"));
    }

    [Fact]
    public void TheContinueRingRunsOutInTwoSecondsOrOnNo()
    {
        string[] crash = Game.Play.Concat(new[] { "sdk VideoStateUpdate 2", "hit Block" }).ToArray();
        // The continue ring is still up 1.9 s after the crash and gone 0.2 s later.
        var shows = Game.Shows(Game.Run(crash.Concat(new[] { "wait 1.9", "show", "wait 0.2", "show" }).ToArray()));
        Assert.Equal(new[] { "continueGame", "gameOver" }, shows.Select(s => s["state"]));
        // ifNo ends the game at once.
        Assert.Equal("gameOver", Game.Show(crash.Append("click ifNo").ToArray())["state"]);
    }

    [Fact]
    public void EveryThirdGameTakesARandomSky()
    {
        Game.Run("click menu");
        // Plays 21 games in one run, reading the sky shown right after each play click.
        List<string> skies = Enumerable.Range(0, 21)
            .Select(i => Game.Shows(Game.Go("click playClicked", "show", "wait 0.1", "hit WallDown", "wait 0.5")).Single()["sky"]).ToList();
        for (int game = 0; game < skies.Count; game++)
        {
            string[] sky = skies[game].Split(' ');
            // The sun and gradient numbers match: sun1 less its first 3 letters and gradient1 less
            // its first 8 both give 1.
            Assert.Equal(sky[0].Substring(3), sky[1].Substring(8));
            // Games 1, 2, 4, 5 and so on keep the sky of the game before, and game 0 has the first
            // sky.
            if (game % 3 != 0 || game == 0) Assert.Equal(game == 0 ? "sun1 gradient1" : skies[game - 1], skies[game]);
        }
        // The sky is random, so only one of games 3, 6, ..., 18 needs to differ from the first.
        Assert.Contains(skies.Where((sky, game) => game % 3 == 0), sky => sky != "sun1 gradient1");
    }
}
