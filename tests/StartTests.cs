using System.IO;
using UnityEngine;
using Xunit;

// The game started as the player starts it: the loader scene, then MainScene's scripts.
public class StartTests
{
    static void Boot()
    {
        EngineHost.Reset();
        string data = Path.Combine(Path.GetTempPath(), "block-puzzle-tests", Path.GetRandomFileName());
        Program.Boot(data, "http://127.0.0.1:9");
    }

    [Fact]
    public void TheLoadRunsAndTheIntroOpens()
    {
        Boot();
        EngineHost.Run(20f);
        Assert.NotNull(IntroScript.Instance);
        Assert.True(IntroScript.Instance.IsLaunched);
        Assert.NotNull(GlobalConfig.GetInstance().ConfigData);
    }
}
