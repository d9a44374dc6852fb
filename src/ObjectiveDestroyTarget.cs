/*
 * Wraps a HealthHandler as a destroy target: progress is the fraction of health lost, the target
 * counts as finished when the handler reports dead, and complete forces health to zero.
 */
using UnityEngine;

[RequireComponent(typeof(HealthHandler))]
public class ObjectiveDestroyTarget : MonoBehaviour
{
    private HealthHandler _healthHandler;

    private void Start()
    {
        _healthHandler = GetComponent<HealthHandler>();
    }

    public void complete()
    {
        _healthHandler.setHealth(0.0f);
    }

    public bool isFinished()
    {
        // Fetches the handler lazily in case this is called before Start has run.
        if (_healthHandler == null)
        {
            _healthHandler = GetComponent<HealthHandler>();
        }
        return _healthHandler.isDead();
    }

    public float getProgress()
    {
        return (1.0f - _healthHandler.getHealthPercentage());
    }

    public bool isFailed()
    {
        return false;
    }

    public bool shouldTarget()
    {
        return false;
    }

    public GameObject getGameObject()
    {
        return this.gameObject;
    }
}
