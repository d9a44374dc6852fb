/*
 * Completes once a set number of kills has happened while the objective is active. Each frame
 * Update adds the change in the session's kill total since the previous frame. Because that
 * previous total is refreshed every frame even while inactive, kills made before SetActive are not
 * counted. When the target is reached, the mission controller is notified once. DebugFinish
 * instead forces completion through an override flag.
 */
using UnityEngine;


public class ObjectiveKillCount : MonoBehaviour, IObjectiveHandler
{

    public int killCount;
    public int objectiveExp;
    public AnimationCurve expCurve;
    
    private Color _indicatorColor;
    private bool _finishedOverride;
    private bool _isActive;
    /// <summary>
    /// Set on the first frame the objective is found finished, so ObjectiveCompleted is reported
    /// only once from Update.
    /// </summary>
    private bool _finishConfirmed = false;

    private int currentKillCount;
    private int previousFrameKillCount;


    void Update()
    {
        if (_isActive && !_finishConfirmed)
        {
            int difference = GameData.Instance.getSessionKillCount() - previousFrameKillCount;
            currentKillCount += difference;

            if (IsFinished())
            {
                _finishConfirmed = true;
                MissionController.Instance.ObjectiveCompleted(this, true);
            }
        }

        previousFrameKillCount = GameData.Instance.getSessionKillCount();
    }

    public string GetName()
    {
        return "OBJECTIVE_KILL_X_ENEMIES";
    }

    public string GetLocalizedName()
    {
        string s = Localizer.text("OBJECTIVE_KILL_X_ENEMIES");
        // The localized text's "<X>" token is replaced with the required kill count.
        s = s.Replace("<X>", killCount.ToString());
        return s;
    }

    public void SetActive()
    {
        _isActive = true;
    }

    public bool IsFinished()
    {
        return _finishedOverride ? true : currentKillCount >= killCount;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public float GetProgress()
    {
        // Capped at 1. For example, 3 of 10 kills gives 0.3, and 12 of 10 gives 1.
        return Mathf.Min((float)currentKillCount / killCount,1f);
    }

    public bool IsTargetedByEnemies()
    {
        return false;
    }

    public bool HasSpawnPosition()
    {
        return false;
    }

    public Color GetColor()
    {
        return _indicatorColor;
    }

    public void SetColor(Color color)
    {
        _indicatorColor = color;
    }

    public void DebugFinish()
    {
        _finishedOverride = true;
        MissionController.Instance.ObjectiveCompleted(this, false);
    }

    public bool ShowIndicatorArrow()
    {
        return false;
    }

    public int GetObjectiveExp()
    {
        // Base experience plus the curve's value at the player's level, rounded to the nearest
        // integer.
        return objectiveExp + Mathf.RoundToInt(expCurve.Evaluate(GameData.Instance.getPlayerLevel()));
    }

    public float GetCaptureRange()
    {
        return 0;
    }

    public Vector3 GetCapturePosition()
    {
        return Vector3.zero;
    }

    public bool CanBeCreated()
    {
        return true;
    }
}
