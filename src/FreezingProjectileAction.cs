/*
 * Fires one freezing projectile from the parent toward the target and ends the action in the same
 * call. The projectile gets difficulty-scaled damage and the freeze duration. It is placed
 * ProjectileSpawnDistance from the parent and sent one horizontal step along the direction to the
 * target.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewBossAction", menuName = "Config/BossActions/FreezingProjectileAction")]
public class FreezingProjectileAction : BossAction
{
    [Tooltip("Freeze effect prefab")]
    public GameObject FreezeEffect;

    [Header("Projectile settings")]
    [Tooltip("Speed of a projectile")]
    public float ProjectileSpeed = 6.0f;
    [Tooltip("Damage of a projectile")]
    public float ProjectileDamage = 6.0f;
    [Tooltip("This means how far from pivot point of parent this projectile should spawn")]
    public float ProjectileSpawnDistance = 2.0f;
    [Tooltip("How long pioneer should be frozen")]
    public float FreezeDuration = 2.0f;
    public PoolIds ProjectileId = PoolIds.POOLED_FREEZING_BULLET;

    public override void Initialize()
    {
        createPool(ProjectileId);
    }

    public override void StartAction(GameObject parent, GameObject target = null)
    {
        // Without a target the parent itself is used as the target.
        target = (target == null ? parent : target);

        GameObject projectile = ListConfig<PoolSpecs, PoolIds>.getFromPool(ProjectileId);
        FreezingBulletHandler bullet = projectile.GetComponent<FreezingBulletHandler>();
        AttackHandler handler = parent.GetComponent<AttackHandler>();
       
        float damage = ProjectileDamage * GameData.Instance.getDamageDifficultyMultiplier();

        bullet.init(ProjectileSpeed, 0.0f, damage, DamageType.TYPE_DEFAULT, handler);
        bullet.SetFreezeDuration(FreezeDuration);
        // The normalized direction gets y set to 0.5 before scaling, so with a spawn distance of 2
        // the projectile starts 1 unit above the parent's height. Y is zeroed again below so the
        // aim point stays level with the spawn point.
        Vector3 shootingPos = (target.transform.position - parent.transform.position).normalized;
        shootingPos.y = 0.5f;
        Vector3 bulletPosition = parent.transform.position + shootingPos * ProjectileSpawnDistance;
        projectile.transform.position = bulletPosition;
        
        
        MovementHandler movementHandler = projectile.GetComponent<MovementHandler>();

        if (movementHandler)
        {
            shootingPos.y = 0;
            movementHandler.setTarget(bulletPosition + shootingPos);
        }
        callActionEnded();
    }

    public override void AnimationEvent(string param)
    {
    }

    public override void StopAction()
    {
    }
}
