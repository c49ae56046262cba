using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Missions and achievements in challenge rounds: the round's play mission, the daily board, and
// the achievements through the Play Games stand-in.
public class MissionTests
{
    // A crash of count blocks, the first leads of them leading joined blocks.
    static void Crash(int count, int leads)
    {
        var group = BlockManager.Instance.BlockArray.Where(b => !b.b_empty).Take(count).ToArray();
        for (int i = 0; i < leads; i++) group[i].b_combineLeadBlock = true;
        BlockManager.Instance.DispatchEvent(new BlockCrashEvent(BlockCrashEvent.JJAFGEJEOLH, count, 0, new List<BlockInfo[]> { group }, BlockCrashEvent.BlockCrashKind.Chain));
        EngineHost.Run(2f);
    }

    // Game over without a continue, then the results.
    static void ToResults()
    {
        ResultTests.FillBoardAndSpawn();
        Program.Command("click MainPanelScript/ContinuePanel/CloseButton");
        EngineHost.Run(5f);
    }

    // The mission popped up at the round's start (the seed's round: join blocks) keeps its target
    // through the turns, counts the joined blocks that burst, and on the results shows its clear
    // icon and pays MissionInfo.xml's reward.
    [Fact]
    public void TheRoundsMissionKeepsItsTargetCountsAndPaysOnTheResults()
    {
        ResultTests.StartRound();
        var module = PlayMissionModule.Instance;
        var mission = module.CurrentMission;
        int target = mission.i_challengeCnt;
        Assert.Contains(mission.GetChallengeMsg(), UnityEngine.Object.FindObjectsOfType(typeof(MissionMessageBox)).Select(box => ((MissionMessageBox)box).messageLabel.text));
        Program.Command("drag BlockManager/TouchControl -150 0");
        EngineHost.Run(3f);
        Program.Command("drag BlockManager/TouchControl 0 -150");
        EngineHost.Run(3f);
        Assert.Same(mission, module.CurrentMission);
        Assert.Equal(target, mission.i_challengeCnt);
        for (int i = 0; i < 5 && !mission.b_achievement; i++) Crash(3, 2);
        Assert.Equal(string.Format("{0:#,0} /{0:#,0}", target), module.MissionCountLabel.text);
        Assert.True(module.AchieveIcon.gameObject.activeSelf);

        ResultTests.FillBoardAndSpawn();
        int coins = GlobalConfig.GetInstance().CoinCount;
        Program.Command("click MainPanelScript/ContinuePanel/CloseButton");
        EngineHost.Run(5f);
        Assert.Equal("MissionClearIcon", module.ClearIconMark.spriteName);
        Assert.True(module.ClearIconMark.gameObject.activeSelf);
        Assert.Equal(coins + 20, GlobalConfig.GetInstance().CoinCount);
        Assert.Equal(string.Format("{0:#,0}", GlobalConfig.GetInstance().CoinCount), MainPanelScript.Instance.ResultPanel.CoinLabel.text);
    }

    // Conf.xml's CubeType rules give a fifth colour (type 4) from the sixth turn on, once the
    // placement help is over (its score); the round's Purple mission counts those blocks as they burst.
    [Fact]
    public void TheFifthColourComesAndCountsForPurple()
    {
        Fresh.Boot();
        EngineHost.Run(33f);  // the seed's round then: Purple
        Fresh.ChallengeOpen();
        Program.Command("click IntroScript/PlayButton");
        EngineHost.Run(6f);
        var mission = PlayMissionModule.Instance.CurrentMission;
        Assert.Equal("magentaCube", mission.s_type);
        UITopPanel.Instance.AddScore(1000);
        for (int turn = 0; turn < 8; turn++)
        {
            Program.Command("drag BlockManager/TouchControl " + new[] { "0 -150", "150 0", "0 150", "-150 0" }[turn % 4]);
            EngineHost.Run(2f);
        }
        var purple = BlockManager.Instance.BlockArray.Where(b => !b.b_empty && b.i_type == 4).ToArray();
        Assert.NotEmpty(purple);
        BlockManager.Instance.DispatchEvent(new BlockCrashEvent(BlockCrashEvent.JJAFGEJEOLH, purple.Length, 0, new List<BlockInfo[]> { purple }, BlockCrashEvent.BlockCrashKind.Chain));
        EngineHost.Run(2f);
        Assert.Equal(string.Format("{0} /{1}", purple.Length, mission.i_challengeCnt), PlayMissionModule.Instance.MissionCountLabel.text);
    }

    // A round started before any intro set the board up (the tutorial done after the intro opened)
    // counts and is saved at its game over; on the next start, a round begun before the intro's
    // board pops up counts on it, and the board opened from the intro shows both rounds' score.
    [Fact]
    public void TheDailyBoardCountsEveryRound()
    {
        string data = Fresh.Boot();
        EngineHost.Run(15f);
        Fresh.ChallengeOpen();
        int total = 0;
        for (int start = 0; start < 2; start++)
        {
            if (start > 0) Fresh.Boot(data);
            Program.Command("click IntroScript/PlayButton");
            EngineHost.Run(6f);
            Crash(3, 0);
            ToResults();
            total += UITopPanel.Instance.Score;
            Program.Command("click MainPanelScript/ResultPanel/OkButton");
            EngineHost.Run(2f);
        }
        Program.Command("click IntroScript/DailyMissionButton");
        EngineHost.Run(2f);
        // The board's general mission on its first day: the total score.
        Assert.StartsWith(string.Format("{0:#,0} /", total), EngineHost.FindByPath("DailyMissionModule/ListItems1/ProgressLabel").GetComponent<UILabel>().text);
    }

    // Signed in at the first game over (its score's report), the game's achievements load from the
    // stand-in; in the next round a five-block line completes the match ones and two joined blocks
    // advance the brain ones.
    [Fact]
    public void AchievementsLoadAtSignInAndCountInTheNextRound()
    {
        ResultTests.StartRound();
        ToResults();
        Program.Command("click MainPanelScript/ResultPanel/OkButton");
        EngineHost.Run(2f);
        Program.Command("click IntroScript/PlayButton");
        EngineHost.Run(6f);
        var was = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { Crash(5, 2); } finally { Console.SetOut(was); }
        Assert.Contains("CallCompleteAchievement b_success:True id:CgkI0pP1gtgQEAIQEg", log.ToString());
        Assert.Contains("CallIncreaseAchievement   i_increaseCnt :2  f_ratio :10", log.ToString());
    }
}
