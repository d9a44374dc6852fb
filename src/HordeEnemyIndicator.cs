/*
 * Points an objective arrow at the closest hostile during horde sessions, hiding it when that
 * hostile is nearer than enemyMinDistance or none exists. The target is refreshed every 0.5 s, or
 * at once when the current one is gone or dead.
 */
using UnityEngine;

public class HordeEnemyIndicator : MonoBehaviour
{
    public ObjectiveArrow arrow;
    public Color arrowColor;
    public float enemyMinDistance = 12f;

    private float _findNextTargetTimestamp;

    private void Awake()
    {
        if (!GameData.Instance.isHordeSession())
        {
            // Removes only this component, not its GameObject.
            Destroy(this);
        }
    }

    void Start () 
    {
        arrow.SetColor(arrowColor);
    }
    	
	void Update ()
	{
        if (Time.time >= _findNextTargetTimestamp || !hasValidTarget())
        {
            _findNextTargetTimestamp = Time.time + 0.5f;
            findNewTarget();
        }
    }

    bool hasValidTarget()
    {
        var target = arrow.getTargetObjective();

        if (target == null)
        {
            return false;
        }

        var targetHealthHandler = target.gameObject.GetComponent<HealthHandler>();

        return !(targetHealthHandler == null || targetHealthHandler.isDead());
    }

    void findNewTarget()
    {
        var levelInfo = LevelInfo.Instance;
        var closestHostile = levelInfo.findClosestPriorityAdjusted(transform.position, false, HealthType.TYPE_HOSTILE, 99999f);

        if (closestHostile)
        {
            // Compares squared distances, so the default 12 is checked as 144.
            var distanceToTarget = (closestHostile.transform.position - transform.position).sqrMagnitude;

            if (distanceToTarget >= enemyMinDistance * enemyMinDistance)
            {
                arrow.setTargetObjective(closestHostile.transform);
                arrow.gameObject.SetActive(true);
            }
            else
            {
                arrow.gameObject.SetActive(false);
            }
        }
        else
        {
            arrow.gameObject.SetActive(false);
        }
    }
}
