// Stand-in for Google Play Games (GooglePlayGames): the platform entry point, not rebuilt here.
// Sign-in answers with one local player ("local", "Player") and no friends; achievement progress,
// leaderboard scores and saved games are kept in files in the data folder
// (Application.persistentDataPath), as the account keeps them across starts; real-time
// multiplayer is RealTimeMultiplayerClient.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public const string LocalUserId = "local";
        public const string LocalUserName = "Player";

        static PlayGamesPlatform instance;
        public static bool DebugLogEnabled;

        internal PlayGamesClientConfiguration configuration;
        bool authenticated;

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                    instance = new PlayGamesPlatform();
                return instance;
            }
        }

        public RealTimeMultiplayerClient RealTime { get; } = new RealTimeMultiplayerClient();
        public SavedGameClient SavedGame { get; } = new SavedGameClient();

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            Instance.configuration = config;
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void Authenticate(Action<bool> callback, bool silent)
        {
            // Sign-in always succeeds here and silent is ignored, where the plugin may fail or
            // show its sign-in UI.
            authenticated = true;
            if (callback != null)
                callback(true);
        }

        public bool IsAuthenticated()
        {
            return authenticated;
        }

        public string GetUserId()
        {
            return authenticated ? LocalUserId : "0";
        }

        public string GetUserDisplayName()
        {
            return authenticated ? LocalUserName : string.Empty;
        }

        public string GetUserImageUrl()
        {
            return null;
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            // Only a higher score replaces the kept one, whatever the board's sort order.
            if (authenticated && (!File.Exists(ScorePath(board)) || score > long.Parse(File.ReadAllText(ScorePath(board)))))
                File.WriteAllText(ScorePath(board), score.ToString());
            if (callback != null)
                callback(authenticated);
        }

        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            long value = File.Exists(ScorePath(leaderboardId)) ? long.Parse(File.ReadAllText(ScorePath(leaderboardId))) : 0;
            LeaderboardScoreData data = new LeaderboardScoreData();
            data.Id = leaderboardId;
            if (authenticated)
                data.PlayerScore = new PlayGamesScore(LocalUserId, value, 1);
            // Start, row count, collection and time span are ignored: only the local player's
            // score comes back, always at rank 1.
            callback(data);
        }

        static string ScorePath(string board)
        {
            return Path.Combine(Application.persistentDataPath, "Leaderboard_" + Uri.EscapeDataString(board));
        }

        public void ReportProgress(string achievementID, double progressDone, Action<bool> callback)
        {
            if (authenticated && progressDone > Progress(achievementID))
                File.WriteAllText(ProgressPath(achievementID), progressDone.ToString(CultureInfo.InvariantCulture));
            if (callback != null)
                callback(authenticated);
        }

        static double Progress(string achievementID)
        {
            return File.Exists(ProgressPath(achievementID)) ? double.Parse(File.ReadAllText(ProgressPath(achievementID)), CultureInfo.InvariantCulture) : 0;
        }

        static string ProgressPath(string achievementID)
        {
            return Path.Combine(Application.persistentDataPath, "Achievement_" + Uri.EscapeDataString(achievementID));
        }

        // The game's achievements as it registered them with Play Games (the ids AchievementModule
        // maps), each with its step count: the incremental brain_20, brain_50 and brain_100 take the
        // steps their keys name, the others (0) unlock at once.
        static readonly Dictionary<string, int> registeredAchievements = new Dictionary<string, int>
        {
            { "CgkI0pP1gtgQEAIQAQ", 0 }, { "CgkI0pP1gtgQEAIQAg", 0 }, { "CgkI0pP1gtgQEAIQDw", 0 }, { "CgkI0pP1gtgQEAIQCA", 0 },
            { "CgkI0pP1gtgQEAIQCg", 0 }, { "CgkI0pP1gtgQEAIQCw", 0 }, { "CgkI0pP1gtgQEAIQDg", 20 }, { "CgkI0pP1gtgQEAIQEA", 50 },
            { "CgkI0pP1gtgQEAIQEQ", 100 }, { "CgkI0pP1gtgQEAIQEg", 0 }, { "CgkI0pP1gtgQEAIQEw", 0 }, { "CgkI0pP1gtgQEAIQFA", 0 },
            { "CgkI0pP1gtgQEAIQFQ", 0 }, { "CgkI0pP1gtgQEAIQFg", 0 }, { "CgkI0pP1gtgQEAIQFw", 0 }, { "CgkI0pP1gtgQEAIQGA", 0 },
            { "CgkI0pP1gtgQEAIQGQ", 0 }, { "CgkI0pP1gtgQEAIQGg", 0 }, { "CgkI0pP1gtgQEAIQGw", 0 }, { "CgkI0pP1gtgQEAIQHA", 0 },
            { "CgkI0pP1gtgQEAIQHQ", 0 },
        };

        // Every registered achievement, locked until its reported progress reaches 100.
        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            List<IAchievement> list = new List<IAchievement>();
            foreach (KeyValuePair<string, int> pair in registeredAchievements)
            {
                double done = Progress(pair.Key);
                list.Add(new PlayGamesAchievement(pair.Key, done) { isIncremental = pair.Value > 0, totalSteps = pair.Value, currentSteps = (int)(done * pair.Value / 100.0) });
            }
            callback(list.ToArray());
        }
    }

    public class PlayGamesAchievement : IAchievement
    {
        public PlayGamesAchievement(string id, double percent)
        {
            this.id = id;
            percentCompleted = percent;
        }

        public string id { get; set; }
        public double percentCompleted { get; set; }
        public bool completed { get { return percentCompleted >= 100.0; } }
        public bool isIncremental;
        public int currentSteps;
        public int totalSteps;
        public int points;
        public string achievedDescription = string.Empty;
    }

    public class PlayGamesScore : IScore
    {
        public PlayGamesScore(string userId, long score, int rank)
        {
            userID = userId;
            value = score;
            this.rank = rank;
        }

        public long value { get; set; }
        public string userID { get; private set; }
        public int rank { get; private set; }
    }
}
