using UnityEngine;
using Util;

/// <summary>
/// This handler tells the mission handler to complete the level as soon as the player enters a certain area, e.g. returning to the beacon
/// 
/// This objective is often used together with another objective which are completed prior to so that the level does not complete immediately at the start of the level
/// </summary>
public class ObjectiveReachTarget:MonoBehaviour,IObjectiveHandler {
    private Color _objectiveColor;
    private bool _isActive;

    private Transform _targetTransform;
    private bool _isFinished;
    private Transform _playerTransform;

    private float _completionDistance;

    public int objectiveExp;
    public AnimationCurve expCurve;

    #region Unity functions
    protected virtual void Start() {
        // Beacon and player are looked up once here, so the distance check keeps following these
        // two transforms even if the level later swaps them.
        _targetTransform=LevelController.Instance.playerBeacon.transform;
        _playerTransform=LevelController.Instance.player.transform;

        _completionDistance=0.5f;
    }

    protected virtual void Update() {
        // Nothing happens until SetActive is called, so standing at the beacon before this
        // objective is activated never completes it.
        if (_isActive&&!_isFinished) {
            if (Vector3.Distance(_playerTransform.position,_targetTransform.position)<_completionDistance) {

                // Set before reporting so later frames inside the radius cannot report completion
                // a second time.
                _isFinished=true;
                MissionController.Instance.ObjectiveCompleted(this,false);
            }
        }
    }
    #endregion

    #region IObjectiveHandler
    public string GetName() {
        return "OBJECTIVE_RETURN_TO_BEACON";
    }

    public string GetLocalizedName() {
        return Localizer.text("OBJECTIVE_RETURN_TO_BEACON");
    }

    public void SetActive() {
        // Leaving the beacon is only allowed once this objective is active.
        LevelController.Instance.playerBeacon.setAllowLeaving(true);

        _isActive=true;
    }

    public bool IsFinished() {
        return _isFinished;
    }

    public bool IsActive() {
        return _isActive;
    }

    /// <summary>
    /// Progress is all-or-nothing here, always 0 until the player arrives.
    /// </summary>
    public float GetProgress() {
        return 0;
    }

    public bool IsTargetedByEnemies() {
        return false;
    }

    public bool HasSpawnPosition() {
        return false;
    }

    public Color GetColor() {
        return _objectiveColor;
    }

    public void SetColor(Color color) {
        _objectiveColor=color;
    }

    public void DebugFinish() {
        _isFinished=true;
        MissionController.Instance.ObjectiveCompleted(this,false);
    }

    public bool ShowIndicatorArrow() {
        return true;
    }

    public int GetObjectiveExp() {
        // Base exp plus the curve sampled at the player's level, rounded; e.g. 100 with a curve
        // value of 12.4 gives 112.
        return objectiveExp+Mathf.RoundToInt(expCurve.Evaluate(GameData.Instance.getPlayerLevel()));
    }

    public float GetCaptureRange() {
        return 1f;
    }

    public Vector3 GetCapturePosition() {
        return transform.position;
    }
    #endregion

    public bool CanBeCreated() {
        return true;
    }
}
