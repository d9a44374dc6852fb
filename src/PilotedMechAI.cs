/*
 * Mech enemy that, when killed anywhere but the base planet, releases a pooled pilot at its
 * position and counts it as a spawned enemy.
 */
using UnityEngine;

public class PilotedMechAI : AIHandler {

    protected override void kill() {
        base.kill();
        if (GameData.Instance.getSessionPlanet() != PlanetIds.PLANET_BASE)
        {
            GameObject mech = ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_MECH_PILOT);
            mech.transform.position = transform.position;
            GameData.Instance.IncreaseEnemySpawnCount();
        }

        
    }
}
