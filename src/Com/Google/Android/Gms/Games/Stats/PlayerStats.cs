/*
 * Read-only view of a player's Play Games statistics: session counts and lengths, days since last
 * play, purchases, and churn and spending estimates.
 */
using UnityEngine;

namespace Com.Google.Android.Gms.Games.Stats
{
	public interface PlayerStats  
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
