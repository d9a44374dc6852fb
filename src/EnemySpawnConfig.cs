/*
 * Serializable data pairing an enemy id with a float weight.
 */
using UnityEngine;

[System.Serializable]
public class EnemySpawnConfig
{
    public EnemyIds enemyId;
    public float weight;
}
