/*
 * One enemy wave: how many mobs to spawn, how far from the player, and which enemy types.
 */
using UnityEngine;
using System;

[System.Serializable]
public struct Wave
{
	public int MobsToSpawn;
	public float SpawnDistanceFromPlayer;
	public EnemyType[] EnemyTypes;
}
