/*
 * A boss attack that fires frag bullets from the right laser bone on animation events, aiming
 * ahead of a moving target. StartAction resets the shot counter, stores the target, and starts a
 * coroutine that sets RightLaserOn and waits frame by frame. Each RightLaserShot event passed to
 * AnimationEvent calls laserShot, which fires one bullet and counts it. When the count reaches
 * NumberOfShots, the coroutine turns the laser off, waits 0.5 s and ends the action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewBossAction", menuName = "Config/BossActions/FragShotAction")]
public class FragShotAction : BossAction
{

    public int NumberOfShots = 5;
    public float BulletsSpeed = 3.0f;
    public float BulletDamage = 6.0f;

    private float scaledBulletDamage;

    private int currentShotNumber = 0;

    private Coroutine laserShotCoroutine;

    private Animator animator;
    /// <summary>
    /// Kept in a field because animation events reach laserShot without the target.
    /// </summary>
    private GameObject target;
    private Transform laserBone;

    public override void Initialize()
    {
        createPool(PoolIds.POOLED_BOSS_FRAG_BULLET);
    }

    public override void StartAction(GameObject parent, GameObject target = null)
    {

        scaledBulletDamage = BulletDamage * GameData.Instance.getDamageDifficultyMultiplier();
        animator = parent.GetComponent<Animator>();
        currentShotNumber = 0;

        this.target = target;

        if (laserBone == null)
        {
            laserBone = parent.transform.FindDeepChild("LaserEnd_R");

        }

        laserShotCoroutine = LevelController.Instance.StartCoroutine(actionCoroutine(parent, target));

    }

    private IEnumerator actionCoroutine(GameObject parent, GameObject target = null)
    {
        animator.SetTrigger("RightLaserOn");
        // The loop ends only after animation events have fired NumberOfShots shots.
        while (currentShotNumber < NumberOfShots)
        {
            yield return new WaitForEndOfFrame();
        }
        animator.SetTrigger("RightLaserOff");
        yield return new WaitForSeconds(0.5f);
        callActionEnded();
    }

    private void laserShot()
    {
        GameObject projectile = ListConfig<PoolSpecs,PoolIds>.getFromPool(PoolIds.POOLED_BOSS_FRAG_BULLET);
        BulletHandler bullet = projectile.GetComponent<BulletHandler>();
        bullet.init(BulletsSpeed, 0.0f, scaledBulletDamage, DamageType.TYPE_DEFAULT, null);

        projectile.transform.position = laserBone.position;

        MovementHandler targetMovementHandler = target.GetComponent<MovementHandler>();
        // Leads the target by its speed times its movement direction vector, then fixes the aim
        // height at 0.5.
        Vector3 predictionVector = targetMovementHandler.speed*targetMovementHandler.getDirectionVector();

        Vector3 finalTargetPos = target.transform.position + predictionVector;
        finalTargetPos.y = 0.5f;

        MovementHandler movementHandler = projectile.GetComponent<MovementHandler>();

        if (movementHandler)
        {
            movementHandler.setTarget(finalTargetPos);
        }

        AudioManager.Instance.playSound(SoundIds.SOUND_ULTRA_BOSS_SINGLETOMULTI_SHOT);

        currentShotNumber++;
    }

    public override void AnimationEvent(string param)
    {
        if(param.Equals("RightLaserShot"))
        laserShot();
    }

    public override void StopAction()
    {
        if (laserShotCoroutine != null)
        {
            LevelController.Instance.StopCoroutine(laserShotCoroutine);
        }
    }
}
