/*
 * Puts MainPanelScript and the other needed components on placeholders and drives the game modules
 * by SendMessage or direct calls. Each test then reads the JSON through System.Net.Json's
 * collection types.
 */
using System.Net.Json;
using System.Reflection;
using UnityEngine;
using Xunit;

public class JsonTests
{
    // System.Net.Json writing: the play log SavePlayerDataModule builds, with a score milestone
    // written as a nested array.
    [Fact]
    public void PlayLogIsWrittenAsJson()
    {
        EngineHost.Reset();
        EngineHost.MakePlaceholder("MainPanel").AddComponent<MainPanelScript>();
        var top = EngineHost.MakePlaceholder("TopPanel").AddComponent<UITopPanel>();
        EngineHost.Frame();
        var module = SavePlayerDataModule.GetInstance();
        module.SendMessage("OnChangeGameStateHandlerAtSaveDataPanel", new GameStateEvent(GameStateEvent.GAME_STATE_CHANGE, GameStateEvent.GameState.Start, false));
        top.AddScore(2500, false);
        module.SendMessage("OnAddScoreHandlerAtSaveDataPanel", new ScoreEventArgs(UITopPanel.AddScoreEventName, 2500, 2500, 0, 0));

        // GetPlayerSaveDataToString is not public, so it is found with NonPublic instance flags
        // and invoked by reflection.
        var text = (string)typeof(SavePlayerDataModule).GetMethod("GetPlayerSaveDataToString", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(module, null);

        var log = (JsonObjectCollection)new JsonTextParser().Parse(text);
        Assert.Equal(PlayerSettings.GetInstance().UserName, log["userID"].GetValue());
        // Parsed values come back as text, so the score compares as "2500".
        Assert.Equal("2500", log["maxAddScorePerTurn"].GetValue());
        // scoreUpTurnCounts is an array of arrays; its first entry holds the score 2500 and the
        // turn 0.
        var milestone = (JsonArrayCollection)((JsonArrayCollection)log["scoreUpTurnCounts"])[0];
        Assert.Equal("2500", milestone[0].GetValue());
        Assert.Equal("0", milestone[1].GetValue());
    }

    // System.Net.Json parsing: the opponent's win/lose packet (40) reaches the match panel through
    // MultiplayModule and VSManager.
    [Fact]
    public void OpponentWinLosePacketIsParsed()
    {
        EngineHost.Reset();
        EngineHost.MakePlaceholder("MainPanel").AddComponent<MainPanelScript>();
        var vs = EngineHost.MakePlaceholder("VSManager").AddComponent<VSManager>();
        EngineHost.Frame();
        vs.SendMessage("SetInit"); // LaunchPanel's first step: registers for MultiplayModule's packets
        var multiplay = MultiplayModule.GetInstance();

        var payload = multiplay.ConvertToByte("{\"win\":\"7\",\"lose\":\"3\"}");
        // MakeSendPacket wraps the payload with packet type 40, and it is fed in as a message from
        // another participant, p_other.
        multiplay.OnRealTimeMessageReceived(true, "p_other", multiplay.MakeSendPacket(40, payload));

        Assert.Equal(7, vs.matchPanel.OtherUserObj.WinCount);
        Assert.Equal(3, vs.matchPanel.OtherUserObj.LoseCount);
    }
}
