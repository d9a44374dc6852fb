/*
 * Sets up the boss for a kill objective, then hands over to the shared kill-enemy activation. A
 * cutscene or an ultra-boss mission forces the XeldarBoss prefab. Otherwise the boss type comes
 * from the boss fight config, taken from the enemy pool or else loaded from its resource path. The
 * boss handler and a BossBehaviour carrying the config are attached before base.SetActive, which
 * needs enemy to be assigned.
 */
using UnityEngine;

public class ObjectiveKillBoss : ObjectiveKillEnemy
{
    public override void SetActive()
    {
        GameData.Instance.IncreaseEnemySpawnCount();

        BossFightConfig bossFightConfig = GameData.Instance.getBossFightConfig();

        // The ultra-boss check is made against the session level plus one.
        bool isUltraBoss = GameData.Instance.GalaxyConfigPrefab.IsMissionWithUltraBoss(GameData.Instance.getSessionLevel() + 1);

        if (GameData.Instance.shouldShowCutscene() || isUltraBoss)
        {
            // We want to force the boss to appear on boss cutscenes.
            enemy = Instantiate(Resources.Load("Prefabs/Characters/XeldarBoss") as GameObject, LevelController.Instance.gameObject.transform);
        }
        else
        {
            // See if there's a bossmode override to apply in the galaxy
            EnemyIds newBossEnemy = bossFightConfig.EnemyType;

            enemy = EnemyConfig.getFromPool(newBossEnemy);

            if (enemy == null)
            {
                EnemySpecs enemySpecs = ListConfig<EnemySpecs, EnemyIds>.getSpecs(newBossEnemy);
                enemy = Instantiate(Resources.Load(enemySpecs.resourcePath) as GameObject, LevelController.Instance.gameObject.transform);
            }
        }
        
        enemy.AddComponent<BossEnemyHandler>();
        
        BossBehaviour bossBehaviour = enemy.AddComponent<BossBehaviour>();
        bossBehaviour.BossFightConfig = bossFightConfig;

        // Must run last: the base method positions the enemy and hooks its death callback.
        base.SetActive();
    }
}
