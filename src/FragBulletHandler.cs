/*
 * When its trigger touches the terrain layer or any collider carrying a LevelPiece, this object
 * bursts into a ring of pooled frag bullets, plays a blow-up sound and places a pooled ground
 * explosion at its own position. Before drawing from the frag pool and the explosion pool,
 * OnTriggerEnter creates each one if it does not exist yet.
 */
using UnityEngine;

public class FragBulletHandler : MonoBehaviour
{
    public int NumberOfFrags;
    public int FragsSpeed;
    public PoolIds FragId;
    public float FragDamage;
    public float SpawnDistance;

    private float scaledFragDamage;

    protected virtual void OnTriggerEnter(Collider otherCollider)
    {
        int groundLayer = LayerMask.NameToLayer("TerrainPlane");

        if (otherCollider.gameObject.layer == groundLayer
            || otherCollider.GetComponent<LevelPiece>() != null)
        {
            // If the frag pool is missing, it is created at its initial size so that the
            // getFromPool calls in spawnBullets, which run right after, have objects to return.
            PoolSpecs frag = ListConfig<PoolSpecs, PoolIds>.getSpecs(FragId);
            if (!ListConfig<PoolSpecs, PoolIds>.PoolExists(frag))
            {
                frag.poolSize = frag.initialPoolSize;
                ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(frag);
            }
            spawnBullets();

            AudioManager.Instance.playSound(SoundIds.SOUND_ULTRA_BOSS_SINGLETOMULTI_BLOWUP);

            PoolSpecs pool = ListConfig<PoolSpecs, PoolIds>.getSpecs(PoolIds.POOLED_GROUND_EXPLOSION);
            if (!ListConfig<PoolSpecs, PoolIds>.PoolExists(pool))
            {
                pool.poolSize = pool.initialPoolSize;
                ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(pool);
            }

            GameObject groundExplosion = ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_GROUND_EXPLOSION);
            groundExplosion.transform.localPosition = Vector3.zero;
            groundExplosion.transform.position = transform.position;
        }
    }

    private void spawnBullets()
    {
        // The difficulty multiplier is applied once per burst, and every frag in that burst gets
        // the same scaled damage.
        scaledFragDamage = FragDamage * GameData.Instance.getDamageDifficultyMultiplier();

        for (int i = 0; i < NumberOfFrags; i++)
        {
            GameObject bullet = ListConfig<PoolSpecs, PoolIds>.getFromPool(FragId);
            bullet.GetComponent<BulletHandler>().init(FragsSpeed, 0, scaledFragDamage, DamageType.TYPE_DEFAULT, null);
            // The angles are spread evenly around the vertical axis, starting at
            // transform.forward. With 4 frags they are 0, 90, 180 and 270 degrees. With zero frags
            // the loop never runs, so the division is never reached.
            float angle = i * 360f / NumberOfFrags;
            Vector3 v = Quaternion.Euler(0, angle, 0) * transform.forward;
            // transform.forward has unit length, so the target lies one unit beyond the spawn
            // point on the same ray. For example, with SpawnDistance 2 the frag spawns 2 units out
            // and aims at 3. Both points are flattened to y 0.5.
            Vector3 target = transform.position + v.normalized * SpawnDistance + v;
            target.y = 0.5f;

            Vector3 pos = transform.position + v.normalized * SpawnDistance;
            pos.y = 0.5f;
            bullet.transform.position = pos;

            MovementHandler mH = bullet.GetComponent<MovementHandler>();
            if (mH)
            {
                mH.setTarget(target);
            }
        }
    }
}
