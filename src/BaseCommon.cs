/*
 * Shared base-building types with no logic: per-level parameter structs for three building kinds,
 * a record of a building under construction, and enums for building type, controller mode, slot
 * state, slot type and drone state.
 */
using UnityEngine;

// Building Configs
[System.Serializable]
public struct BaseBuildingConfigRobotWorkshopParams
{
	public int Level;
	public float DamageBoost;
	public float HPBoost;
	public int VisualTier;
}

[System.Serializable]
public struct BaseBuildingConfigCoinDropBonusParams
{
	public int Level;
	public float CoinDropBonus;
}

[System.Serializable]
public struct BaseBuildingConfigArmoryBuildingParams
{
	public int Level;
	public float XPBoost;
	public float HPBoost;
	public int VisualTier;
}

//Building Upgrades
[System.Serializable]
public struct BuildingBeingBuilt
{
	public int Level;
	public string Name;
	public BaseBuildingType BuildingType;
	public long TimeLeft;
}

/// <summary>
/// Enum members are numbered from zero in declaration order, so BUILDING_NONE is 0 and
/// BUILDING_DRONE is 8. Inserting a member shifts the stored numbers of every member after it.
/// </summary>
public enum BaseBuildingType
{
	BUILDING_NONE,
	BUILDING_STANDARD_A,
	BUILDING_STANDARD_B,
	BUILDING_STANDARD_C,
	BUILDING_STANDARD_D,
	BUILDING_STANDARD_E,
	BUILDING_STANDARD_F,
	BUILDING_DEFENCE_A,
	BUILDING_DRONE
}

public enum BaseControllerMode
{
	MODE_STANDARD,
	MODE_SPECTATOR,
	MODE_MENU
}

public enum BaseSlotState
{
	STATE_EMPTY,
	STATE_BUILDING,
	STATE_CANCELED,
	STATE_COMPLETE,
	STATE_DESTROYED
}

public enum BaseSlotType
{
	TYPE_STANDARD,
	TYPE_DEFENSE,
	TYPE_DRONE
}

public enum BaseBuildingDroneState
{
	STATE_NONE,
	STATE_TAKEOFF,
	STATE_MOVE,
	STATE_FLYOFF,
	STATE_DESTROYED
}
