// Stand-in for Google Play Games (GooglePlayGames.BasicApi): client configuration and leaderboard
// types, as src calls them.
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public InvitationReceivedDelegate InvitationDelegate { get; private set; }

        public class Builder
        {
            readonly PlayGamesClientConfiguration config = new PlayGamesClientConfiguration();

            public Builder WithInvitationDelegate(InvitationReceivedDelegate invitationDelegate)
            {
                config.InvitationDelegate = invitationDelegate;
                return this;
            }

            /// <summary>
            /// Does nothing here; the plugin's builder turns saved games on.
            /// </summary>
            public Builder EnableSavedGames()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return config;
            }
        }
    }

    public enum DataSource
    {
        ReadCacheOrNetwork
    }

    public enum LeaderboardStart
    {
        PlayerCentered
    }

    public enum LeaderboardCollection
    {
        Public
    }

    public enum LeaderboardTimeSpan
    {
        AllTime
    }

    public class LeaderboardScoreData
    {
        public string Id { get; set; }
        public IScore PlayerScore { get; set; }
    }
}
