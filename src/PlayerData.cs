/*
 * Persisted player profile state and the small serializable records it nests. PlayerData holds
 * counters, flags, timestamps and lists, and owns a BaseBuilderData with slot snapshots and a
 * DifficultyData that tracks per-sector performance. DifficultyData averages each mission result
 * into the current sector, tallies the sector as good or bad when it finishes, and turns those
 * tallies into a clamped difficulty modifier using values read from the difficulty manager. After
 * loading, migrateSaveData upgrades older saves in cumulative steps keyed on saveDataVersion,
 * applies sanity floors, then stamps the current version.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class FreeChestData
{
    public long openTimestamp;
    public bool isOpened;

    public FreeChestData(long openTimestamp)
    {
        this.openTimestamp = openTimestamp;
    }

    /// <summary>
    /// Subtracts the current system timestamp from the stored open time, so the result is positive
    /// while that time lies ahead and zero or negative once it is reached. Example: open at 1000
    /// and now at 940 gives 60, in the units of Utils.getSystemTimestamp.
    /// </summary>
    public long GetRemainingTime()
    {
        return openTimestamp - Utils.getSystemTimestamp();
    }
}
[System.Serializable]
public class BaseBuilderData
{
    public long PauseStart;
    public long PauseEnd;
    public long LastClaimedResultTime;
    public bool TutorialSeen;

    public long DroneActiveStart;
    public long DroneActiveEnd;

    /// <summary>
    /// Migration of a fresh save sets this to -1.
    /// </summary>
    public int BuildingCompletedSlotIdForNotification;
    public BaseAttack CurrentAttack;

    public List<BaseBuilderSlotData> Slots = new List<BaseBuilderSlotData>();

    public BaseBuilderData()
    {

    }
}

[System.Serializable]
public class BaseBuilderSlotData
{
    public int Id;
    public int Tier;

    public int Level;
    public int LastLevel;

    public BaseSlotType Type;
    public BaseBuildingType BuildingType;
         
    public BaseSlotState State;
    public BaseSlotState LastState;
           
    public long BuildTimeStart;
    public long BuildTimeEnd;
    public long LastBuildTimeEnd;
             
    public long GrindTimeStart;
    public bool IsGrinding;
    public long GrindTimeEnd;

    public long GrindPauseTotal;

    public long GrindStartOverride;
    public long GrindEndOverride;

    public float MaxHealth;
    public float CurrentHealth;

    public bool IsDisabled;

    public BaseBuilderSlotData()
    {

    }

    /// <summary>
    /// Copies identity, level, state, build and grind timing, current health and the disabled flag
    /// from the live slot into this snapshot; MaxHealth is not written here and keeps whatever
    /// value it already had.
    /// </summary>
    public void FillInWithSlotData(BaseSlot Slot)
    {
        Id = Slot.Id;
        Tier = Slot.Tier;

        Level = Slot.Level;
        LastLevel = Slot.LastLevel;

        Type = Slot.Type;
        BuildingType = Slot.BuildingType;

        State = Slot.State;
        LastState = Slot.LastState;

        BuildTimeStart = Slot.BuildTimeStart;
        BuildTimeEnd = Slot.BuildTimeEnd;
        LastBuildTimeEnd = Slot.LastBuildTimeEnd;

        GrindTimeStart = Slot.GrindTimeStart;
        IsGrinding = Slot.IsGrinding;
        GrindTimeEnd = Slot.GrindTimeEnd;

        GrindPauseTotal = Slot.GrindPauseTotal;

        GrindStartOverride = Slot.GrindStartOverride;
        GrindEndOverride = Slot.GrindEndOverride;

        CurrentHealth = Slot.CurrentHealth;
        IsDisabled = Slot.IsDisabled;
    }
}

[System.Serializable]
public class DifficultyData
{
    public int CurrentSectorIndex;

    public int CurrentSectorMissionAttempts;
    public float CurrentSectorAveragePerformance;

    public int AmountOfGoodSectors;
    public int AmountOfBadSectors;

    public DifficultyData()
    {

    }

    /// <summary>
    /// Closes the current sector by tallying it against the manager's target band, then clears the
    /// attempt count and average and advances the index, so it must come after all
    /// RegisterPlayerPerformance calls for that sector.
    /// </summary>
    public void RegisterSectorFinished()
    {
        DifficultyManager difficultyManager = GameData.Instance.GetDifficultyManager();

        // Both comparisons are strict, so an average inside the band or exactly on either bound
        // counts toward neither tally.
        if (CurrentSectorAveragePerformance > difficultyManager.PlayerTargetPerformanceMax)
        {
            AmountOfGoodSectors += 1;
        }
        else if (CurrentSectorAveragePerformance < difficultyManager.PlayerTargetPerformanceMin)
        {
            AmountOfBadSectors += 1;
        }

        CurrentSectorMissionAttempts = 0;
        CurrentSectorAveragePerformance = 0;
        CurrentSectorIndex += 1;
    }

    public void RegisterPlayerPerformance(float performance)
    {
        CurrentSectorMissionAttempts += 1;
        // Rebuilds the sum of earlier results from the old mean, adds the new value and divides by
        // the new count. Example: mean 0.5 after one attempt and a new 0.8 give (0.5 × 1 + 0.8) /
        // 2 = 0.65. On the first call the old mean is multiplied by zero, so the mean becomes the
        // new value.
        CurrentSectorAveragePerformance = (CurrentSectorAveragePerformance * (CurrentSectorMissionAttempts - 1) + performance) / CurrentSectorMissionAttempts;
    }

    /// <summary>
    /// Returns a bonus or penalty from the good and bad sector tallies, limited to half the base
    /// difficulty curve value for the given level.
    /// </summary>
    public float GetPerformanceDifficultyModifier(int level)
    {
        DifficultyManager difficultyManager = GameData.Instance.GetDifficultyManager();

        float difficultyModifier = difficultyManager.GoodSectorPerformanceMultiplier * AmountOfGoodSectors -
            difficultyManager.BadSectorPerformanceMultiplier * AmountOfBadSectors;

        float baseDifficultyForLevel = difficultyManager.getDifficultyCurveValue(level);

        // Example: multipliers 0.1 and 0.2 with 3 good and 1 bad sectors give 0.3 − 0.2 = 0.1;
        // with a curve value of 0.1 the allowed range is −0.05 to 0.05, so 0.05 is returned.
        return Mathf.Clamp(difficultyModifier, baseDifficultyForLevel * -0.5f, baseDifficultyForLevel * 0.5f);
    }
}
/// <summary>
/// Members tagged DataMember form the saved contract of the profile.
/// </summary>
[DataContract]
[System.Serializable]
public class PlayerData
{
    public const int NUMBER_OF_SKILL_SLOTS = 3;
    public const int NUMBER_OF_PLAYER_WEAPONS = 3;
    public const int NUMBER_OF_FREE_CHESTS = 2;

    [DataMember]
    public WeaponIds activeWeapon;

    [DataMember]
    public string playerName;

    [DataMember]
    public string playerFaceBookID;

    [DataMember]
    public int saveDataVersion;

    [DataMember]
    public long profileCreationTimestamp;

    [DataMember]
    public int xpRest;

    [DataMember]
    public int level;

    [DataMember]
    public int coins;

    [DataMember]
    public int gems;

    [DataMember]
    public int crystals;

    [DataMember]
    public int usedItems;

    [DataMember]
    public int totalMissionNo;

    [DataMember]
    public int totalKills;
    [DataMember]
    public int totalKillsBosses;

    [DataMember]
    public int totalDeaths;

    [DataMember]
    public int totalCoins;

    [DataMember]
    public int totalGems;

    [DataMember]
    public int totalCrystals;

    [DataMember]
    public long shopTokenTimestamp;

    [DataMember]
    public List<string> shopAvailableTokens;

    [DataMember]
    public long shopFreeCoinsClaimTimestamp;

    [DataMember]
    public long shopFreeGemsClaimTimestamp;

    [DataMember]
    public long shopRewardedVideoCoinsTimestamp;

    [DataMember]
    public long shopRewardedVideoGemsTimestamp;

    [DataMember]
    public int shopFreeCoinsClaimedCount;

    [DataMember]
    public int shopFreeGemsClaimedCount;

    [DataMember]
    public List<SavedLevel<EnemyIds>> killCounts;

    [DataMember]
    public List<SavedLevel<string>> tokens;

    [DataMember]
    public List<SavedLevel<string>> skills;

    [DataMember]
    public List<byte> completedLevels;

    [DataMember]
    public List<byte> collectedStars;

    [DataMember]
    public int starsCount;

    [DataMember]
    public SkillIds[] equippedActiveSkills;

    [DataMember]
    public List<string> boughtSkillsIds;

    [DataMember]
    public List<FreeChestData> freeChests;

    [DataMember]
    public int totalFreeChests;

    [DataMember]
    public BaseBuilderData baseBuilderData;

    [DataMember]
    public bool tutorialFirstGameplayCompleted;

    [DataMember]
    public bool tutorialSecondGameplayCompleted;

    [DataMember]
    public bool tutorialMedkitGameplayCompleted;

    [DataMember]
    public bool tutorialAbilityUpgradeCompleted;

    [DataMember]
    public bool tutorialGearUpgradeCompleted;

    [DataMember]
    public bool tutorialDailyRewardsCompleted;

	[DataMember]
	public List<string> verifiedPurchasesIds;

	[DataMember]
	public List<float> verifiedPurchasesDollarPrices;

	[DataMember]
	public List<string> seenSpecialOfferIds;

	[DataMember]
	public int totalNumberOfPurchasedIAPS;

	[DataMember]
	public long lastIAPTimestamp;

	[DataMember]
	public float totalUSDSpent;

    [DataMember]
    public List<string> restoredPurchasesIds;

    [DataMember]
    public bool shouldResotreGenerateNewOffer;

    [DataMember]
    public bool automaticRestorationProcessCompleted;

	[DataMember]
	public int DisplayedSpecialOffer_AveragePurchaseCostCents;

	[DataMember]
	public int DisplaySpecialOffer_RandomOffer;

	[DataMember]
	public bool SawWelcomeOfferPopup1;

	[DataMember]
	public bool SawWelcomeOfferPopup3;

    [DataMember]
    public bool SawRateUsPopup;

	[DataMember]
	public long specialOfferTimestamp;

	[DataMember]
	public long specialOfferNotificationTimestamp;

	[DataMember]
	public int levelRewardGiven;

    [DataMember]
    public long customOfferTimestamp;

	[DataMember]
	public int displayedCustomOfferIndex;

	// ACHIEVEMENTS
	[DataMember]
	public bool AchievementRookie = false;

	[DataMember]
	public bool AchievementHunter = false;

	[DataMember]
	public bool AchievementRealPioneer = false;

	[DataMember]
	public bool AchievementExplorer = false;

	// WORLD EXLORER SETS
	[DataMember]
	public bool AchievementPragmatic = false;

	[DataMember]
	public bool DesertPlanetFinished = false;

	[DataMember]
	public bool JunglePlanetFinished = false;

	[DataMember]
	public bool ArcticPlanetFinished = false;

	// WEAPONS

	[DataMember]
	public bool WEAPON_PLAYER_DEFAULT_Unlocked = false;

	[DataMember]
	public bool WEAPON_PLAYER_FLAMER_Unlocked = false;

	[DataMember]
	public bool WEAPON_PLAYER_SHOTGUN_Unlocked = false;

	[DataMember]
	public bool WEAPON_PLAYER_HAND_CANNON_Unlocked = false;

	[DataMember]
	public bool WEAPON_PLAYER_MACHINE_GUN_Unlocked = false;

	[DataMember]
	public bool WEAPON_PLAYER_LASER_GUN_Unlocked = false;

	[DataMember]
	public bool WEAPON_PLAYER_TESLA_GUN_Unlocked = false;

	[DataMember]
	public bool soundEnabled;

	[DataMember]
	public bool musicEnabled;

	[DataMember]
	public bool FirstGooglePlayLoginAsked;

	[DataMember]
	public bool DoNotAutomaticallyAuthGooglePlay;

	[DataMember]
	public bool UserCancelledAutoAuthGooglePlay;

	[DataMember]
	public ControlsType controlsType;

	[DataMember]
	public DifficultyData difficultyData;

	[DataMember]
	public int lastCinematicSector;

    [DataMember]
    public bool allowedNotifications;

    [DataMember]
    public bool baseUnlockedNotificationSeen;

    [DataMember]
    public int sessionCount;

    [DataMember]
    public int lastSWIMValidAccountId;

    [DataMember]
    public string language;

    [DataMember]
    public int guarantedCompletedSectorHint;

    // LIVE EVENTS
    [DataMember]
    public int liveEventHordeHighestCompletedLevel = 0;

    [DataMember]
    public int liveEventHordeCompletedWaves = 0;

    [DataMember]
    public long liveEventHordeEndTimestamp;

    [DataMember]
    public int liveEventPlayedCount = 0;

    [DataMember]
    public long liveEventNotificationTimestamp = 0;

    public PlayerData()
    {
        // Each slot is set explicitly to PLAYER_SKILL_NONE instead of being left at the enum's
        // default value.
        equippedActiveSkills = new SkillIds[NUMBER_OF_SKILL_SLOTS];

        for (int i = 0; i < equippedActiveSkills.Length; i++)
        {
            equippedActiveSkills[i] = SkillIds.PLAYER_SKILL_NONE;
        }

    }

    /// <summary>
    /// Writes into the array that the constructor allocates, so it must run after it; it sets a
    /// random name and fills the first two of the three skill slots, leaving the third empty.
    /// </summary>
    public void PostConstruct()
    {
        // Unity's integer Random.Range excludes its upper bound, so the suffix is always six
        // digits from 100000 to 999998, giving names such as PLAYER482913.
        playerName = "PLAYER" + UnityEngine.Random.Range(100000, 999999);
        equippedActiveSkills[0] = SkillIds.PLAYER_SKILL_GRENADE;
        equippedActiveSkills[1] = SkillIds.PLAYER_SKILL_TURRET_BASIC;
	}

	/// <summary>
	/// The version checks use "less than or equal", so they fall through: a version 0 save runs all
	/// three blocks, version 1 runs the last two, version 2 only the last, and newer saves none.
	/// The sanity checks below run in every case.
	/// </summary>
	public void migrateSaveData()
	{
		// Creates every list and nested object and sets the default options, including two free
		// chests with open timestamp 0.
		if (saveDataVersion <= 0)
		{   
			activeWeapon = WeaponIds.WEAPON_PLAYER_DEFAULT;

			playerName = String.Empty;

			killCounts = new List<SavedLevel<EnemyIds>>();

			tokens = new List<SavedLevel<string>>();

			skills = new List<SavedLevel<string>>();

			completedLevels = new List<byte>();

			freeChests = new List<FreeChestData>
			{
				new FreeChestData(0),
				new FreeChestData(0)
			};

			baseBuilderData = new BaseBuilderData();

			soundEnabled = true;

			musicEnabled = true;

			controlsType = ControlsType.CONTROLS_STICK_ATTACK_BUTTON;

			difficultyData = new DifficultyData();

			shopAvailableTokens = new List<string>();

			lastCinematicSector = 1;

			allowedNotifications = false;

			crystals = 0;

			sessionCount = 0;

			verifiedPurchasesIds = new List<string>();

            verifiedPurchasesDollarPrices = new List<float>();

            restoredPurchasesIds = new List<string>();

			seenSpecialOfferIds = new List<string>();

			boughtSkillsIds = new List<string>();

            // Must come after baseBuilderData is replaced above, otherwise the value would go on
            // an object that is then discarded.
            baseBuilderData.BuildingCompletedSlotIdForNotification = -1;
		}

		// Records the profile creation time as now and zeroes the purchase totals.
		if (saveDataVersion <= 1)
		{
			profileCreationTimestamp = Utils.getSystemTimestamp();

			collectedStars = new List<byte>();

			totalNumberOfPurchasedIAPS = 0;

			lastIAPTimestamp = 0;

			totalUSDSpent = 0f;

			lastSWIMValidAccountId = 0;
		}

        // Resets level to 1, the sector hint to -1 and all live event counters.
        if (saveDataVersion <= 2)
        {
            level = 1;

            guarantedCompletedSectorHint = -1;

            liveEventHordeHighestCompletedLevel = 0;
            liveEventHordeCompletedWaves = 0;
            liveEventHordeEndTimestamp = -1;
            liveEventPlayedCount = 0;
            liveEventNotificationTimestamp = 0;
        }

        // sanity check
        if (boughtSkillsIds == null)
        {
            // Also covers a save that is already at or above version 3 but still has a null list,
            // since the version 0 block would not run for it.
            boughtSkillsIds = new List<string>();
        }

		// Sanity Check
		if (levelRewardGiven < (level-2))
		{
            // With the next check, levelRewardGiven ends up at least the larger of level − 2 and
            // 3, and it is never lowered. Example: level 10 with 2 given becomes 8; level 1 with 0
            // given stays 0 here because −1 is lower, then becomes 3.
            levelRewardGiven = (level-2);
		}
        if (levelRewardGiven < 3)
        {
            levelRewardGiven = 3;
        }

		// Stamped last so the blocks above compare against the loaded version; after this they run
		// again only if the stored version is still 2 or below.
		saveDataVersion = GameData.Instance.getSaveVersion();
	}
}
