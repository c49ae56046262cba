/*
 * A loader returns a PendingResult of PlayerStatsHolder for a given client. An IPlayerStatsResult
 * carries a status through IApiResult and yields an IPlayerStats, whose getters return counts as
 * int and the other metrics as float.
 */
using Com.Google.Android.Gms.Common.Api;

namespace Com.Google.Android.Gms.Games.Stats
{
	public interface IPlayerStatsLoader
	{
		PendingResult<PlayerStatsHolder> loadPlayerStats(ApiClient client, bool forceReload);
	}

	public interface IPlayerStatsResult : IApiResult
	{
		IPlayerStats getPlayerStats();
	}

	public interface IPlayerStats
	{
		float getAverageSessionLength();
		float getChurnProbability();
		int getDaysSinceLastPlayed();
		int getNumberOfPurchases();
		int getNumberOfSessions();
		float getSessionPercentile();
		float getSpendPercentile();
		float getSpendProbability();
		float getHighSpenderProbability();
		float getTotalSpendNext28Days();
	}
}
