/*
 * Serializable spawn settings for one level: enemy limit, wave and group counts, interval, spawner
 * pause.
 */
using UnityEngine;

[System.Serializable]
public class DifficultyExample
{
    public string level;
    public int enemiesLimit	= 0;
    public int smallEnemiesPerWave = 0;
    public int smallEnemiesPerGroup	= 0;
    public int largeEnemiesPerWave = 0;
    public float waveInterval = 0f;
    public float spawnerPauseDuration = 0f;
}
