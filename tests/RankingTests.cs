/*
 * Each test starts a GameServer on a free loopback port, boots the game against it and logs in to
 * Facebook through LogIn, then reads the ranking panel's labels through Label. PlayToGameOver must
 * come after LogIn, because it first closes the Facebook panel that the login leaves open, then
 * starts a Challenge round and forces its game over. The server is stopped in finally, so a failed
 * assertion does not leave it listening for the next test.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Facebook.Unity;
using UnityEngine;
using Xunit;

// The weekly Facebook ranking through the game's server stand-in (stubs/GameServer), from the
// player's start with two friends: the scores the server was started with, the score a Challenge
// round's game over saves, and last week's reward.
public class RankingTests
{
    static string Label(string path)
    {
        return EngineHost.FindByPath(path).GetComponent<UILabel>().text;
    }

    // The server started with these scores lines, the game booted on it, Facebook logged in.
    static GameServer LogIn(params string[] scores)
    {
        string file = Path.GetTempFileName();
        File.WriteAllLines(file, scores);
        // Binding to port 0 lets the system pick a free port; the listener stops at once so the
        // server can take that port.
        var port = new TcpListener(IPAddress.Loopback, 0);
        port.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port;
        port.Stop();
        var server = new GameServer(file, null).Start(url);
        Fresh.Boot(null, url);
        // The friends are added before the login click so that the ranking fetched at login can
        // list them.
        FB.Friends["ann"] = "Ann";
        FB.Friends["bob"] = "Bob";
        Program.Command("click IntroScript/FacebookButton");
        Program.Command("wait 10");
        return server;
    }

    static void PlayToGameOver(int score)
    {
        Program.Command("click FacebookManager/Panel/CloseButton");
        Fresh.ChallengeOpen();
        Program.Command("click IntroScript/PlayButton");
        Program.Command("wait 5");
        Assert.Equal("Ann", Label("FacebookManager/Panel/CompetitionTarget/NameLabel"));
        UITopPanel.Instance.AddScore(score);
        MainPanelScript.Instance.GameOut();
        Program.Command("wait 1");
    }

    [Fact]
    public void TheRankingListsTheFriendsScoresAndAChallengeGameOverSavesThePlayersScore()
    {
        var server = LogIn("ann 800", "bob 1500");
        try
        {
            // Rows run from highest score down: Bob's 1500 shows as "1,500" ahead of Ann's 800,
            // and the player, with no score yet, comes last.
            Assert.Equal(new[] { "Bob 1,500", "Ann 800", "Player no score" }, Enumerable.Range(0, 3).Select(i =>
                Label("FacebookManager/Panel/RankList/ItemArray" + i + "/NameLabel") + " " + Label("FacebookManager/Panel/RankList/ItemArray" + i + "/ScoreLabel")));
            PlayToGameOver(1000);
            // The server keeps scores per player and per week, so the saved score is looked up
            // under "local" and the current UTC week.
            Assert.Equal(UITopPanel.Instance.Score, server.Scores["local"][GameServer.Week(DateTime.UtcNow)]);
            Assert.Equal(UITopPanel.Instance.Score, FacebookPanel.Instance.OwnPlayerEntry.Score);
        }
        finally
        {
            server.Stop();
        }
    }

    // The player's score of last week: the game over's answer brings the reward panel, whose OK
    // credits what it shows.
    [Fact]
    public void LastWeeksScoreBringsTheRewardWhoseOkCreditsIt()
    {
        var server = LogIn("ann 800", "bob 1500", "ann 1200 1", "local 900 1");
        try
        {
            PlayToGameOver(1000);
            // The colour tags are stripped so only the visible text is compared.
            Assert.Equal("Last week's ranking", Label("FacebookManager/Panel/StatusLabel").Replace("[94570f]", "").Replace("[-]", ""));
            Program.Command("click FacebookManager/Panel/RewardButton");
            Program.Command("wait 3");
            // The lines ending in 1 hold ann 1200 and local 900, so the player's 900 places second
            // of two.
            Assert.Equal("Last week you ranked 2 of 2 players.", Label("FacebookManager/Panel/RewardLastweek/DescriptionLabel"));
            // Balances are read before OK, so each check below compares the change with the amount
            // its label shows.
            int coins = GlobalConfig.GetInstance().CoinCount, jellies = PlayerSettings.GetInstance().JewelWeight, hearts = IntroScript.Instance.HeartView.GetHaveHeartCnt();
            Program.Command("click FacebookManager/Panel/RewardLastweek/ConfirmButton");
            Assert.Equal(coins + int.Parse(Label("FacebookManager/Panel/RewardLastweek/GoldRewardLabel")), GlobalConfig.GetInstance().CoinCount);
            Assert.Equal(jellies + int.Parse(Label("FacebookManager/Panel/RewardLastweek/JellatineRewardLabel")), PlayerSettings.GetInstance().JewelWeight);
            Assert.Equal(hearts + int.Parse(Label("FacebookManager/Panel/RewardLastweek/HeartRewardLabel")), IntroScript.Instance.HeartView.GetHaveHeartCnt());
        }
        finally
        {
            server.Stop();
        }
    }
}
