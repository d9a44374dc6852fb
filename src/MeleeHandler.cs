/*
 * This melee attack handler logs an error when it is given non-melee specs, and it forces
 * maxAngleDelta to -1 whenever the inspector validates it.
 */
using UnityEngine;

public class MeleeHandler : AttackHandler
{
    protected override void Start()
    {
        base.Start();
        if (!_specs.isMeleeAttack)
            Debug.LogError("Assigned a ranged attack for a melee attack handler!");
    }

    protected override void Update()
    {
        base.Update();
    }

    private void OnValidate()
    {
        maxAngleDelta = -1f;
    }
}
