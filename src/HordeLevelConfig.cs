/*
 * Defines a level asset for horde mode, created from the editor's asset menu. It holds spawner
 * positions with optional capsule prefabs, turret positions, the planet type, the map size, level
 * pieces, and an ordered list of waves. Each wave sets subwave counts and timing, stat
 * multipliers, enemy weights, elites and a reward.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "HordeLevel", menuName = "Config/HordeLevelConfig")]
public class HordeLevelConfig : ScriptableObject
{
    [System.Serializable]
    public class HordeSpawnerConfig
    {
        public Vector2 spawnerPosition;
        public GameObject capsulePrefab;
    }
    [System.Serializable]
    public class HordeReward
    {
        public RewardType rewardType;
        public TokenCurrencyChest chest;
        public int amount;
    }
    [System.Serializable]
    public class HordeElite
    {
        public EnemyIds eliteEnemyId;
        public List<BossActionContainer> eliteActions;
    }
    [System.Serializable]
    public class HordeWaveConfig
    {
        public float waveBreakTime;
        public int numberOfSubwaves;
        public int numberOfEnemiesPerSubwave;
        /// <summary>
        /// Named to match the spawner's spawnedEnemiesLimit, applied per spawner rather than to the
        /// whole level.
        /// </summary>
        public int enemiesLimitPerSpawner;
        public float subwaveInterval;
        public float healthMultiplier = 1f;
        public float damageMultiplier = 1f;
        public List<EnemySpawnConfig> enemySpawnConfig;
        public List<HordeElite> elites;
        public HordeReward reward;

        /// <summary>
        /// Only the enemy list is created here; elites and reward start empty unless set in the
        /// asset.
        /// </summary>
        public HordeWaveConfig()
        {
            enemySpawnConfig = new List<EnemySpawnConfig>();
        }
    }
    public List<HordeSpawnerConfig> spawners;
    public List<Vector2> turretsPosition;
    public List<HordeWaveConfig> waves;
    public PlanetIds planetTypeId;
    public Vector2 mapSize;
    public List<CustomLevelPiece> levelPieces;

    /// <summary>
    /// Gives a fresh asset empty lists instead of nulls before anything is authored.
    /// </summary>
    public HordeLevelConfig()
    {
        spawners = new List<HordeSpawnerConfig>();
        turretsPosition = new List<Vector2>();
        waves = new List<HordeWaveConfig>();
        levelPieces = new List<CustomLevelPiece>();
    }
}
