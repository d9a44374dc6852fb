using System.Collections.Generic;

[System.Serializable]

public class LiveEventReward
{
	// Reward Type and amount.
	public RewardType rewardType;
	public string chestName;
	public int amount;

	/// <summary>
	/// Any currency other than gems becomes a coin reward.
	/// </summary>
	public LiveEventReward(int amount, GameCurrency currency)
	{
		rewardType = currency == GameCurrency.GEMS ? RewardType.REWARD_GEMS : RewardType.REWARD_COINS;
		this.amount = amount;
		this.chestName = string.Empty;
	}

	/// <summary>
	/// Chest rewards always count as one.
	/// </summary>
	public LiveEventReward(string chestName)
	{
		rewardType = RewardType.REWARD_CHEST;
		this.chestName = chestName;
		this.amount = 1;
	}
}

public class LiveEvent
{
	// path to ressource folder is used to create item on the game client
	public string resourceName;

	// The event type decides the event controller to be spawned
	public string eventType;

	// start and end time
	public long startTimestamp;
	public long endTimestamp;

	// only show events to player with a certain level
	public int requiredPlayerLevel;

	// Define Entrance Fee
	public GameCurrency entranceFeeCurrency;
	public int entranceFeeCost;

	// first entry for free
	public bool firstEntryForFree;



	// those variables are used to adjust/balance the event level generation settings
	public float difficultyDamageMultiplier;
	public float difficultyHealthMultiplier;
	public float xpMultiplierForEnemies;

	public string weaponDamageBonusWeaponId;
	public float weaponDamageBonus;

	public string skillDamageBonusSkillId;
	public float skillDamageBonus;

	public string hordeSWRVEConfig;
	public int hordeLevelConfigId;
	public int hordeLevel;

	public List<LiveEventReward> rewards = new List<LiveEventReward>();

	public void setEntranceFeeFromString(string entranceFeeString)
	{
		// The first entry is free only when the flag is set and no live event has been played yet.
		if(this.firstEntryForFree && GameData.Instance.getLiveEventPlayedCount() == 0)
		{
			entranceFeeCost = 0;
		}
		else
		{
			// The fee is the leading number of a string such as "50 GEMS". A failed parse leaves
			// the cost at 0.
			int.TryParse( entranceFeeString.Split( new char[]{ ' ' } )[ 0 ], out entranceFeeCost );
		}

		// The currency is set even when entry is free. Any string without "GEMS" counts as coins.
		entranceFeeCurrency = entranceFeeString.ToUpper().Contains( "GEMS" ) ? GameCurrency.GEMS : GameCurrency.COINS;
	}
}
