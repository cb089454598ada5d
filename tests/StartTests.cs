/*
 * Starts a new game on the loading screen, runs "wait 3.2", then checks the loading view closed,
 * the gold label shows 1,000 and "showAd" was recorded.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void LoadingScreenLeadsToTheBoardOfANewPlayer()
    {
        Play.NewGame();
        Play.Load("Loading");
        Assert.True(ViewBase<LoadingView>.Instance != null);

        Play.Run("wait 3.2");

        Assert.True(ViewBase<LoadingView>.Instance == null);
        // The expected text has a thousands separator, so this check depends on how the label
        // formats numbers.
        Assert.Equal("1,000", Play.Find<UnityEngine.UI.Text>("Canvas/MergerGameView/m_TotalGold").text);
        Assert.Contains("showAd", UnityEngine.AndroidJavaObject.calls);
        Play.NoException();
    }
}
