/*
 * Telegraphs and then detonates a ground strike at the target's position. StartAction builds two
 * line renderers from the prefab: a beam from the caster to a ground point, and a ring around that
 * point. It then hands the rest to a coroutine run on LevelController, because this asset-based
 * action has no scene object of its own. The coroutine thickens the beam and widens the ring over
 * ExpandingDuration. It then swaps both for a pooled explosion and damages friendly health
 * handlers within EndRadius.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewBossAction", menuName = "Config/BossActions/LaserAttackAction")]
public class LaserAttackAction : BossAction
{
    public PoolIds ProjectileId = PoolIds.POOLED_SCALEABLE_EXPLOSION;
    public GameObject LineRendererPrefab;
    public Material LineRendererMaterial;
    public Color LineColor;
    public float ExpandingDuration;
    public float EndRadius;
    public float Damage;
    private GameObject laserGameObject;
    private GameObject circleGameObject;
    private LineRenderer laserLineRenderer;
    private LineRenderer circleLineRenderer;
    private Vector3 radiusPosition;
    private Coroutine coroutine;

    public override void Initialize()
    {
        createPool(ProjectileId);
    }

    public override void StartAction(GameObject parent, GameObject target = null)
    {
        // With no target, the strike lands under the caster itself.
        target = target == null ? parent : target;
        radiusPosition = target.transform.position;
        // The strike point is fixed here at a ground height of 0.1, so later movement of the
        // target does not shift it.
        radiusPosition.y = 0.1f;
        laserGameObject = Instantiate(LineRendererPrefab);
        laserLineRenderer = laserGameObject.GetComponent<LineRenderer>();
        laserLineRenderer.startColor = LineColor;
        laserLineRenderer.endColor = LineColor;
        // The beam starts 2 units out from the caster, toward the strike point, rather than at its
        // centre.
        laserLineRenderer.SetPosition(0, parent.transform.position + (radiusPosition - parent.transform.position).normalized * 2.0f);
        laserLineRenderer.SetPosition(1, new Vector3(target.transform.position.x, 0.1f, target.transform.position.z));
        laserLineRenderer.numPositions = 2;
        circleGameObject = Instantiate(LineRendererPrefab);

        circleLineRenderer = circleGameObject.GetComponent<LineRenderer>();
        circleLineRenderer.startColor = LineColor;
        circleLineRenderer.endColor = LineColor;
        coroutine = LevelController.Instance.StartCoroutine(startLaserAttack(parent, target));
    }

    private IEnumerator startLaserAttack(GameObject parent, GameObject target)
    {
        float _startTimestamp = Time.time;
        circleLineRenderer.numPositions = 32;

        while ((Time.time - _startTimestamp) <= ExpandingDuration)
        {
            // progress runs from 0 to about 1. With ExpandingDuration 2, after 1 s it is 0.5,
            // which gives a beam width of 0.05 and a ring radius of half EndRadius.
            float progress = (Time.time - _startTimestamp) / ExpandingDuration;
            // The start point is recomputed each frame, so the beam follows the caster while the
            // strike point stays put.
            laserLineRenderer.SetPosition(0, parent.transform.position + (radiusPosition - parent.transform.position).normalized * 2.0f);
            float lineWidth = progress * 0.1f;
            laserLineRenderer.endWidth = laserLineRenderer.startWidth = lineWidth;
            circleLineRenderer.SetPositions(Utils.getCirclePoints(radiusPosition, Mathf.Lerp(0.0f, EndRadius, progress), 31));
            yield return null;
        }

        Destroy(circleGameObject);
        Destroy(laserGameObject);

        GameObject explosion = ListConfig<PoolSpecs, PoolIds>.getFromPool(ProjectileId);
        explosion.transform.position = radiusPosition;
        // The explosion visual is scaled to 1.5 times EndRadius, so EndRadius 4 gives a scale of
        // 6. The damage area uses EndRadius itself.
        explosion.transform.localScale = Vector3.one * EndRadius * 1.5f;

        List<ObjectInfo> objs = LevelInfo.Instance.getObjectsInArea(explosion.transform.position, EndRadius);

        for (int i = 0; i < objs.Count; i++)
        {
            if (objs[i].healthHandler)
            {
                // Only friendly health handlers take Damage; anything else in the area is left
                // alone.
                if (objs[i].healthHandler.type == HealthType.TYPE_FRIENDLY)
                {
                    objs[i].healthHandler.getHit(1000.0f * Vector3.one, Damage, DamageType.TYPE_DEFAULT, parent);
                }
            }
        }

        coroutine = null;
        callActionEnded();
    }

    public override void AnimationEvent(string param)
    {
        
    }

    public override void StopAction()
    {
        if (coroutine != null)
        {
            LevelController.Instance.StopCoroutine(coroutine);
        }

        // Unity objects test false once destroyed, so after a normal finish these checks skip the
        // renderers the coroutine already removed.
        if (circleGameObject)
        {
            Destroy(circleGameObject);
        }

        if (laserGameObject)
        {
            Destroy(laserGameObject);
        }
    }

}
