/*
 * Fires a volley of mortar shots whose timing comes from the animation. Each MortarShot event
 * spawns a shell at the weapon bone and a target marker on the ground. The coroutine on
 * LevelController only raises the trigger, waits until NumberOfShots shots have been counted,
 * lowers the trigger and ends the action half a second later. The first shot is aimed near where
 * the target is heading; every later one lands on a ring around that first point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "NewBossAction", menuName = "Config/BossActions/MortarAreaAttack")]
public class MortarAreaAttack : BossAction
{
    public int NumberOfShots = 5;

    private int currentShotNumber;
    private Coroutine mortarShotCoroutine;
    private Animator animator;
    private GameObject target;
    private Transform mortarBone;
    private Vector3 firstMortarTarget;

    public override void Initialize()
    {
        
    }

    public override void StartAction(GameObject parent, GameObject target = null)
    {
        animator = parent.GetComponent<Animator>();
        currentShotNumber = 0;
        this.target = target;
        if (mortarBone == null)
        {
            mortarBone = parent.transform.FindDeepChild("WeaponArm3");
        }
        mortarShotCoroutine = LevelController.Instance.StartCoroutine(actionCoroutine(parent, target));
    }

    private IEnumerator actionCoroutine(GameObject parent, GameObject target = null)
    {   
        animator.SetTrigger("ShootMortarOn");
        while (currentShotNumber < NumberOfShots)
        {
            yield return new WaitForEndOfFrame();
        }
        animator.SetTrigger("ShootMortarOff");
        yield return new WaitForSeconds(0.5f);
        callActionEnded();
    }

    private void mortarShot()
    {
        GameObject mortarShotObject = Instantiate(Resources.Load("Prefabs/Weapons/MortarShot"), mortarBone) as GameObject;
        GameObject mortarTargetIndicator = Instantiate(Resources.Load("Prefabs/Weapons/AreaAttackIndicator"), LevelController.Instance.transform) as GameObject;
        // The target is computed before the counter is increased, so the first call sees shot
        // number 0.
        mortarTargetIndicator.transform.position = calculateMortarTarget();
        AudioManager.Instance.playSound(SoundIds.SOUND_ULTRA_BOSS_MORTAR_SHOT);
        currentShotNumber++;
    }

    private Vector3 calculateMortarTarget()
    {
        Vector3 nextMortarPosition = Vector3.zero;
        if (currentShotNumber == 0)
        {
            MovementHandler targetMovement = target.GetComponent<MovementHandler>();
            // The target's speed times its direction vector is added as a lead, plus a random 1 to
            // 2 unit offset in any horizontal direction.
            Vector3 playerMoveDirection = targetMovement.speed * targetMovement.getDirectionVector();
            float randomRotation = UnityEngine.Random.Range(0.0f, 360.0f);
            float randomVectorLength = UnityEngine.Random.Range(1.0f, 2.0f);
            Vector3 randomVector = Quaternion.Euler(0.0f, randomRotation, 0.0f) * Vector3.forward * randomVectorLength;
            Vector3 mortarTarget = target.transform.position + playerMoveDirection + randomVector;
            nextMortarPosition = mortarTarget;
            // Stored so the remaining shots can be placed around it.
            firstMortarTarget = mortarTarget;
        }
        else
        {
            float randomVectorLength = UnityEngine.Random.Range(8.0f, 11.0f);
            float angle = 360.0f / (NumberOfShots - 1);
            float randomAngle = UnityEngine.Random.Range(-angle * 0.5f, angle * 0.5f);
            // Later shots split the circle into NumberOfShots - 1 sectors. With 5 shots each
            // sector is 90 degrees, so shot 1 lands at 0 ± 45, shot 2 at 90 ± 45 and so on, each 8
            // to 11 units from the first point.
            angle = randomAngle + (angle * (currentShotNumber-1));
            Vector3 newDirection = Quaternion.Euler(new Vector3(0.0f, angle, 0.0f)) * Vector3.forward;
            nextMortarPosition = firstMortarTarget + (newDirection * randomVectorLength);
        }

        return nextMortarPosition;
    }

    public override void AnimationEvent(string param)
    {
        if (param.Equals("MortarShot"))
        {
            mortarShot();
        }
    }

    public override void StopAction()
    {
        if (mortarShotCoroutine != null)
        {
            LevelController.Instance.StopCoroutine(mortarShotCoroutine);
        }
    }
}
