/*
 * Walks the boss toward its target until it is within TargetDistance. The movement itself is
 * handed to a TargetChaseHandler added to the boss. The coroutine only blends the WalkFrontBack
 * animator value up to 1, watches the distance each frame, blends the value back to 0 and removes
 * the handler before ending the action. Footstep animation events play a movement sound whose
 * volume depends on the boss's distance to the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "NewBossAction", menuName = "Config/BossActions/MoveToPlayerAction")]
public class MoveToPlayerAction : BossAction {

    public float TargetDistance = 8.0f;
    public float MinimumHearableMovementDistance = 30.0f;
    private float MinimumTimeToNextMovementStep = 0.35f;

    private Animator animator;
    private Coroutine movementCoroutine;
    private TargetChaseHandler targetChaseHandler;
    private GameObject _parent;
    private float LastStepMovementTime;

    public override void Initialize()
    {

    }

    public override void StartAction(GameObject parent, GameObject target = null)
    {
        // Set before the early return, so AnimationEvent can measure distance even when no walk
        // starts.
        _parent = parent;
        float distance = Vector3.Distance(parent.transform.position, target.transform.position);
        // Already close enough: the action ends at once, without adding a chase handler or
        // starting the coroutine.
        if (distance <= TargetDistance)
        {
            callActionEnded();
            return;
        }

        animator = parent.GetComponent<Animator>();
        targetChaseHandler = parent.AddComponent<TargetChaseHandler>();
        targetChaseHandler.speed = 2.0f;
        targetChaseHandler.maxDistance = 1.0f;
        targetChaseHandler.minDistance = -1.0f;
        targetChaseHandler.timeCompensationLimit = 0.5f;
        targetChaseHandler.maxTimeCompensation = 4.0f;
        targetChaseHandler.maxAngleDelta = 45.0f;
        targetChaseHandler.minMovementTime = 0.25f;
        targetChaseHandler.requireLineOfSight = false;
        targetChaseHandler.setTarget(target);
        movementCoroutine = LevelController.Instance.StartCoroutine(actionCoroutine(parent, target));
    }

    private IEnumerator actionCoroutine(GameObject parent, GameObject target = null)
    {
        float animDampTime = 0.5f;
        float currentAnimDampTime = 0.0f;
        float startAnimValue = animator.GetFloat("WalkFrontBack");
        // start walk animation in front of danger zone
        while (true)
        {
            currentAnimDampTime = currentAnimDampTime + Time.deltaTime;
            // The clamp only caps the timer at animDampTime. Example: starting from 0.4, after
            // 0.25 s the value is 0.4 + 0.5 × 0.6 = 0.7.
            currentAnimDampTime = Mathf.Clamp(currentAnimDampTime, currentAnimDampTime, animDampTime);
            animator.SetFloat("WalkFrontBack", startAnimValue + (currentAnimDampTime / animDampTime) * (1.0f - startAnimValue));
            // Once the timer is capped, the value is set to exactly 1 and the blend ends.
            if (Mathf.Abs(animDampTime - currentAnimDampTime) < 0.0001f)
            {
                animator.SetFloat("WalkFrontBack", 1.0f);
                break;
            }

            yield return new WaitForEndOfFrame();
        }

        while (true)
        {
            float distanceToTarget = Vector3.Distance(parent.transform.position, target.transform.position);
            // This loop only waits; the chase handler does the moving.
            if (distanceToTarget <= TargetDistance)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }

        // stop walk animation beyond danger zone
        animDampTime = 0.5f;
        currentAnimDampTime = 0.0f;
        while (true)
        {
            currentAnimDampTime = currentAnimDampTime + Time.deltaTime;
            currentAnimDampTime = Mathf.Clamp(currentAnimDampTime, currentAnimDampTime, animDampTime);
            // The stop blend always runs from 1 down to 0 over 0.5 s, whatever value the animator
            // holds.
            animator.SetFloat("WalkFrontBack", 1.0f - (currentAnimDampTime / animDampTime) * 1.0f);
            if (Mathf.Abs(animDampTime - currentAnimDampTime) < 0.0001f)
            {
                animator.SetFloat("WalkFrontBack", 0.0f);
                break;
            }

            yield return new WaitForEndOfFrame();
        }

        // Removing the handler ends the chase before the action reports its end.
        Destroy(targetChaseHandler);
        callActionEnded();
    }

    public override void AnimationEvent(string param)
    {
        if (_parent != null && param == "MovementSound")
        {
            float distance = Vector3.Distance(_parent.transform.position, LevelController.Instance.player.transform.position);
            if (distance < MinimumHearableMovementDistance)
            {
                float currentTime = Time.realtimeSinceStartup;
                // Real time since startup is used, so the 0.35 s gap between steps ignores the
                // time scale.
                if (currentTime - LastStepMovementTime > MinimumTimeToNextMovementStep)
                {
                    SoundSpecs specs = ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_ULTRA_BOSS_MOVEMENT);
                    AudioSource source = specs.getSource(specs.sources[0].clip);
                    // Volume rises as the boss nears the player. At 15 units it is 0.1 + 15/30 =
                    // 0.6, and from 3 units inward it reaches the cap of 1.
                    source.volume = Mathf.Min(0.1f + (MinimumHearableMovementDistance - distance) / MinimumHearableMovementDistance, 1.0f);
                    AudioManager.Instance.playSound(specs);
                    LastStepMovementTime = currentTime;
                }
            }
        }
    }

    public override void StopAction()
    {
        if (movementCoroutine != null)
        {
            // Only when a walk was started is there a handler to remove and a coroutine to stop.
            Destroy(targetChaseHandler);
            LevelController.Instance.StopCoroutine(movementCoroutine);
        }
    }
}
