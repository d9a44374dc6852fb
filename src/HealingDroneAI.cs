/*
 * Drone that follows a target and heals it. SetTarget must be called before the first LateUpdate,
 * because a null target makes the drone kill itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HealingDroneAI : MonoBehaviour
{
    private HealthHandler healingTarget = null;
    public Transform particlesTransform = null;

    public void SetTarget(GameObject target)
    {
        healingTarget = target.GetComponent<HealthHandler>();
        GetComponent<TargetChaseHandler>().setTarget(target);
        StartCoroutine(healingCoroutine());
    }

    IEnumerator healingCoroutine()
    {
        while (true)
        {
            // Negative damage of the heal type, applied every half second for as long as the
            // coroutine runs; each SetTarget call starts another loop.
            healingTarget.getHit(Vector3.zero, -5, DamageType.TYPE_HEAL);
            yield return new WaitForSeconds(0.5f);
        }
    }

    protected virtual void LateUpdate()
    {
        if (healingTarget != null)
        {
            particlesTransform.LookAt(healingTarget.transform);
        }
        else
        {
            GetComponent<HealthHandler>().kill();
        }
    }
}
