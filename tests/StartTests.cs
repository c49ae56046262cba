using UnityEngine;
using Xunit;

// The game started as the player starts it: the loader scene, then MainScene's scripts.
public class StartTests
{
    [Fact]
    public void TheLoadRunsAndTheIntroOpens()
    {
        Fresh.Boot();
        EngineHost.Run(20f);
        Assert.NotNull(IntroScript.Instance);
        Assert.True(IntroScript.Instance.IsLaunched);
        Assert.NotNull(GlobalConfig.GetInstance().ConfigData);
    }
}
