using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// A challenge round as the player starts it: the booted game, the tutorial done, Play clicked.
public class RoundTests
{
    static void StartRound()
    {
        Fresh.Boot();
        EngineHost.Run(15f);
        Fresh.ChallengeOpen();
        Program.Command("click IntroScript/PlayButton");
        EngineHost.Run(6f);
    }

    static int Score()
    {
        return int.Parse(UITopPanel.Instance.ScoreLabel.text.Replace(",", ""));
    }

    static BlockCrashEvent Crash(int count)
    {
        var group = BlockManager.Instance.BlockArray.Where(b => !b.b_empty).Take(count).ToArray();
        return new BlockCrashEvent(BlockCrashEvent.JJAFGEJEOLH, count, 0, new List<BlockInfo[]> { group }, BlockCrashEvent.BlockCrashKind.Chain);
    }

    [Fact]
    public void PlayStartsARoundAndDragsScore()
    {
        StartRound();
        Assert.Equal(GameStateEvent.GameState.Start, MainPanelScript.Instance.State);
        Assert.Equal(0, Score());
        string[] drags = { "-150 0", "0 -150", "150 0", "0 150" };
        for (int i = 0; i < 16 && Score() == 0; i++)
        {
            Program.Command("drag BlockManager/TouchControl " + drags[i % 4]);
            EngineHost.Run(3f);
        }
        Assert.True(Score() > 0);
        Assert.Equal(UITopPanel.Instance.Score, Score());
    }

    // MainPanelScript's Start reaches the board, the items and the fever gauge; a crash
    // that BlockManager dispatches reaches UITopPanel's score.
    [Fact]
    public void StartStateAndCrashEventsReachTheirHandlers()
    {
        StartRound();
        var manager = BlockManager.Instance;
        Assert.Contains(manager.BlockArray, b => !b.b_empty);
        Assert.Equal("30", manager.ItemManager.ItemBuyInfos[3].label_coin.text);
        int before = Score();
        manager.DispatchEvent(Crash(3));
        EngineHost.Run(2f);
        Assert.True(Score() > before);
    }

    // Fever: the gauge counts one per turn that chains on from a crashing turn, and fever starts
    // at Conf.xml's makeMatchTurnCnt counts; a turn without a crash empties the gauge.
    [Fact]
    public void FeverStartsAfterTheConfiguredMatchingTurns()
    {
        StartRound();
        var manager = BlockManager.Instance;
        var fever = FeverControl.Instance;
        void Turn(bool crash)
        {
            if (crash) manager.DispatchEvent(Crash(3));
            else manager.DispatchEvent(new GameEvent(BlockManager.NotingCrashBlockEvent));
            manager.DispatchEvent(new BlockStateEvent(BlockManager.ChangeProcessStateEvent, BlockManager.ProcessState.CarryIn, manager.ProcessStateProp, ""));
        }
        Turn(true); Turn(true); Turn(true);
        Turn(false);
        Turn(true); Turn(true); Turn(true);
        Assert.False(fever.IsFeverActive);
        Turn(true);
        Assert.True(fever.IsFeverActive);
    }

    // On an empty board three new blocks seldom match, so the placement help retries
    // with the empty cells put in a random order (up to five tries a spawn) before it hands back
    // cells; two hundred spawns' placements run that reorder many times.
    [Fact]
    public void PlacementRetriesReorderTheEmptyCellsWithoutFault()
    {
        StartRound();
        var manager = BlockManager.Instance;
        foreach (var b in manager.BlockArray) b.b_empty = true;
        for (int i = 0; i < 200; i++) Assert.Equal(3, manager.GetPutPossibleNewblockAry(3, 3, false).Length);
    }

    // An emptied board while the play mission's box is up: the clean-board message opens over it,
    // and a tap on the message goes on with the round and adds Conf.xml's bonus.
    [Fact]
    public void CleanBoardBonusGoesOnAfterATap()
    {
        Fresh.Boot();
        EngineHost.Run(15f);
        Fresh.ChallengeOpen();
        Program.Command("click IntroScript/PlayButton");
        for (int i = 0; i < 100 && EngineHost.FindByPath("UICamera/MessageBoxSingletonObj")?.activeInHierarchy != true; i++) EngineHost.Run(0.1f);
        var manager = BlockManager.Instance;
        foreach (var b in manager.BlockArray) b.Reset();
        int before = UITopPanel.Instance.Score;
        manager.AfterExplorerBlock();
        EngineHost.Run(1.1f);
        Program.Command("click UICamera/MessageBoxSingletonObj/ConfirmButton");
        Assert.Equal(before + PlayerSettings.GetInstance().ConfData.GetCleanAllBlockBonusScore(), UITopPanel.Instance.Score);
        EngineHost.Run(2f);
        Assert.Contains(manager.BlockArray, b => !b.b_empty);
    }

    // Items: a used item costs its Conf.xml price, once a round.
    [Fact]
    public void ShuffleCostsItsPriceOnce()
    {
        StartRound();
        var config = GlobalConfig.GetInstance();
        config.RewardCoin(100, false);
        Program.Command("click BlockManager/ItemManager/ShuffleItemButton");
        Assert.Equal(70, config.CoinCount);
        EngineHost.Run(2f);
        Program.Command("click BlockManager/ItemManager/ShuffleItemButton");
        Assert.Equal(70, config.CoinCount);
    }
}
