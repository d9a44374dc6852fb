using System;
using UnityEngine;

/// <summary>
/// Base of the boss and elite actions. BossBehaviour starts one action at a time and waits for
/// ActionEnded before it picks the next one; the actions run their coroutines on LevelController.
/// </summary>
public abstract class BossAction : ScriptableObject
{
    public event Action ActionEnded;

    public abstract void Initialize();

    public abstract void StartAction(GameObject parent, GameObject target = null);

    public abstract void AnimationEvent(string param);

    public abstract void StopAction();

    /// <summary>
    /// Fills the pool of the given projectile or effect once; later calls find it already there.
    /// </summary>
    protected void createPool(PoolIds poolId)
    {
        if (poolId == PoolIds.POOLED_UNNASSIGNED)
        {
            return;
        }

        PoolSpecs specs = ListConfig<PoolSpecs, PoolIds>.getSpecs(poolId);
        if (specs != null && !ListConfig<PoolSpecs, PoolIds>.PoolExists(specs))
        {
            specs.poolSize = specs.initialPoolSize;
            ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(specs);
        }
    }

    protected void callActionEnded()
    {
        if (ActionEnded != null)
        {
            ActionEnded();
        }
    }

    /// <summary>
    /// Signed angle in degrees on the ground plane from the parent's facing to the target: positive
    /// when the target is to the right, so rotating by it around Vector3.up faces the target.
    /// Without a target the angle is 0.
    /// </summary>
    protected float getParentTargetAngle(GameObject parent, GameObject target)
    {
        if (target == null)
        {
            return 0f;
        }

        Vector3 forward = parent.transform.forward;
        forward.y = 0f;
        Vector3 toTarget = target.transform.position - parent.transform.position;
        toTarget.y = 0f;
        return Vector3.SignedAngle(forward, toTarget, Vector3.up);
    }
}
