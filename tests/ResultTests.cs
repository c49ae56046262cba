using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Game over of a challenge round: the continue offer, the results, back to the intro.
public class ResultTests
{
    internal static MainPanelScript StartRound()
    {
        Fresh.Boot();
        EngineHost.Run(15f);
        Fresh.ChallengeOpen();
        Program.Command("click IntroScript/PlayButton");
        EngineHost.Run(6f);
        return MainPanelScript.Instance;
    }

    // Every cell filled so that no two neighbours match; the next spawn finds no room, and 4 s
    // later the round is out.
    internal static void FillBoardAndSpawn()
    {
        var manager = BlockManager.Instance;
        foreach (var b in manager.BlockArray) b.MakeNewBlockInplace((b.GridX + 2 * b.GridY) % 4);
        manager.MakeNewBlock();
        EngineHost.Run(5f);
    }

    [Fact]
    public void GameOverShowsTheRoundsScoreAndRewardsTheMission()
    {
        var main = StartRound();
        var manager = BlockManager.Instance;
        var group = manager.BlockArray.Where(b => !b.b_empty).Take(3).ToArray();
        manager.DispatchEvent(new BlockCrashEvent(BlockCrashEvent.JJAFGEJEOLH, 3, 0, new List<BlockInfo[]> { group }, BlockCrashEvent.BlockCrashKind.Chain));
        EngineHost.Run(2f);
        int score = UITopPanel.Instance.Score;
        Assert.True(score > 0);
        var mission = PlayMissionModule.Instance.CurrentMission;
        mission.IncreaseCnt(mission.i_challengeCnt);
        Assert.False(main.ResultPanel.gameObject.activeSelf);

        FillBoardAndSpawn();
        Assert.Equal(GameStateEvent.GameState.FGEDHMMONIM, main.State);
        Assert.True(main.ContinuePanel.gameObject.activeSelf);
        Program.Command("click MainPanelScript/ContinuePanel/CloseButton");
        EngineHost.Run(4f);
        var result = main.ResultPanel;
        Assert.True(result.gameObject.activeSelf);
        Assert.Equal(string.Format("{0:#,0}", score), result.ScoreLabel.text);
        Assert.Equal(result.ScoreLabel.text, result.TotalLabel.text);
        int coins = GlobalConfig.GetInstance().CoinCount;
        Assert.True(coins > 0);
        Assert.Equal(string.Format("{0:#,0}", coins), result.CoinLabel.text);

        Program.Command("click MainPanelScript/ResultPanel/OkButton");
        EngineHost.Run(2f);
        Assert.True(IntroScript.Instance.IsLaunched);
        Assert.Equal(GameStateEvent.GameState.Stop2, main.State);
    }

    // Conf.xml's price, once a round: the next game over goes to the results.
    [Fact]
    public void ContinueTakesItsPriceAndResumesTheRoundOnce()
    {
        var main = StartRound();
        var config = GlobalConfig.GetInstance();
        config.RewardCoin(100, false);
        FillBoardAndSpawn();
        Program.Command("click MainPanelScript/ContinuePanel/CoinContinueButton");
        EngineHost.Run(4f);
        // The refill's chains make a first item, whose tips hold the board until a tap each.
        for (int taps = 0; TutorialMessageBox.IsLaunchMessagebox() && taps < 5; taps++)
        {
            Program.Command("click BlockManager/TouchControl");
            EngineHost.Run(1f);
        }
        Assert.Equal(100 - PlayerSettings.GetInstance().ConfData.GetNeedCoinAtContinue(), config.CoinCount);
        Assert.Equal(GameStateEvent.GameState.Start, main.State);
        Assert.False(main.ContinuePanel.gameObject.activeSelf);
        Assert.Contains(BlockManager.Instance.BlockArray, b => b.b_empty);

        FillBoardAndSpawn();
        EngineHost.Run(3f);
        Assert.False(main.ContinuePanel.gameObject.activeSelf);
        Assert.True(main.ResultPanel.gameObject.activeSelf);
    }

    // Too few coins: the continue offers the gold shop, whose purchase stays unpaid.
    [Fact]
    public void ContinueWithoutCoinsOffersTheShopAndStaysUnpaid()
    {
        var main = StartRound();
        int coins = GlobalConfig.GetInstance().CoinCount;
        Assert.True(coins < PlayerSettings.GetInstance().ConfData.GetNeedCoinAtContinue());
        FillBoardAndSpawn();
        Program.Command("click MainPanelScript/ContinuePanel/CoinContinueButton");
        EngineHost.Run(1f);
        Program.Command("click UICamera/MessageBoxSingletonObj/ConfirmButton");
        Assert.True(main.GoldShop.gameObject.activeSelf);
        Program.Command("click MainPanelScript/GoldShop/BuyButtons0");
        EngineHost.Run(3f);
        Assert.Equal(coins, GlobalConfig.GetInstance().CoinCount);
        Assert.Equal(GameStateEvent.GameState.FGEDHMMONIM, main.State);
        Assert.True(main.ContinuePanel.gameObject.activeSelf);
    }

    // A Training game over has no continue: each fever point (six of them, past the first five)
    // turns a block into an item, the bonus count sets them off for score, and the results open;
    // their OK goes back to the intro.
    [Fact]
    public void TrainingGameOverCountsTheFeverBonusAndOpensTheResults()
    {
        Fresh.Boot();
        EngineHost.Run(15f);
        GlobalConfig.GetInstance().DoneTutorial();
        Program.Command("click IntroScript/TrainingButton");
        EngineHost.Run(4f);
        var main = MainPanelScript.Instance;
        for (int i = 0; i < 6; i++) FeverControl.Instance.DispatchEvent(new FeverEventArgs(FeverControl.FeverModeChangedEvent, true));
        FillBoardAndSpawn();
        Assert.Equal(0, UITopPanel.Instance.Score);
        // The items' chains take their time, the more items the longer.
        for (int i = 0; i < 40 && !main.ResultPanel.gameObject.activeSelf; i++) EngineHost.Run(1f);
        Assert.True(UITopPanel.Instance.Score > 0);
        Assert.False(main.ContinuePanel.gameObject.activeSelf);
        Assert.True(main.ResultPanel.gameObject.activeSelf);
        // Back on the intro, the back key asks to quit the game, no more to leave the round (once
        // the daily board is closed, which the intro opens, the tutorial done since it last opened).
        Program.Command("click MainPanelScript/ResultPanel/OkButton");
        Program.Command("wait 2");
        Program.Command("click UICamera/MessageBoxSingletonObj/ConfirmButton");  // Challenge is open
        Program.Command("click DailyMissionModule/CloseButton");
        Program.Command("key back");
        Assert.Contains("quit", EngineHost.FindByPath("UICamera/MessageBoxSingletonObj/MessageLabel").GetComponent<UILabel>().text);
    }
}
