/*
 * Tracks an objective that completes once the player has made a set number of kills after the
 * objective was activated. Update adds each frame's increase in the session kill count while the
 * objective is active. It reports completion to MissionController once, and only while the player
 * object exists with health above zero. The remaining members answer the objective interface, with
 * no arrow, spawn point or capture area.
 */
using UnityEngine;
using System;

public class ObjectiveBaseKillCount : MonoBehaviour, IObjectiveHandler {
    public int killCount;
    public int objectiveExp;
    public AnimationCurve expCurve;
    
	private Color _indicatorColor;
	private bool _finishedOverride;
    private bool _isActive = false;
	private bool _finishConfirmed;

    private int currentKillCount;

    private int previousFrameKillCount;

    private GameObject PlayerObject;

    void Update()
    {
        if(PlayerObject == null)
        {
            // Looked up by name every frame until a "Player" object exists.
            PlayerObject = GameObject.Find("Player");
        }

        if (_isActive && !_finishConfirmed)
        {
            // Counts only the change since the previous frame, so kills made before SetActive are
            // ignored.
            int differenceInKillAmount = GameData.Instance.getSessionKillCount() - previousFrameKillCount;
            currentKillCount += differenceInKillAmount;
            if (IsFinished() && PlayerObject != null && PlayerObject.GetComponent<HealthHandler>().getHealth() > 0)
            {
                // Latched so ObjectiveCompleted is reported once.
                _finishConfirmed = true;
                MissionController.Instance.ObjectiveCompleted(this, false);
            }
        }

        // Updated every frame, even when inactive, to keep the baseline current for the difference
        // above.
        previousFrameKillCount = GameData.Instance.getSessionKillCount();
    }

    public string GetName()
    {
        return "OBJECTIVE_BASE_KILL_X_ENEMIES";
    }

    public string GetLocalizedName()
    {
        string name = Localizer.text("OBJECTIVE_KILL_X_ENEMIES");
        name = name.Replace("<X>", killCount.ToString());
        return name;
    }

    public void SetActive()
    {
        _isActive = true;
    }

    public bool IsFinished()
    {
        // True once the count reaches killCount, or after DebugFinish.
        return _finishedOverride || !(currentKillCount < killCount);
    }

    public bool IsActive()
    {
		return this._isActive;
    }

    public float GetProgress()
    {
        // Clamped at 1; for example, 4 of 10 kills gives 0.4, and 12 of 10 gives 1.
        return Mathf.Min((float)currentKillCount / (float)killCount,1);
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
        // The curve is sampled at the player level and rounded; for example, a base of 50 plus
        // 12.6 from the curve gives 63.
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

    public void Reset()
    {
        // Clears the count and the completion latch, but leaves activation and the debug override
        // as they were.
        _finishConfirmed = false;
        currentKillCount = 0;
    }

    public bool CanBeCreated()
    {
        return true;
    }
}
