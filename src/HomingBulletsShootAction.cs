/*
 * Fires volleys of homing bullets, one volley per entry of PatternBulletsCount, waiting
 * ShootInterval after each. Each bullet spawns at a point fanned around the direction to the
 * target and is then given the target object itself to follow. The fan therefore spreads only the
 * starting points. Damage is scaled by difficulty once per start, and StopAction stops any
 * remaining volleys.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewBossAction", menuName = "Config/BossActions/HomingBulletsShootAction")]
public class HomingBulletsShootAction : BossAction
{
    public int[] PatternBulletsCount = { 3 };
    public PoolIds ProjectileId = PoolIds.POOLED_HOMING_BULLET;
    public float BulletsSpeed = 6.0f;
    public float ShootInterval = 1.0f;
    public float BulletSpawnDistance = 4.0f;
    public float AngularSpread = 15.0f;
    public float BulletDamage = 6.0f;

    private Coroutine bulletShootCoroutine;

    private float scaledBulletDamage;

    private void generateSpreadBulletsPattern(GameObject parent, GameObject target, int count)
    {
        // Without a target the parent itself is used as the target.
        target = (target == null ? parent : target);
        AttackHandler handler = parent.GetComponent<AttackHandler>();
        
        for (int i = 0; i < count; i++)
        {
            GameObject projectile = ListConfig<PoolSpecs, PoolIds>.getFromPool(ProjectileId);
            BulletHandler bullet = projectile.GetComponent<BulletHandler>();
            bullet.init(BulletsSpeed, 0.0f, scaledBulletDamage, DamageType.TYPE_DEFAULT, handler);
     
            // Count 3 with spread 15 places bullets at -15, 0 and 15 degrees, each
            // BulletSpawnDistance from the parent at height 0.5.
            float angle = i * AngularSpread - (count - 1) * AngularSpread * 0.5f;
            Vector3 targetDirection = Quaternion.Euler(0, angle, 0) * (target.transform.position - parent.transform.position);
            
            Vector3 shootingPos = parent.transform.position + targetDirection.normalized * BulletSpawnDistance;
            shootingPos.y = 0.5f;
            projectile.transform.position = shootingPos;
            
            MovementHandler movementHandler = projectile.GetComponent<MovementHandler>();

            if (movementHandler)
            {
                movementHandler.setTarget(target); //this projectile is homing target
            }
        }
    }

    public override void Initialize()
    {
        createPool(ProjectileId);
    }

    public override void StartAction(GameObject parent, GameObject target = null)
    {
        scaledBulletDamage = BulletDamage * GameData.Instance.getDamageDifficultyMultiplier();
        bulletShootCoroutine = LevelController.Instance.StartCoroutine(actionCoroutine(parent, target));
    }

    private IEnumerator actionCoroutine(GameObject parent, GameObject target = null)
    {
        int shotIndex = 0;
        while (shotIndex < PatternBulletsCount.Length)
        {
            generateSpreadBulletsPattern(parent, target, PatternBulletsCount[shotIndex]);
            // The wait also follows the last volley, so the action ends ShootInterval after it.
            yield return new WaitForSeconds(ShootInterval);
            shotIndex++;
        }
        callActionEnded();
    }

    public override void AnimationEvent(string param)
    {
    }

    public override void StopAction()
    {
        if (bulletShootCoroutine != null)
        {
            LevelController.Instance.StopCoroutine(bulletShootCoroutine);
        }
    }
}
