using UnityEngine;
using Xunit;

// The intro's Play and VS buttons on a new data folder: locked, with their messages, until a
// Training round reaches the scores in Conf.xml.
public class IntroLockTests
{
    static string Message()
    {
        return EngineHost.FindByPath("UICamera/MessageBoxSingletonObj/MessageLabel").GetComponent<UILabel>().text;
    }

    [Fact]
    public void PlayAndVsShowTheirLockUntilATrainingRoundReachesTheScore()
    {
        Fresh.Boot();
        EngineHost.Run(15f);
        Program.Command("click IntroScript/PlayButton");
        Assert.Contains("3,000", Message());
        Program.Command("click UICamera/MessageBoxSingletonObj/ConfirmButton");
        Program.Command("click IntroScript/VsButton");
        Program.Command("wait 1");
        Assert.Contains("5,000", Message());
        Assert.Equal(MainPanelScript.GameMode.Tutorial, MainPanelScript.Instance.CurrentMode);
        Assert.Equal(GameStateEvent.GameState.Stop2, MainPanelScript.Instance.State);
        Program.Command("click UICamera/MessageBoxSingletonObj/ConfirmButton");

        // The tutorial done, then a Training round's best at the score, back to the intro.
        GlobalConfig.GetInstance().DoneTutorial();
        PlayerSettings.GetInstance().BestScoreTraining = 3000;
        MainPanelScript.Instance.GotoIntroPanel();
        Program.Command("click UICamera/MessageBoxSingletonObj/ConfirmButton");
        Program.Command("click IntroScript/PlayButton");
        Program.Command("wait 5");
        Assert.Equal(MainPanelScript.GameMode.Challenge, MainPanelScript.Instance.CurrentMode);
        Assert.Equal(GameStateEvent.GameState.Start, MainPanelScript.Instance.State);
    }
}
