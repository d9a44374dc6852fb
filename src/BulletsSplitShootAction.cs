/*
 * A boss attack that fires a fan of bullets at the target and then repeatedly splits each
 * surviving bullet into a new fan. The coroutine spawns the first stage from SplittingProjectileId
 * through the parent/target overload of generateSpreadBulletsPattern. For each further entry of
 * PatternBulletsCount it waits SplitInterval, deactivates every still-active bullet, and replaces
 * it through the bullet overload with ProjectileId bullets fanned around its heading. Initialize
 * creates both pools, and damage is scaled by difficulty once per start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewBossAction", menuName = "Config/BossActions/BulletsSplitShootAction")]
public class BulletsSplitShootAction : BossAction
{

    /// <summary>
    /// Entry 0 is the size of the first fan; each later entry is how many bullets each surviving
    /// bullet splits into. With {3, 3} the attack fires 3 bullets and then up to 9.
    /// </summary>
    public int[] PatternBulletsCount = { 3 };
    public PoolIds ProjectileId = PoolIds.POOLED_BOSS_DESERT_BULLET;
    public PoolIds SplittingProjectileId = PoolIds.POOLED_SPLIT_BULLET;
    public float BulletsSpeed = 6.0f;
    public float SplitInterval = 2.0f;
    public float AngularSpread = 15.0f;
    public float BulletSpawnDistance = 4.0f;
    public float BulletDamage = 6.0f;

    private float scaledBulletDamage;

    /// <summary>
    /// Spawns count bullets at the old bullet's position, each aimed one unit along its forward
    /// direction rotated by its fan angle. The new bullets are credited to the attack handler of
    /// the old bullet's owner.
    /// </summary>
    private List<GameObject> generateSpreadBulletsPattern(GameObject oldBullet, int count, PoolIds bulletType)
    {
        List<GameObject> cloneBullets = new List<GameObject>();
        for (int i = 0; i < count; i++)
        {
            GameObject projectile = ListConfig<PoolSpecs,PoolIds>.getFromPool(bulletType);
            BulletHandler bullet = projectile.GetComponent<BulletHandler>();
            bullet.init(BulletsSpeed, 0.0f, scaledBulletDamage, DamageType.TYPE_DEFAULT, oldBullet.GetComponent<BulletHandler>().getOwner().GetComponent<AttackHandler>());

            // Centers the fan on zero: count 3 with spread 15 gives -15, 0 and 15 degrees, and
            // count 1 gives 0.
            float angle = i * AngularSpread - (count - 1) * AngularSpread * 0.5f;
            Vector3 targetDirection = Quaternion.Euler(0, angle, 0) * (oldBullet.transform.forward);
            Vector3 finalTargetPos = oldBullet.transform.position + targetDirection;
            projectile.transform.position = oldBullet.transform.position;

            MovementHandler movementHandler = projectile.GetComponent<MovementHandler>();

            if (movementHandler)
            {
                movementHandler.setTarget(finalTargetPos);
            }

            cloneBullets.Add(projectile);
        }
        return cloneBullets;
    }

    private List<GameObject> generateSpreadBulletsPattern(GameObject parent, GameObject target, int count, PoolIds bulletType)
    {
        // Without a target the parent itself is used as the target.
        target = (target == null ? parent : target);
        AttackHandler handler = parent.GetComponent<AttackHandler>();
        List<GameObject> bullets = new List<GameObject>();
        for (int i = 0; i < count; i++)
        {
            GameObject projectile = ListConfig<PoolSpecs,PoolIds>.getFromPool(bulletType);
            BulletHandler bullet = projectile.GetComponent<BulletHandler>();
            bullet.init(BulletsSpeed, 0.0f, scaledBulletDamage, DamageType.TYPE_DEFAULT, handler);

            float angle = i * AngularSpread - (count - 1) * AngularSpread * 0.5f;
            Vector3 targetDirection = Quaternion.Euler(0, angle, 0) * (target.transform.position - parent.transform.position);
            Vector3 finalTargetPos = parent.transform.position + targetDirection + Vector3.up * 0.5f;

            // Bullets start BulletSpawnDistance from the parent along their fanned direction, at a
            // fixed height of 0.5.
            Vector3 shootingPos = parent.transform.position + targetDirection.normalized * BulletSpawnDistance;
            shootingPos.y = 0.5f;
            projectile.transform.position = shootingPos;

            MovementHandler movementHandler = projectile.GetComponent<MovementHandler>();

            if (movementHandler)
            {
                movementHandler.setTarget(finalTargetPos);
            }

            bullets.Add(projectile);
        }
        return bullets;
    }

    public override void Initialize()
    {
        createPool(ProjectileId);
        createPool(SplittingProjectileId);
    }

    public override void StartAction(GameObject parent, GameObject target = null)
    {
        scaledBulletDamage = BulletDamage * GameData.Instance.getDamageDifficultyMultiplier();
        LevelController.Instance.StartCoroutine(actionCoroutine(parent, target));
    }

    private IEnumerator actionCoroutine(GameObject parent, GameObject target = null)
    {
        
        List<GameObject> bulletsSpawned = generateSpreadBulletsPattern(parent, target, PatternBulletsCount[0],SplittingProjectileId);
        // With a single entry this loop is skipped, and the action ends right after the first fan.
        for (int i = 1; i < PatternBulletsCount.Length; i++)
        {
            yield return new WaitForSeconds(SplitInterval);
            List<GameObject> newBullets = new List<GameObject>();

            for (int j = 0; j < bulletsSpawned.Count; j++)
            {
                // Bullets that are already inactive are skipped and produce no clones. Active ones
                // are hidden before their clones take their place.
                if (bulletsSpawned[j].activeSelf)
                {
                    bulletsSpawned[j].SetActive(false);

                    List<GameObject> clonedBullets = generateSpreadBulletsPattern(bulletsSpawned[j], PatternBulletsCount[i], ProjectileId);
                    for (int k = 0; k < clonedBullets.Count; k++)
                {
                    newBullets.Add(clonedBullets[k]);
                }

                }
            }

            bulletsSpawned = newBullets;
        }

        callActionEnded();
    }

    public override void AnimationEvent(string param)
    {
    }

    /// <summary>
    /// The coroutine is not stored, so a started split sequence runs to its end regardless of this
    /// call.
    /// </summary>
    public override void StopAction()
    {
        
    }
}
