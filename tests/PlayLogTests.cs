using System;
using System.Linq;
using System.Net;
using System.Net.Json;
using System.Net.Sockets;
using System.Threading;
using MySql.Data.MySqlClient;
using UnityEngine;
using Xunit;

// The play log: a challenge round's game over adds its statistics as a SaveUserData row on the
// MariaDB that DBUtil's setting points at (.ci/run sets it up from db/schema.sql), once the game's
// server answers DBUtil's check.
public class PlayLogTests
{
    [Fact]
    public void GameOverAddsTheRoundsScoreAndTurnsToSaveUserData()
    {
        var port = new TcpListener(IPAddress.Loopback, 0);
        port.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port;
        port.Stop();
        var server = new GameServer(null, null).Start(url);
        var db = new MySqlConnection(DBUtil.sqlString);
        try
        {
            db.Open();
            var count = new MySqlCommand("select count(*) from SaveUserData", db);
            long before = (long)count.ExecuteScalar();
            Fresh.Boot(null, url);
            EngineHost.Run(15f);
            Fresh.ChallengeOpen();
            Program.Command("click IntroScript/PlayButton");
            EngineHost.Run(6f);
            Program.Command("drag BlockManager/TouchControl 0 -150");
            EngineHost.Run(2f);
            Program.Command("drag BlockManager/TouchControl 150 0");
            EngineHost.Run(2f);
            var manager = BlockManager.Instance;
            // Three blocks crash, so the round has a score whatever the drags did.
            var group = manager.BlockArray.Where(b => !b.b_empty).Take(3).ToArray();
            manager.DispatchEvent(new BlockCrashEvent(BlockCrashEvent.JJAFGEJEOLH, 3, 0, new System.Collections.Generic.List<BlockInfo[]> { group }, BlockCrashEvent.BlockCrashKind.Chain));
            EngineHost.Run(2f);
            foreach (var b in manager.BlockArray) b.MakeNewBlockInplace((b.GridX + 2 * b.GridY) % 4);
            manager.MakeNewBlock();
            EngineHost.Run(5f);
            Assert.True(MainPanelScript.Instance.ContinuePanel.gameObject.activeSelf);
            // The query runs on DBUtil's thread, in real time.
            for (int i = 0; i < 100 && (long)count.ExecuteScalar() == before; i++) Thread.Sleep(100);

            Assert.Equal(before + 1, (long)count.ExecuteScalar());
            int score = UITopPanel.Instance.Score;
            Assert.True(score > 0);
            var rows = new MySqlCommand("select playdata from SaveUserData where score = @score", db);
            rows.Parameters.AddWithValue("@score", score);
            var logs = new System.Collections.Generic.List<JsonObjectCollection>();
            using (var reader = rows.ExecuteReader())
                while (reader.Read()) logs.Add((JsonObjectCollection)new JsonTextParser().Parse(reader.GetString(0)));
            Assert.Contains(logs, log => (string)log["gameScore"].GetValue() == score.ToString() && (string)log["gameTurnCnt"].GetValue() == "2");
        }
        finally
        {
            db.Close();
            server.Stop();
        }
    }
}
