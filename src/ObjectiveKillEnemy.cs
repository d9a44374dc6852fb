/*
 * Shared base for objectives completed by killing one enemy. A subclass must assign enemy before
 * calling SetActive. SetActive then moves the enemy to the objective's position, registers for its
 * death and reparents the objective under it, so the capture position follows the enemy. On death,
 * enemyKilled removes any BossBehaviour, moves the objective back under the mission controller and
 * reports completion. Progress is the share of the enemy's health already lost.
 */
using UnityEngine;

public abstract class ObjectiveKillEnemy : MonoBehaviour, IObjectiveHandler
{
    public string ObjectiveName;
    
    public int objectiveExp;
    public AnimationCurve expCurve;

    public int objectiveRankPoints;

    private Color indicatorColor;
    /// <summary>
    /// Assigned by subclasses before SetActive. It is read again on death to strip boss behaviour.
    /// </summary>
    protected GameObject enemy;
    private HealthHandler _enemyHealthHandler;
    
    private bool _isActive;
    private bool _enemyKilled;
    
  

    private void enemyKilled()
    {
        BossBehaviour bossBehaviour = enemy.GetComponent<BossBehaviour>();
        if (bossBehaviour)
        {
            Destroy(bossBehaviour);
        }


        _enemyKilled = true;
        // Detaches the objective from the enemy it was parented to in SetActive.
        transform.SetParent(MissionController.Instance.gameObject.transform);
        _enemyHealthHandler = null;
        MissionController.Instance.ObjectiveCompleted(this, false);
    }

    public bool isFailed()
    {
        return false;
    }

    public string GetName()
    {
        return ObjectiveName;
    }

    public string GetLocalizedName()
    {
        return Localizer.text(ObjectiveName);
    }

    public virtual void SetActive()
    {
        enemy.transform.position = transform.position;
        _enemyHealthHandler = enemy.GetComponent<HealthHandler>();
        _enemyHealthHandler.addOnDeathCallback(enemyKilled);
       
        _isActive = true;

        transform.SetParent(enemy.transform);
    }

    public bool IsFinished()
    {
        // A recorded kill wins. Otherwise the live health handler is asked, and before activation
        // the answer is false.
        if (_enemyKilled)
            return true;
        
        if(_isActive && _enemyHealthHandler)
            return _enemyHealthHandler.isDead();

        return false;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public float GetProgress()
    {
        if (_enemyKilled)
            return 1;
        
        if (_enemyHealthHandler == null)
            return 0;
        // Health left at 40 percent gives a progress of 0.6.
        return 1 - _enemyHealthHandler.getHealthPercentage();
    }

    public bool IsTargetedByEnemies()
    {
        return false;
    }

    public bool HasSpawnPosition()
    {
        return true;
    }

    public Color GetColor()
    {
        return indicatorColor;
    }

    public void SetColor(Color color)
    {
        indicatorColor = color;
    }

    public void DebugFinish()
    {
        _enemyKilled = true;

        if (_enemyHealthHandler != null)
        {
            // Zeroes the enemy's health as well as marking the kill, so the enemy itself is also
            // brought down.
            _enemyHealthHandler.setHealth(0);
        }
        MissionController.Instance.ObjectiveCompleted(this, false);
    }

    public bool ShowIndicatorArrow()
    {
        return true;
    }

    public int GetObjectiveExp()
    {
        return objectiveExp +  Mathf.RoundToInt(expCurve.Evaluate(GameData.Instance.getPlayerLevel())); 
    }

    public float GetCaptureRange()
    {
        return 3;
    }

    public Vector3 GetCapturePosition()
    {
        // Follows the enemy while the objective is parented to it.
        return transform.position;
    }

    public bool CanBeCreated()
    {
        return true;
    }
}
