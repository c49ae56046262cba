using System.Collections;
using System.Collections.Generic;
using System.IO;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using Xunit;

// The versus mode from the intro's VS button: a quick match whose opponent's packets arrive
// through the room, and the practice match against JellyGo.
public class VersusTests
{
    // From the player's start (on a new data folder or the given one) to the VS lobby.
    static string OpenLobby(string data = null)
    {
        data = Fresh.Boot(data);
        EngineHost.Run(20f);
        GlobalConfig.GetInstance().DoneTutorial();
        // VS mode opened as on a device that opened it before (its saved flag), then the game's own check.
        GlobalConfig.GetInstance().SetPlayerPrefs("vsOpenFlag", 1);
        MainPanelScript.Instance.PlayGuide.ChkEnableChallengeMode(false);
        Program.Command("click IntroScript/VsButton");
        Program.Command("wait 3");
        return data;
    }

    // On to the match panel searching for an opponent (World VS).
    static string OpenMatchSearch()
    {
        string data = OpenLobby();
        Program.Command("click VSManager/readyPanel/WorldVsButton");
        Program.Command("wait 1");
        return data;
    }

    static void Deliver(int type, object body)
    {
        MultiplayModule multiplay = MultiplayModule.GetInstance();
        PlayGamesPlatform.Instance.RealTime.DeliverFromOpponent(true, multiplay.MakeSendPacket(type, multiplay.ConvertToByte(body)));
    }

    [Fact]
    public void AReceivedSwipeMovesTheOpponentsBlocks()
    {
        OpenMatchSearch();
        Program.Command("wait 14");
        Assert.Equal(GameStateEvent.GameState.Start, MainPanelScript.Instance.State);
        // The own start layout went to the opponent (packet 4).
        Assert.Contains(PlayGamesPlatform.Instance.RealTime.Sent, p => System.BitConverter.ToInt32(p, 0) == 4);

        // Start layout (packet 4): cell 2 (x 2, y 0) and cell 13 (x 3, y 2) on the 5 x 5 board.
        Deliver(4, new List<int[]> { new[] { 2, 1 }, new[] { 13, 2 } });
        Program.Command("wait 2");
        BlockInfo[] blocks = VSBlockManager.Instance.Blocks;
        Assert.Equal(1, blocks[2].i_type);
        Assert.False(blocks[2].b_empty);

        Deliver(5, new Hashtable { { "dir", BlockTouchControl.TouchDirection.Left },
            { "blocksInfo", BlockManager.Instance.GetSendVSModeBlockVisibleInfo(blocks) } });
        Program.Command("wait 2");
        // Left, as the own board takes it (BlockManager.GetMoveBlocksToDir), slides each row to x 4.
        Assert.True(blocks[2].b_empty);
        Assert.True(blocks[13].b_empty);
        Assert.False(blocks[4].b_empty);
        Assert.Equal(1, blocks[4].i_type);
        Assert.Equal(2, blocks[14].i_type);
    }

    [Fact]
    public void ThePracticeMatchRunsToGameOverFromItsButton()
    {
        OpenMatchSearch();
        Program.Command("click VSManager/matchPanel/JellygoButton");
        Program.Command("wait 10");
        Assert.True(JellyGoMode.IsStageActive);
        Assert.Equal(GameStateEvent.GameState.Start, MainPanelScript.Instance.State);
        Assert.Contains(VSBlockManager.Instance.Blocks, b => !b.b_empty);
        // Items are free in practice: a shuffle without coins asks for none.
        Assert.Equal(0, GlobalConfig.GetInstance().CoinCount);
        Program.Command("click BlockManager/ItemManager/ShuffleItemButton");
        Assert.False(MessageBox.IsLaunchMessagebox());

        Program.Command("wait 70");
        Assert.True(JellyGoMode.GetInstance().Score > 0);
        Assert.True(MainPanelScript.Instance.VsResultPanel.IsOpen);
        Assert.Equal("JellyGo", VSManager.Instance.topPanel.OtherUserUI.NameLabel.text);
    }

    [Fact]
    public void AnInvitationAcceptedFromTheIntroStartsTheMatch()
    {
        OpenLobby();
        Program.Command("key back");
        Program.Command("invite");
        Program.Command("click UICamera/MessageBoxSingletonObj/ConfirmButton");
        Program.Command("wait 8");
        Assert.Equal(GameStateEvent.GameState.Start, MainPanelScript.Instance.State);
        Assert.Equal(RealTimeMultiplayerClient.OpponentName, VSManager.Instance.topPanel.OtherUserUI.NameLabel.text);
    }

    [Fact]
    public void ALostMatchsRecordShowsInTheLobbyAfterARestart()
    {
        string data = OpenMatchSearch();
        Program.Command("wait 14");
        Deliver(10, new Hashtable { { "score", 2000 }, { "jelatine", 0 } });
        Program.Command("wait 71");
        Assert.True(MainPanelScript.Instance.VsResultPanel.IsOpen);
        OpenLobby(data);
        Assert.Equal(1, VSManager.Instance.readyPanel.UserInfoPanel.LoseCount);
    }

    [Fact]
    public void AWonMatchCountsOnTheVsBoardApartFromTheChallengeBest()
    {
        string data = OpenMatchSearch();
        Program.Command("wait 85");
        Assert.True(MainPanelScript.Instance.VsResultPanel.IsOpen);
        // A Challenge best, reported to the Challenge board as a round's game over does.
        GlobalConfig.GetInstance().ReportScore(8055, UITopPanel.Instance.LeaderboardId);
        OpenLobby(data);
        Assert.Equal(1, VSManager.Instance.readyPanel.UserInfoPanel.WinCount);
        Assert.Equal(8055, PlayerSettings.GetInstance().BestScore);
    }

    [Fact]
    public void RematchAndTheOpponentsRematchStartASecondMatch()
    {
        OpenMatchSearch();
        Program.Command("wait 85");
        Assert.True(MainPanelScript.Instance.VsResultPanel.IsOpen);
        Program.Command("click MainPanelScript/VsResultPanel/RematchButton");
        Program.Command("rematch");
        Program.Command("wait 8");
        Assert.False(MainPanelScript.Instance.VsResultPanel.IsOpen);
        Assert.Equal(GameStateEvent.GameState.Start, MainPanelScript.Instance.State);
    }
}
