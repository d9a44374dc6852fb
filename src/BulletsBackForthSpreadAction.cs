/*
 * A boss attack that sweeps bullets from the boss's eye bone back and forth across the direction
 * where the target stood when the attack began. StartAction caches the animator, scales damage by
 * difficulty and starts a coroutine on the level controller. The coroutine fires bullets at an
 * even rate through createBullet while the angle sweeps and the speed steps down. Sound playback
 * is throttled through a last-shot timestamp that StartAction never resets. StopAction stops the
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(fileName = "NewBossAction", menuName = "Config/BossActions/BulletsBackForthSpreadAction")]
public class BulletsBackForthSpreadAction : BossAction
{

    public int BulletsCount = 16;
    public float BulletsShootTime = 4.0f;
    public PoolIds ProjectileId = PoolIds.POOLED_SMALL_BULLET;
    public float BulletsSpeedMin = 2.5f;
    public float BulletsSpeedMax = 4.0f;
    public float AngularSpread = 30.0f;
    public float BulletsAngleDifference = 5.0f;
    public float BulletSpawnDistance = 0.2f;
    public float BulletDamage = 6.0f;
    public bool AlternateDirection = true;

    private Coroutine bulletShootCoroutine;

    private float scaledBulletDamage;

    private Animator animator;
    private Transform eyesBone;


    /// <summary>
    /// Real-time stamp of the last shot sound played; -1 means no sound has played yet.
    /// </summary>
    private float LastBulletTime = -1.0f;
    private float MinimumBulletSoundDelayTime = 0.2f;

    /// <summary>
    /// Rotates the start-to-target offset by angle around the vertical axis and aims at that
    /// rotated point half a unit up. The bullet spawns BulletSpawnDistance along that direction
    /// from the eye bone, so eyesBone must already be set.
    /// </summary>
    private void createBullet(GameObject parent, Vector3 initialTargetPosition, float angle, float speed)
    {
        AttackHandler handler = parent.GetComponent<AttackHandler>();
        GameObject projectile = ListConfig<PoolSpecs,PoolIds>.getFromPool(ProjectileId);
        BulletHandler bullet = projectile.GetComponent<BulletHandler>();
        bullet.init(speed, 0.0f, scaledBulletDamage, DamageType.TYPE_DEFAULT, handler);

        Vector3 targetDirection = Quaternion.Euler(0, angle, 0) * (initialTargetPosition - parent.transform.position);
        Vector3 finalTargetPos = parent.transform.position + targetDirection + Vector3.up * 0.5f;

        Vector3 shootingPos = eyesBone.position + targetDirection.normalized * BulletSpawnDistance;
        projectile.transform.position = shootingPos;
        
        MovementHandler movementHandler = projectile.GetComponent<MovementHandler>();

        
        if (movementHandler)
        {
            movementHandler.setTarget(finalTargetPos);
        }

        // Sounds are throttled on real time, so bullets fired in one frame or close together play
        // at most one shot sound per 0.2 s. On the first shot the sentinel forces diff to the
        // minimum, so that shot plays.
        float diff = Time.realtimeSinceStartup - LastBulletTime;//Calculate time difference
        if (LastBulletTime == -1.0f)
            diff = MinimumBulletSoundDelayTime;//So we can shoot right away

        if (diff >= MinimumBulletSoundDelayTime)//If greater then predefined minimum
        {
            AudioManager.Instance.playSound(SoundIds.SOUND_ULTRA_BOSS_FIREBALL_SHOT);
            LastBulletTime = Time.realtimeSinceStartup;
        }
    }

    public override void Initialize()
    {
        createPool(ProjectileId);
    }

    public override void StartAction(GameObject parent, GameObject target = null)
    {
        // The animator must be set before the coroutine starts, because the coroutine body runs up
        // to its first yield inside StartCoroutine and sets the animation trigger there.
        animator = parent.GetComponent<Animator>();
        scaledBulletDamage = BulletDamage * GameData.Instance.getDamageDifficultyMultiplier();
        bulletShootCoroutine = LevelController.Instance.StartCoroutine(actionCoroutine(parent, target));

        // The eye bone is looked up after the coroutine starts. This works because the coroutine
        // waits 0.5 s before its first createBullet. The bone is cached on the asset and found
        // only once.
        if (eyesBone == null)
        {
            eyesBone = parent.transform.FindDeepChild("EyesLaser");

        }
    }

    private IEnumerator actionCoroutine(GameObject parent, GameObject target = null)
    {
        int shotBullets = 0;
        // The target's position is captured once, so the whole sweep aims at where the target
        // stood at the start.
        Vector3 initialTargetPosition = target.transform.position;
        float currentAngle = -AngularSpread / 2;
        float bulletShotInterval = BulletsShootTime / BulletsCount;
        float currentTime = 0;
        float direction = 1;
        // Speed falls linearly from max to min across the bullets. With 16 bullets, 2.5 and 4.0
        // the step is 0.1, so bullet 0 flies at 4.0 and bullet 15 at 2.5.
        float speedIncrement = (BulletsSpeedMax - BulletsSpeedMin) / (BulletsCount - 1);

        animator.SetTrigger("EyesShootOn");

        yield return new WaitForSeconds(0.5f);
        while (shotBullets < BulletsCount)
        {
            currentTime += Time.deltaTime;
            if (currentTime > bulletShotInterval)
            {
                // Fires once for every interval that elapsed and keeps the remainder, so a slow
                // frame does not drop bullets. With a 0.25 s interval and 0.6 s accumulated, two
                // bullets fire and 0.1 s carries over.
                int missingShots = (int)(currentTime / bulletShotInterval);
                currentTime = currentTime % bulletShotInterval;
                for (int i = 0; i < missingShots; i++)
                {
                    float speed = BulletsSpeedMax - shotBullets * speedIncrement;
                    createBullet(parent, initialTargetPosition, currentAngle, speed);
                    shotBullets++;
                    currentAngle += BulletsAngleDifference * direction;
                    // When the angle leaves the spread, the sweep reverses and the angle is pulled
                    // back by half a step. With defaults the angles run -15, -10 up to 15. The
                    // step to 20 flips direction, and the next bullets go at 17.5, then 12.5 and
                    // downward.
                    if(AlternateDirection && (currentAngle > AngularSpread/2 | currentAngle < -AngularSpread / 2) )
                    {
                        direction *= -1;
                        if (currentAngle < 0)
                            currentAngle += (BulletsAngleDifference / 2);
                        else
                            currentAngle -= (BulletsAngleDifference / 2);
                    }
                }
            }
            yield return new WaitForEndOfFrame();
        }

        animator.SetTrigger("EyesShootOff");
        callActionEnded();
    }

    public override void AnimationEvent(string param)
    {
    }

    /// <summary>
    /// Stopping also skips the EyesShootOff trigger and callActionEnded at the end of the
    /// coroutine.
    /// </summary>
    public override void StopAction()
    {
        if (bulletShootCoroutine != null)
        {
            LevelController.Instance.StopCoroutine(bulletShootCoroutine);
        }
    }
}
