/*
 * A boss attack that throws a fan of hooks and, when one grabs the player, pulls the player along
 * the hook while player controls are locked. installAndStartHooks configures pooled hooks and
 * starts them spreading. A grab starts playerGrabbedEffect, which runs until the hook's line
 * renderer object is deactivated. The action itself ends after SpreadDuration plus ShrinkDuration,
 * whether or not anything was grabbed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "NewBossAction", menuName = "Config/BossActions/HookAction")]
public class HookAction : BossAction
{
    public GameObject Hook;
    [Header("Hook length and speed settings")]
    [Tooltip("This means how long should hook be at the end of spreading.")]
    [Range(10f, 50f)]
    public float SpreadDistance = 20f;
    [Tooltip("This shouldn't be higher than the SpreadDistance. This means how far from the begining grabbing shrinking end.")]
    [Range(0f, 50f)]
    public float GrabDistance;
    [Tooltip("This means how fast hook should spread out to the given spread distance.")]
    [Range(0.01f, 3.0f)]
    public float SpreadDuration = 0.5f;
    [Tooltip("This means how fast hook should shrink to the end of shrinking position. This position is relative to Grab Distance.")]
    [Range(0.1f, 3f)]
    public float ShrinkDuration = 0.5f;
    public int HooksCount;
    public float AngularSpread = 10.0f;
    public PoolIds ProjectileId = PoolIds.POOLED_HOOK;

    private void installAndStartHooks(GameObject parent, GameObject target)
    {
        // The direction is flattened and normalized so the hooks spread level with the ground.
        Vector3 direction = (target.transform.position - parent.transform.position);
        direction.y = 0;
        direction.Normalize();
                
        for (int i = 0; i < HooksCount; i++)
        {
            GameObject projectile = ListConfig<PoolSpecs,PoolIds>.getFromPool(ProjectileId);
            // Count 3 with spread 10 sends hooks at -10, 0 and 10 degrees around the direction to
            // the target.
            float angle = i * AngularSpread - (HooksCount - 1) * AngularSpread * 0.5f;
            Vector3 hookDirection = Quaternion.AngleAxis(angle, Vector3.up) * direction;
            HookMovement hookMovement = projectile.GetComponentInChildren<HookMovement>();

            hookMovement.SetSpreadingDistance(SpreadDistance);
            hookMovement.SetSpreadingDuration(SpreadDuration);
            hookMovement.SetShrinkingDuration(ShrinkDuration);
            hookMovement.SetGrabDistance(GrabDistance);
            hookMovement.StartSpreading(parent, hookDirection);
            // The handler clears the hook's grab callback after the first grab, so the same hook
            // does not start a second pull coroutine.
            hookMovement.OnPlayerGrab += (LineRenderer renderer) =>
            {
                LevelController.Instance.StartCoroutine(playerGrabbedEffect(renderer, target, parent));
                hookMovement.OnPlayerGrab = null;
            };
        }
    }

    public override void Initialize()
    {
        createPool(ProjectileId);
    }

    public override void StartAction(GameObject parent, GameObject target = null)
    {
        // Without a target the parent itself is used as the target.
        target = (target == null ? parent : target);
        installAndStartHooks(parent, target);
        LevelController.Instance.StartCoroutine(endAction());
    }

    private IEnumerator endAction()
    {
        yield return new WaitForSeconds(SpreadDuration + ShrinkDuration);
        callActionEnded();
    }

    private IEnumerator playerGrabbedEffect(LineRenderer renderer, GameObject target, GameObject parent)
    {
        Rigidbody rigidbody = target.GetComponent<Rigidbody>();
        // Finds the attack button and the skill slots under ActionButtons by scene name and
        // disables them for the duration of the pull.
        Button attackButton = GameObject.Find("AttackButton").GetComponent<Button>();
        GameObject actionButtonsContainer = GameObject.Find("ActionButtons");
        List<SkillSlot> skillSlots = new List<SkillSlot>();
        for (int i = 0; i < actionButtonsContainer.transform.childCount; i++)
        {
            SkillSlot skillSlot = actionButtonsContainer.transform.GetChild(i).GetComponent<SkillSlot>();
            if (skillSlot)
            {
                skillSlots.Add(skillSlot);
            }
        }
        for (int i = 0; i < skillSlots.Count; i++)
        {
            skillSlots[i].setButtonInteractable(false);
        }
        attackButton.interactable = false;

        while (renderer.gameObject.activeSelf)
        {
            if(renderer.numPositions > 0)
            {
                Vector3 dragTarget = renderer.transform.TransformPoint(renderer.GetPosition(renderer.numPositions - 1));
                // Moves toward the world position of the line's last point by a factor that grows
                // with distance. At 60 fps and 3 units away the factor is about 0.25, a quarter of
                // the way per frame. Height is kept, so the player is pulled only horizontally.
                Vector3 newPositon = Vector3.Lerp(rigidbody.position, dragTarget, Time.deltaTime * Vector3.Distance(rigidbody.position, dragTarget) * 5);
                newPositon.y = rigidbody.position.y;
                rigidbody.MovePosition(newPositon);
            }
            
            yield return null;
        }
        // Controls are re-enabled once the hook's line object is inactive.
        attackButton.interactable = true;
        for (int i = 0; i < skillSlots.Count; i++)
        {
            skillSlots[i].setButtonInteractable(true);
        }
    }

    public override void AnimationEvent(string param)
    {
    }

    public override void StopAction()
    {
    }
}
