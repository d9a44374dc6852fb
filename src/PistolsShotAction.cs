/*
 * Fires bursts from two pistol bones, each burst triggered by a LeftPistolShot or RightPistolShot
 * animation event. The coroutine on LevelController raises the trigger and waits until
 * NumberOfDoubleShots left shots have been counted. It then lowers the trigger and ends the action
 * 0.5 s later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "NewBossAction", menuName = "Config/BossActions/PistolsShotAction")]
public class PistolsShotAction : BossAction
{
    public int NumberOfDoubleShots = 5;
    public PoolIds ProjectileId = PoolIds.POOLED_BOSS_DESERT_BULLET;
    public float BulletsSpeed = 4.0f;
    public float BulletDamage = 10.0f;
    public float SingleShotBullets = 3.0f;

    private int currentDoubleShotCount;
    private Coroutine pistolsShotCoroutine;
    private Animator animator;
    private Transform pistolBoneL;
    private Transform pistolBoneR;    
    private float scaledBulletDamage;

    #region Implementation

    public override void Initialize()
    {
        createPool(ProjectileId);
    }
    public override void StartAction(GameObject parent, GameObject target = null)
    {
        animator = parent.GetComponent<Animator>();
        // Damage is scaled by difficulty once per start and passed to every bullet.
        scaledBulletDamage = BulletDamage * GameData.Instance.getDamageDifficultyMultiplier();
        currentDoubleShotCount = 0;
        // Both bones are looked up together the first time, so only the left one is checked.
        if (pistolBoneL == null)
        {
            pistolBoneL = parent.transform.FindDeepChild("PistolEnd_L");
            pistolBoneR = parent.transform.FindDeepChild("PistolEnd_R");
        }
        pistolsShotCoroutine = LevelController.Instance.StartCoroutine(actionCoroutine(parent, target));
    }

    private IEnumerator actionCoroutine(GameObject parent, GameObject target = null)
    {
        animator.SetTrigger("ShootPistolsOn");
        while(currentDoubleShotCount < NumberOfDoubleShots)
        {
            yield return new WaitForEndOfFrame();
        }
        animator.SetTrigger("ShootPistolsOff");
        yield return new WaitForSeconds(0.5f);
        callActionEnded();
    }

    private void pistolShot(string param)
    {
        Transform pistolBone;
        if (param.Equals("LeftPistolShot"))
        {
            pistolBone = pistolBoneL;
            // Only the left event counts, so one left and one right event make up a double shot.
            currentDoubleShotCount++;
        }
        else
        {
            pistolBone = pistolBoneR;
        }

        // SingleShotBullets is a float compared against the integer counter. A value of 3 gives 3
        // bullets, and 2.5 also gives 3 (i = 0, 1, 2).
        for (int i = 0; i < SingleShotBullets; i++)
        {
            GameObject bullet = ListConfig<PoolSpecs, PoolIds>.getFromPool(ProjectileId);
            bullet.GetComponent<BulletHandler>().init(BulletsSpeed, 0.0f, scaledBulletDamage, DamageType.TYPE_DEFAULT, null);
            bullet.transform.position = pistolBone.transform.position;
            float angle = UnityEngine.Random.Range(-45.0f, 45.0f);
            // Each bullet aims at a point 50 units from the pistol. The point is turned a random
            // angle of up to 45 degrees either side of the pistol's forward direction, about the
            // vertical axis, and its height is then set to 0.5.
            Vector3 direction = Quaternion.AngleAxis(angle, Vector3.up) * (pistolBone.forward * 50.0f);
            Vector3 position = pistolBone.position + direction;
            position.y = 0.5f;
            MovementHandler movement = bullet.GetComponent<MovementHandler>();
            if (movement)
            {
                movement.setTarget(position);
            }
        }

        AudioManager.Instance.playSound(SoundIds.SOUND_ATTACK_BIG_ROBO);
    }

    public override void AnimationEvent(string param)
    {
        if (param.Equals("LeftPistolShot") || param.Equals("RightPistolShot"))
        {
            pistolShot(param);
        }
    }

    public override void StopAction()
    {
        if (pistolsShotCoroutine != null)
        {
            LevelController.Instance.StopCoroutine(pistolsShotCoroutine);
        }
    }
    #endregion
}
