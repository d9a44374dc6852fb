/*
 * Spawns an elite enemy for a kill objective at this objective's position. It also creates a
 * "DefendArea" marker there for the elite and, depending on the elite type, five minions to guard.
 * The elite type is picked at random from the current planet's enemies of EnemyType and taken from
 * the pool or else loaded. When EliteActions is not empty, one action is chosen with a seed of the
 * session level and wrapped in a fresh BossFightConfig on a new BossBehaviour. base.SetActive then
 * positions the elite and watches for its death.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectiveKillElite : ObjectiveKillEnemy
{
    public List<BossActionContainer> EliteActions;
    public EnemyType EnemyType;
   

    public override void SetActive()
    {
        GameData.Instance.IncreaseEnemySpawnCount();

        PlanetIds currentPlanetId = GameData.Instance.getSessionPlanet();
        EnemyIds enemyId = EnemyConfig.getRandomOfType(currentPlanetId, EnemyType).id;

        // If we want to spawn an elite type enemy (our of spawn-config), do it here
        enemy = EnemyConfig.getFromPool(enemyId);
        if (enemy == null)
        {
            EnemySpecs enemySpecs = ListConfig<EnemySpecs, EnemyIds>.getSpecs(enemyId);
            enemy = Instantiate(Resources.Load(enemySpecs.resourcePath) as GameObject, LevelController.Instance.gameObject.transform);
        }

        // The defend marker is parented to this objective's parent rather than to the objective
        // itself.
        GameObject defendArea = new GameObject("DefendArea");
        defendArea.transform.position = transform.position;
        defendArea.transform.SetParent(transform.parent);

        TargetChaseHandler chaseHandler = enemy.GetComponent<TargetChaseHandler>();
        if (chaseHandler)
        {
            chaseHandler.setDefendObject(defendArea);
        }

        if (enemyId != EnemyIds.ENEMY_DESERT_ELITE && enemyId != EnemyIds.ENEMY_ICE_ELITE && enemyId != EnemyIds.ENEMY_JUNGLE_ELITE)
        {
            // Kitty Corn elites doesn't spawn minions
            spawnMinions(enemyId, 5, defendArea, 5f);
        }

        enemy.AddComponent<EliteEnemyHandler>();

        if (EliteActions.Count > 0)
        {
            BossBehaviour bossBehaviour = enemy.AddComponent<BossBehaviour>();
            // Seeding with the session level makes the same level pick the same action index for a
            // list of the same size. This call also reseeds Unity's shared random generator.
            Random.InitState(GameData.Instance.getSessionLevel());
            int randomEliteActionIndex = Random.Range(0, EliteActions.Count);
            bossBehaviour.BossFightConfig = (BossFightConfig)ScriptableObject.CreateInstance(typeof(BossFightConfig));
            bossBehaviour.BossFightConfig.ActionContainers.Add(EliteActions[randomEliteActionIndex]);
        }
        
        base.SetActive();
    }

    // Spawns minions around the elite enemy targeting the area-objective
    private void spawnMinions(EnemyIds enemyId, int numMinions, GameObject defendArea, float spawnRadius)
    {
        for (int i = 0; i < numMinions; ++i)
        {
            GameData.Instance.IncreaseEnemySpawnCount();

            // Minions are evenly spaced on a circle around the defend area. With 5 minions and
            // radius 5, minion 1 sits 5 units out at 72 degrees around the vertical axis from
            // forward.
            Vector3 direction = Quaternion.AngleAxis(i * (360f / numMinions), Vector3.up) * Vector3.forward * spawnRadius;

            GameObject minion = EnemyConfig.getFromPool(enemyId);

            if (minion == null)
            {
                EnemySpecs enemySpecs = ListConfig<EnemySpecs, EnemyIds>.getSpecs(enemyId);

                minion = Instantiate(Resources.Load(enemySpecs.resourcePath) as GameObject, LevelController.Instance.gameObject.transform);
            }

            minion.transform.position = defendArea.transform.position + direction;

            TargetChaseHandler minionChaseHandler = minion.GetComponent<TargetChaseHandler>();

            if (minionChaseHandler != null)
            {
                minionChaseHandler.setDefendObject(defendArea);
            }
        }
    }
}
