// One test a job of ../shared/GAME.md, through the start, then the rules that those jobs rest on.
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests
{
    public JobTests() => Game.NewPhone();

    [Fact]
    public void StartShowsTheFirstStartPanelAndAsksForAds()
    {
        string output = Game.Run("show");
        var show = Game.Shows(output).Single();
        Assert.Equal("firstStart", show["state"]);
        Assert.Equal("firstStartPanel", show["panels"]);
        Assert.Equal("no", show["visible"]);
        Assert.Equal("off", show["sound icon"]);
        Assert.Equal("stopped", show["music"]);
        var game = Object.FindObjectOfType<CameraManager>();
        Assert.Equal(-5.625f, game.WallLeft.position.x, 3);
        Assert.Equal(5.625f, game.WallRight.position.x, 3);
        Assert.Contains("com.SDKProxy.SetSideBannerVisible(null, True)", output);
        Assert.Contains("com.SDKProxy.PreloadInterstitialAd(null)", output);
        Assert.Contains("com.SDKProxy.PreloadVideoAd(null)", output);
    }
}
