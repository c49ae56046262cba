using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;

// The meta game around the rounds, reached from the player's start: missions, achievements, the
// collection and its gacha (the Facebook ranking: RankingTests).
public class MetaTests
{
    static string Boot(string data = null, string server = "http://127.0.0.1:9")
    {
        data = Fresh.Boot(data, server);
        EngineHost.Run(20f);
        return data;
    }

    static string Label(string path)
    {
        return EngineHost.FindByPath(path).GetComponent<UILabel>().text;
    }

    // Tutorial done (the game's own call), a challenge round started from the intro.
    static void StartRound()
    {
        Fresh.ChallengeOpen();
        Program.Command("click IntroScript/PlayButton");
        Program.Command("wait 5");
    }

    [Fact]
    public void TheDailyMissionBoardOpensAfterTheIntroAndCountsTheRounds()
    {
        string data = Boot();
        Fresh.ChallengeOpen();
        // The next launch, with the tutorial done: the intro opens the board by itself.
        Boot(data);
        Assert.Equal("Complete 3 daily missions", Label("DailyMissionModule/ListItems0/DescriptionLabel"));
        Assert.Equal("0 / 3", Label("DailyMissionModule/ListItems0/ProgressLabel"));
        var daily = DailyMissionModule.Instance.ActiveMissionList;
        Assert.Equal(4, daily.Count);

        Program.Command("click DailyMissionModule/CloseButton");
        Program.Command("click IntroScript/PlayButton");
        Program.Command("wait 3");
        UITopPanel.Instance.AddScore(100);
        // The first kind is either rounds played or score in total.
        Assert.Equal(daily[1].s_type == "playCnt" ? 1 : 100, daily[1].i_challengeCurCnt);
    }

    // A Training round's no-coin rule ends with the round: back on the intro (its back key, Yes),
    // the free-coins ad pays its coins.
    [Fact]
    public void TheIntrosAdPaysAfterATrainingRound()
    {
        Boot();
        GlobalConfig.GetInstance().DoneTutorial();
        Program.Command("click IntroScript/TrainingButton");
        Program.Command("wait 4");
        Program.Command("key back");
        Program.Command("click UICamera/MessageBoxSingletonObj/ConfirmButton");
        Program.Command("wait 2");
        Program.Command("click IntroScript/RewardAdver/rewardButton");
        Program.Command("wait 3");
        Assert.InRange(GlobalConfig.GetInstance().CoinCount, 90, 109);
    }

    // The fifth round's return to the intro asks for a review; its OK opens the store page, and
    // back from it, the thanks box's OK pays Conf.xml's reviewReward.
    [Fact]
    public void TheReviewRequestPaysItsRewardAfterTheStorePage()
    {
        Boot();
        GlobalConfig.GetInstance().DoneTutorial();
        for (int i = 0; i < 5; i++)
        {
            Program.Command("click IntroScript/TrainingButton");
            Program.Command("wait 4");
            Program.Command("key back");
            Program.Command("click UICamera/MessageBoxSingletonObj/ConfirmButton");
            Program.Command("wait 2");
        }
        Program.Command("click UICamera/MessageBoxSingletonObj/ConfirmButton");
        Program.Command("wait 2");
        Program.Command("click UICamera/MessageBoxSingletonObj/ConfirmButton");
        Program.Command("wait 2");
        Assert.Equal(50, GlobalConfig.GetInstance().CoinCount);
    }

    [Fact]
    public void AScoreAchievementIsUnlockedOnPlayGames()
    {
        Boot();
        StartRound();
        MainPanelScript.Instance.GameOut();
        Program.Command("wait 2");
        Program.Command("click MainPanelScript/ContinuePanel/CloseButton");
        Program.Command("wait 6");
        // Signed in to Play Games by now, which lists the game's achievement: locked.
        var games = (PlayGamesPlatform)Social.Active;
        const string amateur = "CgkI0pP1gtgQEAIQAQ";
        Program.Command("click MainPanelScript/ResultPanel/CloseButton");
        Program.Command("wait 3");
        Program.Command("click IntroScript/PlayButton");
        Program.Command("wait 5");
        UITopPanel.Instance.AddScore(50000);
        UnityEngine.SocialPlatforms.IAchievement[] list = null;
        games.LoadAchievements(a => list = a);
        Assert.True(list.Single(a => a.id == amateur).completed);
    }

    [Fact]
    public void TheCollectionListsItsRowsAndTheGachaFillsOne()
    {
        Boot();
        Program.Command("click IntroScript/CollectionButton");
        Program.Command("wait 1");
        Assert.Equal("1", Label("IntroScript/CollectionView/collectionList/ItemArray0/IndexLabel"));
        Assert.Equal("100", Label("IntroScript/CollectionView/collectionList/ItemArray0/CoinCountLabel"));
        Program.Command("click IntroScript/CollectionView/closeButton");

        // Jellies earned in rounds pay for one draw.
        PlayerSettings.GetInstance().JewelWeight = GachaPanel.GachaCost;
        IntroScript.Instance.GachaView.LaunchPanel(true);
        Program.Command("wait 1");
        Program.Command("click IntroScript/GachaView/PlayButton");
        Program.Command("wait 5");
        // The shaken machine lets a ball out: the two lowest are hidden for it.
        Assert.Equal(2, IntroScript.Instance.GachaView.PanelRoot.GetComponentsInChildren<Rigidbody2D>(true).Count(ball => !ball.gameObject.activeSelf));
        Program.Command("wait 2");
        Assert.Equal(0, PlayerSettings.GetInstance().JewelWeight);
        var row = (CollectionItemData)IntroScript.Instance.CollectionView.CollectionItems[0];
        Assert.Equal(1, row.JelatinTaken.Count(taken => taken));
    }
}
