/*
 * Serializable data types for base attacks, with no logic of their own. They cover rewards,
 * per-level reward ranges, building strength and attack/defence random ranges by level, single and
 * summed attack results, enemy wave settings, an attack state enum and an attacker callback.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public struct BaseAttackReward
{
	public bool IsActive;
	public int SC;
	public int Resource;
}

[System.Serializable]
public struct BaseAttackRewardTableElement
{
	public int Level;
	public float SCMin;
	public float SCMax;
	public float ResMin;
	public float ResMax;
}

[System.Serializable]
public struct BuildingAttackConfig
{
	public int Level;
	public float Strength;
}

[System.Serializable]
public struct BaseAttackAndDefenceParam
{
	public int Level;
	public float MinRandom;
	public float MaxRandom;
}

[System.Serializable]
public struct BaseSingleAttackResult
{
	public bool IsWin;
	public List<int> DamagedSlots;
	public BaseAttackReward Reward;
}

[System.Serializable]
public struct BaseAttackResults
{
	public int Won;
	public int Lost;
	/// <summary>
	/// This list is a reference type inside a struct, so copies of the struct share one list, and a
	/// default value holds null here.
	/// </summary>
	public List<int> DamagedSlots;
	public int TotalSC;
	public int TotalResource;
}

[System.Serializable]
public struct BaseAttackEnemiesConfig
{
	public bool OverrideEnabled;
	public float enemiesLimit;
	public float capsulesDroppedAtOnce;
	public float smallEnemiesPerWave;
	public float largeEnemiesPerWave;
	public float smallEnemiesPerGroup;
	public float numberOfEnemiesLeftToTriggerNextWave;
	public float waveInterval;
}

public enum BaseAttackState
{
	ATTACK_NOTPLAYED,
	ATTACK_PLAYING,
	ATTACK_FINISHEDPLAYING,
	ATTACK_FINISHED
}

public delegate void AttackedCallback(GameObject attacker);
