/*
 * Holds the designer-set tuning for base building (slot and capsule prefab paths, spawn points,
 * resource caps, building configs, attack schedules and curves, reward tables) as one persistent
 * scene singleton. Awake keeps the first instance, destroys later ones and marks the survivor to
 * outlive scene loads. It then reads the unlock level from SWRVE and builds per-building arrays
 * indexed by level. CacheBuildingConfigs reaches the data through Instance, so it only works after
 * Awake has assigned instance, which Awake does first; BaseBuildingRenderedTextures also reads
 * this data through Instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BaseBuildingConfig : MonoBehaviour
{
    private static BaseBuildingConfig instance = null;
    /// <summary>
    /// Returns null until Awake has stored an instance, and also after that object is destroyed,
    /// because Unity's bool conversion of a destroyed object is false; otherwise it returns this
    /// component from the stored object's GameObject.
    /// </summary>
    public static BaseBuildingConfig Instance
    {
        get
        {
            if (instance)
            {
                return instance.GetComponent<BaseBuildingConfig>();
            }
            else
            {
                return null;
            }
        }
    }

    public string StandardSlotPrefabPath;
    public string DefenceSlotPrefabPath;
    public string DroneSlotPrefabPath;
    public string EnemyCapsulePrefabPath;
    public string DisabledBuildingFXAddOnPrefabPath;
    public Vector3 DisabledBuildingFXAddOnPrefabPosition;
    public Material BaseInMenuOverrideMaterial;
    public Vector3 BaseInMenuSlotsPositionOffset;
    public Vector3[] EnemyCapsuleSpawnPoints;
    public Vector3[] EnemyCapsuleSpawnPointsForTutorial;
    public ResourceAmountConfig[] MaximumResourceCapacity;
    public Vector3 BuildingScale;
    [HideInInspector]
    public int BaseBuildingUnlockLevel;

    [Header("Slots")]
    public SlotConfig[] SlotsConfiguration;

    [Header("Buildings")]
    public BuildingConfig[] BuildingsConfiguration;

    [Header("Building To Ingame Params")]
    public BaseBuildingConfigArmoryBuildingParams[] ArmoryIngameParams;
    public BaseBuildingConfigRobotWorkshopParams[] RobotWorkshopIngameParams;
    public BaseBuildingConfigCoinDropBonusParams[] CoinDropBonusIngameParams;

    [Header("Attacks")]
    [Tooltip("Expected Format HH:MM")]
    public string[] AttackHours;
    [Tooltip("The list must have exactly the same number of elements as Attack Hours to be used")]
    public BaseAttackEnemiesConfig[] AttackConfigOverride;
    public TimeUnit AttackTimeUnit;
    public int AttackTimeLength;
    public TimeUnit MinimumAttackGapTimeUnit;
    public int MinimumAttackGapTimeValue;
    [SerializeField]
    [Tooltip("Maximum number of enemies in attack")]
    public AnimationCurve enemiesLimitCurve;
    [SerializeField]
    [Tooltip("Number Of Capsules at Once")]
    public AnimationCurve capsulesDroppedAtOnceCurve;
    [SerializeField]
    [Tooltip("Number of small enemies spawned in one wave")]
    public AnimationCurve smallEnemiesPerWaveCurve;
    [SerializeField]
    [Tooltip("Number of large enemies spawned in one wave")]
    public AnimationCurve largeEnemiesPerWaveCurve;
    [SerializeField]
    [Tooltip("Number of small enemies spawned close to the large one")]
    public AnimationCurve smallEnemiesPerGroupCurve;
    [SerializeField]
    [Tooltip("Number of Enemies left to trigger Next Wave")]
    public AnimationCurve numberOfEnemiesLeftToTriggerNextWave;
    [SerializeField]
    [Tooltip("Time interval between waves")]
    public AnimationCurve waveIntervalCurve;
    [SerializeField]
    [Tooltip("Enemy Health Multiplier")]
    public AnimationCurve enemyHealthMultiplier;
    [SerializeField]
    [Tooltip("Enemy Damage Multiplier")]
    public AnimationCurve enemyDamageMultiplier;

    [Header("Attack And Defence Auto Parameters")]
    public BaseAttackAndDefenceParam[] AttackParamsTable;
    public BaseAttackAndDefenceParam[] DefenceParamsTable;

    [Header("Defence Rewards")]
    public BaseAttackRewardTableElement[] RewardsTable;
    [SerializeField]
    [Tooltip("Defence XP Reward Curve")]
    public AnimationCurve DefenceXpRewardCurve;

    [Header("Other")]
    public TimeUnit DroneActivityTimeUnit;
    public int DroneActivityTimeLength;
    /// <summary>
    /// These initializers only apply to a newly added component; values serialized in the scene or
    /// prefab replace them.
    /// </summary>
    public Vector3 BaseCenter = new Vector3(50f, 0f, 75f);
    public Vector3 BasePlayerSpawnPoint = new Vector3(40f, 0f, 40f);
    public int TutorialStandardSlotId = -1;
    public int TutorialDefenceSlotId = -1;
    public float ActiveDefenceRewardMultiplier = 2f;

    /// <summary>
    /// A second copy, such as one in a scene loaded later, removes itself, so SWRVE is read and the
    /// arrays are cached only once per session.
    /// </summary>
    void Awake()
    {
        // Singleton from this point
        if (instance != null && instance != this) {
			// Destroying the whole GameObject also removes any other components on the duplicate.
			Destroy (gameObject);
		} else {
			instance = this;
			DontDestroyOnLoad (gameObject);

			ReadSwrveConfiguration();
			// Must follow the assignment to instance, because CacheBuildingConfigs goes through
			// Instance, which would still be null before it.
			CacheBuildingConfigs();
		}
    }

	void ReadSwrveConfiguration()
	{
		// Asks SWRVE for the BaseBuilding resource's BaseBuildingUnlockLevel attribute as an int,
		// passing 7 as the default.
		BaseBuildingUnlockLevel = SWRVE.GetResourceAttribute<int>("BaseBuilding", "BaseBuildingUnlockLevel", 7);
	}

	/// <summary>
	/// For each enabled building, copies its seven level lists into arrays where index Level - 1
	/// holds that level. Each list's Level values must run from 1 to Count: a level of 0 or above
	/// Count throws IndexOutOfRangeException, and a duplicate overwrites the earlier entry and
	/// leaves a null slot. Disabled buildings keep whatever arrays they already had.
	/// </summary>
	void CacheBuildingConfigs()
	{
		int i = 0;
		foreach (var configurations in Instance.BuildingsConfiguration)
		{
			if (configurations.Enabled)
			{
				Instance.BuildingsConfiguration[i].BuildLevelsAsArray = new BuildingLevelConfig[configurations.BuildLevels.Count];
				foreach (var buildLevel in configurations.BuildLevels)
				{
					// A BuildLevels list with levels 3, 1, 2 gives an array of length 3 with level
					// 1 at index 0 and level 3 at index 2.
					Instance.BuildingsConfiguration[i].BuildLevelsAsArray[buildLevel.Level - 1] = buildLevel;
				}

				Instance.BuildingsConfiguration[i].BuildTimesAsArray = new BuildingTimeConfig[configurations.BuildTimes.Count];
				foreach (var buildTime in configurations.BuildTimes)
				{
                    Instance.BuildingsConfiguration[i].BuildTimesAsArray[buildTime.Level - 1] = buildTime;
				}

				Instance.BuildingsConfiguration[i].BuildPricesAsArray = new BuildingPriceConfig[configurations.BuildPrices.Count];
				foreach (var buildPrice in configurations.BuildPrices)
				{
					Instance.BuildingsConfiguration[i].BuildPricesAsArray[buildPrice.Level - 1] = buildPrice;
				}

				Instance.BuildingsConfiguration[i].GrindLevelsAsArray = new BuildingGrindConfig[configurations.GrindLevels.Count];
				foreach (var grindLevels in configurations.GrindLevels)
				{
					Instance.BuildingsConfiguration[i].GrindLevelsAsArray[grindLevels.Level - 1] = grindLevels;
				}

				Instance.BuildingsConfiguration[i].HealthLevelsAsArray = new BuildingHealthConfig[configurations.HealthLevels.Count];
				foreach (var healthLevels in configurations.HealthLevels)
				{
					Instance.BuildingsConfiguration[i].HealthLevelsAsArray[healthLevels.Level - 1] = healthLevels;
				}

				Instance.BuildingsConfiguration[i].AttackLevelsAsArray = new BuildingAttackConfig[configurations.AttackLevels.Count];
				foreach (var attackLevels in configurations.AttackLevels)
				{
					Instance.BuildingsConfiguration[i].AttackLevelsAsArray[attackLevels.Level - 1] = attackLevels;
				}

				Instance.BuildingsConfiguration[i].StorageLevelsAsArray = new BuildingStorageConfig[configurations.StorageLevels.Count];
				foreach (var storageLevel in configurations.StorageLevels)
				{
					Instance.BuildingsConfiguration[i].StorageLevelsAsArray[storageLevel.Level - 1] = storageLevel;
				}
			}

			// Incremented for disabled buildings too, keeping i equal to the foreach position.
			i++;
		}
	}

	void OnDrawGizmos() {
	}

	/// <summary>
	/// Simulated attacks use the tutorial points when at least one is set and otherwise fall back
	/// to EnemyCapsuleSpawnPoints; real attacks always use EnemyCapsuleSpawnPoints.
	/// </summary>
	public Vector3[] GetEnemySpawnPoints(bool Simulated)
	{
		if (Simulated)
		{
			//Use covert-ops spawn points
			if (EnemyCapsuleSpawnPointsForTutorial.Length > 0)
			{
				return EnemyCapsuleSpawnPointsForTutorial;
			}
			else
			{
				return EnemyCapsuleSpawnPoints;
			}
		}
		else
		{
			return EnemyCapsuleSpawnPoints;
		}
	}
}
