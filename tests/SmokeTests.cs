using Xunit;

public class SmokeTests : GameTest
{
    [Fact]
    public void MenuShowsTexts()
    {
        Start();
        Assert.Equal("Play", TextOf("PlayButton"));
        Tap("PlayButton");
        Assert.Equal("Sign in", TextOf("OnlineButton"));
        Tap("OfflineButton");
        Tap("Skin1");
        Run(3);
        Assert.True(Shown("AttackButton"));
    }
}
