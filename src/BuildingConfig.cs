/*
 * Holds the serializable building data edited in the Unity inspector. A BuildingConfig bundles a
 * building's identity, limits, prefab references and one list per level-dependent stat: level
 * gates, prices, build times, grind output, storage, health, attack and points. Each entry carries
 * its own Level. Every list except BuildingPoints has a hidden ...AsArray twin, and nothing here
 * copies one into the other. The smaller structs describe per-level values, spawn probabilities,
 * rendered icons, two-level prefab overrides and resource amounts.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// RESOURCE_NONE is the first member, so a default or unset field of this type (value 0) reads as
/// no resource.
/// </summary>
public enum BuildingResourceType
{
    RESOURCE_NONE,
    RESOURCE_CRYSTAL,
};

[System.Serializable]
public struct BuildingConfig
{
    public bool Enabled;
    public string Name;
    public string Description;
    [Tooltip("If this is Enabled, Building's Disable state disables the abilities given by the building")]
    public bool DisabilityAffectsIngameParameters;
    public int MaximumBuildLevel;
    [Tooltip("<=0 means no restriction, 1 means only one per base, or >=2 means X per base")]
    public int MaximumNumberOfInstances;
    public int DamageFrequencyForProbability;
    public string[] BuildingPrefabsPaths;
    public GameObject BuildingDestroyedPrefab;
    public Material BuildingInProgressMaterial;
    public BaseSlotType SlotType;
    public BaseBuildingType Type;
    public BuildingResourceType GrindType;
    [Tooltip("Player minimum level for building at each level. Number of Elements must meet MaximumBuildLevel")]
    public List<BuildingLevelConfig> BuildLevels;
    [HideInInspector]
    public BuildingLevelConfig[] BuildLevelsAsArray;
    [Tooltip("Number of Elements must meet MaximumBuildLevel")]
    public List<BuildingPriceConfig> BuildPrices;
    [HideInInspector]
    public BuildingPriceConfig[] BuildPricesAsArray;
    [Tooltip("Set to 1 hour if not defined at all")]
    public List<BuildingTimeConfig> BuildTimes;
    [HideInInspector]
    public BuildingTimeConfig[] BuildTimesAsArray;
    [Tooltip("Number of Elements must meet MaximumBuildLevel")]
    public List<BuildingGrindConfig> GrindLevels;
    [HideInInspector]
    public BuildingGrindConfig[] GrindLevelsAsArray;
    [Tooltip("Number of Elements must meet MaximumBuildLevel")]
    public List<BuildingStorageConfig> StorageLevels;
    [HideInInspector]
    public BuildingStorageConfig[] StorageLevelsAsArray;
    [Tooltip("Number of Elements must meet MaximumBuildLevel")]
    public List<BuildingHealthConfig> HealthLevels;
    [HideInInspector]
    public BuildingHealthConfig[] HealthLevelsAsArray;
    [Tooltip("Only For Defence Building Type. At Least element for Level 1 is expected")]
    public List<BuildingAttackConfig> AttackLevels;
    [HideInInspector]
    public BuildingAttackConfig[] AttackLevelsAsArray;
    [Tooltip("Points used in offline Attack result. Number of Elements must meet MaximumBuildLevel")]
    public List<int> BuildingPoints;
}

[System.Serializable]
public struct BuildingLevelConfig
{
    /// <summary>
    /// Nothing ties Level to the entry's position in its list, and no order or uniqueness of levels
    /// is enforced here; the same holds for the other per-level structs.
    /// </summary>
    public int Level;
    [Tooltip("0 means no checking")]
    public int MinimumPlayerLevel;
}

[System.Serializable]
public struct BuildingGrindConfig
{
    public int Level;
    public float AmountPerTime;
    public int TimeUnitsAmount;
    public TimeUnit TimeUnit;
}

[System.Serializable]
public struct BuildingHealthConfig
{
    public int Level;
    public float MaxHealth;
}

[System.Serializable]
public struct BuildingStorageConfig
{
    public int Level;
    /// <summary>
    /// The storage entry names its own resource kind, which is separate from
    /// BuildingConfig.GrindType and is not checked against it.
    /// </summary>
    public BuildingResourceType GrindType;
    public int GrindStorageCapacity;
}

[System.Serializable]
public struct BuildingPriceConfig
{
    public int Level;
    public int CrystalAmount;
    public int CoinAmount;
}

[System.Serializable]
public struct BuildingProbability
{
    public int SlotId;
    public BaseBuildingType BuildingType;
    public float Probability;
}

[System.Serializable]
public struct BuildingRenderedTexture
{
    public BaseBuildingType BuildingType;
    public RenderTexture BuildingIconLevel1;
    public RenderTexture BuildingIconLevel2;
}
[System.Serializable]
public struct BuildingPrefab
{
    public BaseBuildingType BuildingType;
    public string BuildingPrefabLevel1Path;
    public Vector3 BuildingPrefabLevel1PositionOverride;
    public Vector3 BuildingPrefabLevel1RotationOverride;
    public Vector3 BuildingPrefabLevel1ScaleOverride;
    public string BuildingPrefabLevel2Path;
    public Vector3 BuildingPrefabLevel2PositionOverride;
    public Vector3 BuildingPrefabLevel2RotationOverride;
    public Vector3 BuildingPrefabLevel2ScaleOverride;
}

[System.Serializable]
public struct BuildingTimeConfig
{
    public int Level;
    public int TimeUnitsAmount;
    public TimeUnit TimeUnit;
}

[System.Serializable]
public struct ResourceAmountConfig
{
    /// <summary>
    /// Pairs a resource kind with an integer count; RESOURCE_NONE with any amount is representable.
    /// </summary>
    public BuildingResourceType GrindType;
    public int Amount;
}
