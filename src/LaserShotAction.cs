/*
 * Runs a laser attack that sprays pooled bullets while the target stays in front of the caster.
 * StartAction caches the animator, the laser bone and a hidden laser effect, then starts a
 * coroutine on LevelController. That coroutine raises the animator trigger, starts the sounds and
 * fires up to 90 bullets, one every 0.1 s. The effect becomes visible only when the animation
 * sends HotLaserShot, which attaches it to the bone. spawnBullet reads the effect's transform, so
 * bullets follow wherever the laser points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "NewBossAction", menuName = "Config/BossActions/LaserShotAction")]
public class LaserShotAction : BossAction
{
    public PoolIds ProjectileId = PoolIds.POOLED_BOSS_DESERT_BULLET;
    public float BulletsSpeed = 5.0f;
    public float BulletDamage = 5.0f;

    private Coroutine laserShotCoroutine;
    private Animator animator;
    private Transform laserBone;
    private GameObject laserPrefab;
    private GameObject parent;
    private float scaledBulletDamage;

    public override void Initialize()
    {
        createPool(ProjectileId);
    }

    public override void StartAction(GameObject parent, GameObject target = null)
    {
        animator = parent.GetComponent<Animator>();
        if (laserBone == null)
        {
            // The bone lookup is done once and reused on later starts.
            laserBone = parent.transform.FindDeepChild("LaserEnd_L");
        }

        if (laserPrefab == null)
        {
            laserPrefab = Instantiate(Resources.Load("Prefabs/Weapons/LaserEffect"), parent.transform) as GameObject;
            laserPrefab.SetActive(false);
        }

        this.parent = parent;
        scaledBulletDamage = BulletDamage * GameData.Instance.getDamageDifficultyMultiplier();
        laserShotCoroutine = LevelController.Instance.StartCoroutine(actionCoroutine(parent, target));
    }

    private IEnumerator actionCoroutine(GameObject parent, GameObject target = null)
    {
        animator.SetTrigger("LeftLaserOn");
        AudioManager.Instance.playSound(SoundIds.SOUND_ULTRA_BOSS_LASER_START);
        AudioManager.Instance.playSoundLoop(SoundIds.SOUND_ULTRA_BOSS_LASER_LOOP);
        // Firing begins 0.7 s after the trigger. With 90 shots at 0.1 s each, the burst lasts at
        // most about 9 s more.
        yield return new WaitForSeconds(0.7f);

        for (int i = 0; i < 90; i++)
        {
            float angle = getParentTargetAngle(parent, target);
            // The burst stops early once the target is more than 45 degrees off to either side.
            if (Mathf.Abs(angle) > 45.0f)
            {
                break;
            }

            spawnBullet();
            yield return new WaitForSeconds(0.1f);
        }
        // Both the early exit and the normal end reach this cleanup, so callActionEnded runs once
        // on either path.
        laserPrefab.SetActive(false);
        animator.SetTrigger("LeftLaserOff");
        AudioManager.Instance.stopSoundLoop(SoundIds.SOUND_ULTRA_BOSS_LASER_LOOP);
        laserShotCoroutine = null;
        callActionEnded();
    }

    public override void AnimationEvent(string param)
    {
        if (param.Equals("HotLaserShot"))
        {
            // The activeSelf check keeps repeated events from re-snapping a laser that is already
            // attached.
            if (!laserPrefab.activeSelf)
            {
                laserPrefab.SetActive(true);
                laserPrefab.transform.SetParent(laserBone);
                laserPrefab.transform.localPosition = Vector3.zero;
                laserPrefab.transform.localRotation = Quaternion.identity;
            }
        }
    }

    private void spawnBullet()
    {
        Vector3 laserStartPosition = laserPrefab.transform.position;
        // The laser is treated as 30 units long along its local up axis. A random value of 0.25
        // picks a spawn point 7.5 units along it.
        Vector3 laserEndPosition = laserPrefab.transform.position + laserPrefab.transform.rotation * new Vector3(0.0f, 30.0f, 0.0f);
        float randomWidthDistance = UnityEngine.Random.value;
        Vector3 randomHeightPosition = Vector3.Lerp(laserStartPosition, laserEndPosition, randomWidthDistance);
        Vector3 laserDirection = laserEndPosition - laserStartPosition;
        float randomDepthDirection = UnityEngine.Random.value > 0.5f ? 1.0f : -1.0f;
        // Each bullet heads 50 units away along the beam direction turned 90 degrees about the
        // vertical axis, to one side or the other at random. The target point is then flattened to
        // height 0.5.
        Vector3 randomDepthDirectionVector = Quaternion.Euler(0.0f, 90.0f * randomDepthDirection, 0.0f) * laserDirection.normalized * 50.0f;
        Vector3 finalPosition = randomHeightPosition + randomDepthDirectionVector;
        finalPosition.y = 0.5f;
        GameObject bullet = ListConfig<PoolSpecs, PoolIds>.getFromPool(ProjectileId);
        bullet.GetComponent<BulletHandler>().init(BulletsSpeed, 0.0f, scaledBulletDamage, DamageType.TYPE_DEFAULT, null);
        bullet.transform.position = randomHeightPosition;
        bullet.GetComponent<MovementHandler>().setTarget(finalPosition);
    }

    public override void StopAction()
    {
        if (laserShotCoroutine != null)
        {
            LevelController.Instance.StopCoroutine(laserShotCoroutine);
            laserShotCoroutine = null;
            animator.SetTrigger("LeftLaserOff");
            AudioManager.Instance.stopSoundLoop(SoundIds.SOUND_ULTRA_BOSS_LASER_LOOP);
        }

        if (laserPrefab != null)
        {
            // A destroyed object compares equal to null in Unity, so the next StartAction
            // instantiates a fresh effect.
            Destroy(laserPrefab);
        }
    }
}
