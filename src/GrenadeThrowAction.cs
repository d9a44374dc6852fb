/*
 * Throws NumberOfThrows timed grenades at random points around the target, one every ThrowInterval
 * seconds, then ends the action. Each grenade is taken from the pool, credited to the parent, and
 * launched from 3 units above the parent with its collider off. A separate coroutine turns the
 * collider back on 0.5 s later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewBossAction", menuName = "Config/BossActions/GrenadeThrowAction")]
public class GrenadeThrowAction : BossAction
{
    public int NumberOfThrows = 3;
    public float ThrowInterval = 1.0f;//time between throws

    /// <summary>
    /// Private, so the pool id is fixed rather than set per asset.
    /// </summary>
    private PoolIds ProjectileId = PoolIds.POOLED_TIMED_GRENADE;


    private Coroutine grenadeThrowCoroutine;
    public override void Initialize()
    {
        createPool(ProjectileId);
    }

    public override void StartAction(GameObject parent, GameObject target = null)
    {
        grenadeThrowCoroutine = LevelController.Instance.StartCoroutine(actionCoroutine(parent, target));
    }

    private IEnumerator actionCoroutine(GameObject parent, GameObject target = null)
    {

        int throwIndex = 0;
        while (throwIndex < NumberOfThrows)
        {
            GameObject grenade = ListConfig<PoolSpecs, PoolIds>.getFromPool(ProjectileId);
            SelfExploder selfExploder = grenade.GetComponent<SelfExploder>();
            if (selfExploder)
            {
                selfExploder.assignOwner(parent);
            }
            grenade.transform.position = parent.transform.position + Vector3.up * 3.0f;
            Collider coll = grenade.GetComponent<Collider>();
            coll.enabled = false;



            // A random direction scaled to 6 and then flattened, so the landing point is off the
            // target horizontally by up to 6 units.
            Vector3 deviation = Random.onUnitSphere * 6.0f;
            deviation.y = 0;
            Vector3 grenadeTarget = target.transform.position + deviation;

            grenade.GetComponent<PhysicsLauncher>().setTarget(grenadeTarget);
            // Started separately from the throw coroutine, so StopAction does not stop it and the
            // collider still comes back on.
            LevelController.Instance.StartCoroutine(enableCollider(coll));
            // The wait also follows the last throw, so the action lasts NumberOfThrows times
            // ThrowInterval.
            yield return new WaitForSeconds(ThrowInterval);
            throwIndex++;
        }
        
        callActionEnded();
    }

    private IEnumerator enableCollider(Collider coll)
    {
        yield return new WaitForSeconds(0.5f);
        coll.enabled = true;
    }

    public override void AnimationEvent(string param)
    {
    }

    public override void StopAction()
    {
        if (grenadeThrowCoroutine != null)
        {
            LevelController.Instance.StopCoroutine(grenadeThrowCoroutine);
        }
    }
}
