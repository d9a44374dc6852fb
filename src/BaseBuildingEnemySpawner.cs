/*
 * Spawns a batch of enemies evenly spaced on a ring around an origin, each after a growing delay,
 * and counts every enemy that could not be produced. A failure is counted both in the inherited
 * _failedSpawnCount and in the scene's BaseController. A failure happens either when no enemy type
 * is picked from the weighted list or when the pool returns nothing. Start must run before any
 * spawning, because it looks up the controller that failures are reported to.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BaseBuildingEnemySpawner : EnemySpawner
{
    BaseController BaseControllerObject;

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        // Looks the controller up by its object name, so the scene must contain an object called
        // "BaseController" that carries that component.
        BaseControllerObject = GameObject.Find("BaseController").GetComponent<BaseController>();
    }
    override protected void spawnEnemiesAt(Vector3 origin, List<EnemySpecs> enemiesList, int enemyCount)
    {
        for (int j = 0; j < enemyCount; j++)
        {
            // Enemy j sits at angle j * 360 / enemyCount about the up axis, spawnRadius away from
            // origin. With enemyCount 4, the angles are 0, 90, 180 and 270 degrees; a count of 0
            // skips the loop, so the division never takes effect.
            Vector3 vec = origin + Quaternion.AngleAxis(j * (360f / enemyCount), Vector3.up) * Vector3.forward * spawnRadius;
            EnemySpecs es = getRandomWeightedEnemyFromList(enemiesList);
            if (es != null)
                StartCoroutine(spawnEnemyAt(es.id, vec, j * 0.25f));
            else
            {
                _failedSpawnCount++;
                BaseControllerObject.AddCapsuleEnemiesFailedToSpawn(1);
            }
        }
    }

    override protected IEnumerator spawnEnemyAt(EnemyIds enemyId, Vector3 spawnPosition, float delay)
    {
        // The pool is only queried once the delay has passed.
        yield return new WaitForSeconds(delay);
        GameObject enemy = EnemyConfig.getFromPool(enemyId);
        if (enemy != null)
            initializeEnemy(enemy, spawnPosition);
        else
        {
            _failedSpawnCount++;
            BaseControllerObject.AddCapsuleEnemiesFailedToSpawn(1);
        }
    }
}
