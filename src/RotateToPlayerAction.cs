/*
 * Turns the boss in place until it faces its target within MinAngleDifference degrees. It drives
 * the WalkLeftRight animator value while turning, then blends that value back to 0 before ending
 * the action. If the angle is already small enough, the action ends at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "NewBossAction", menuName = "Config/BossActions/RotateToPlayerAction")]
public class RotateToPlayerAction : BossAction
{
    public float RotationDegreesPerSecond = 10.0f;
    public float MinAngleDifference = 1.0f;

    private Coroutine rotationCoroutine;
    private Animator animator;

    public override void Initialize()
    {

    }

    public override void StartAction(GameObject parent, GameObject target = null)
    {
        float angle = getParentTargetAngle(parent, target);
        if(Mathf.Abs(angle) < MinAngleDifference)
        {
            callActionEnded();
            return;
        }

        animator = parent.GetComponent<Animator>();
        rotationCoroutine = LevelController.Instance.StartCoroutine(actionCoroutine(parent, target));
    }

    private IEnumerator actionCoroutine(GameObject parent, GameObject target = null)
    {
        while (true)
        {
            float angle = getParentTargetAngle(parent, target);
            if (Mathf.Abs(angle) < MinAngleDifference)
            {
                break;
            }

            // Only the sign of the angle is used, so the turn speed is constant: 10 degrees per
            // second at 0.02 s per frame turns 0.2 degrees each frame.
            int direction = Math.Sign(angle);
            // The animator value is damped toward -1 or 1 over 0.2 s rather than set directly.
            animator.SetFloat("WalkLeftRight", (float)direction, 0.2f, Time.deltaTime);
            parent.transform.Rotate(Vector3.up, direction * RotationDegreesPerSecond * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }

        // return from rotation idle pose to normal idle pose
        float idleAnimDampTime = 0.2f;
        float currentAnimDampTime = idleAnimDampTime;
        float startAnimValue = animator.GetFloat("WalkLeftRight");
        while (true)
        {
            currentAnimDampTime = currentAnimDampTime - Time.deltaTime;
            currentAnimDampTime = Mathf.Clamp(currentAnimDampTime, 0.0f, currentAnimDampTime);
            // A linear blend from the value reached while turning down to 0: halfway through, a
            // value of 0.8 becomes 0.4.
            animator.SetFloat("WalkLeftRight", startAnimValue * currentAnimDampTime / idleAnimDampTime);
            if (currentAnimDampTime < 0.0001f)
            {
                animator.SetFloat("WalkLeftRight", 0.0f);
                break;
            }
            yield return new WaitForEndOfFrame();
        }

        callActionEnded();
    }

    public override void AnimationEvent(string param)
    {
        
    }

    public override void StopAction()
    {
        if (rotationCoroutine != null)
        {
            LevelController.Instance.StopCoroutine(rotationCoroutine);
        }
    }
}
