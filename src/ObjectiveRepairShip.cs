/*
 * Tracks a set of child ship parts and completes the objective once every part reports itself
 * repaired. Awake gathers the parts, subscribes to each part's repair event and keeps the enemy
 * spawner off; SetActive then activates the parts and shows the capture text. While active, Update
 * averages part progress and switches the spawner on the first time that average rises above zero.
 * Each repair event runs a completion check, which starts a coroutine that notifies the mission
 * controller, disables the listed colliders, triggers the ship animation and later hides the
 * destroyable object.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// The objective ship repair handler shows all the parts of the broken ship, players have to go to all of them in order to complete the level.
/// 
/// </summary>
public class ObjectiveRepairShip:MonoBehaviour,IObjectiveHandler {
    public GameObject objectToDestroy;

    public int objectiveExp;
    public AnimationCurve expCurve;

    public Collider[] collidersDisabledOnComplete;

    [Header("Names")]
    public string ObjectiveName;
    public string captureText;
    public string capturingText;

    private EnemySpawner _spawner;
    private bool _spawnerActivated;

    private ObjectiveCircle _objectiveCircle;

    private bool _isActive;
    private bool shipCanFly;
    private bool _objectiveComplete;
    private Color _indicatorColor;
    private float _captureTimeAdjusted;
    private Hashtable _scaleArgs;


    IngameTextHandler _ingameText;
    private string _textCapture;
    private string _textCapturing;

    private ShipPart[] shipParts;

    private bool _isFinished;
    #region Unity functions
    void Awake() {

        _ingameText=GetComponent<IngameTextHandler>();
        _textCapture=Localizer.text(captureText);
        _textCapturing=Localizer.text(capturingText);


        // Parts are gathered once here, so parts added later are not tracked or subscribed.
        shipParts=GetComponentsInChildren<ShipPart>();
        foreach (ShipPart sp in shipParts) {
            sp.OnPartRepaired+=PartRepaired;
        }

        _objectiveCircle=GetComponentInChildren<ObjectiveCircle>();
        _objectiveCircle.gameObject.SetActive(false);

        _scaleArgs=new Hashtable() {
            {"easeType",iTween.EaseType.spring},
            {"y",2f},
            {"time",0.5f},
            {"islocal",true}
        };

        _spawner=GetComponent<EnemySpawner>();
        _spawner.setActive(false);
        _spawnerActivated=false;
    }

    void Start() {
        for (int i=0;i<shipParts.Length;i++) {
            shipParts[i].SetColor(GetColor());
        }
    }

    void Update() {
        if (_isActive) {
            float progress = 0;
            // With no parts the average is never computed, so the spawner stays off.
            if (shipParts.Length>0) {

                for (int i=0;i<shipParts.Length;i++) {
                    progress+=shipParts[i].GetProgress();
                }
                progress/=shipParts.Length;

                // _spawnerActivated makes this run only once; e.g. three parts at 0, 0.3, 0
                // average 0.1 and start the spawner.
                if (progress>0&&!_spawnerActivated) {
                    _spawnerActivated=true;
                    _spawner.setActive(true);
                }

            }
        }
    }


    #endregion

    private IEnumerator hideProgress() {
        yield return new WaitForSeconds(1f);
        _ingameText.hideText();
    }

    /// <summary>
    /// Sets _objectiveComplete first so a second repair event cannot start this coroutine again.
    /// </summary>
    private IEnumerator missionCompleted() {
        _objectiveComplete=true;

        _ingameText.showText(Localizer.text("OBJECTIVE_COMPLETE"),2f);
        _isFinished=true;
        // Passes true, unlike DebugFinish, which passes false.
        MissionController.Instance.ObjectiveCompleted(this,true);
        disableColliders();
        // After 1.5 seconds the animation starts; the object is hidden 3 seconds after that, about
        // 4.5 seconds after completion.
        yield return new WaitForSeconds(1.5f);
        playFlightAnimationAndHideModel();
    }   

    private void playFlightAnimationAndHideModel() {
        Animator a = GetComponentInChildren<Animator>();
        if (a) {
            a.SetBool("isCompleted",true);
        }

        if (objectToDestroy) {
            StartCoroutine(delayedDestroy());
        }
    }

    private void hideUIWhenMissionComplete() {
        StartCoroutine(hideProgress());
    }
    private void disableColliders() {
        for (int i=0;i<collidersDisabledOnComplete.Length;i++) {
            collidersDisabledOnComplete[i].enabled=false;
        }
    }

    private void checkShipRepaired() {
        // shipCanFly guards against repeated repair events after all parts are done.
        if (isShipRepaired()&&!shipCanFly) {
            shipCanFly=true;

            if (!_objectiveComplete) {
                StartCoroutine(missionCompleted());
            }
        }
    }

    IEnumerator delayedDestroy() {
        yield return new WaitForSeconds(3f);
        objectToDestroy.SetActive(false);
    }

    public void PartRepaired() {
        checkShipRepaired();
    }

    #region IObjectiveHandler functions

    public string GetName() {
        return ObjectiveName;
    }

    public string GetLocalizedName() {
        return Localizer.text(ObjectiveName);
    }

    public void SetActive() {
        for(int i = 0; i < shipParts.Length; ++i)
        {
            shipParts[i].SetActive();
        }

        // A duration of 0 is passed, so no timed hide is requested here.
        _ingameText.showText(_textCapture,0);

        _isActive=true;
    }

    public bool IsFinished() {
        return _isFinished;
    }

    public bool IsActive() {
        return _isActive;
    }

    /// <summary>
    /// Each part's progress is divided by 3 before summing; e.g. parts at 1, 0.5 and 0 give 0.5.
    /// </summary>
    public float GetProgress() {
        float result = 0;
        for (int i=0;i<shipParts.Length;i++) {
            result+=(shipParts[i].GetProgress()/3);
        }
        return result;
    }

    public bool IsTargetedByEnemies() {
        return false;
    }

    public bool HasSpawnPosition() {
        return true;
    }

    public Color GetColor() {
        return _indicatorColor;
    }

    public void SetColor(Color color) {
        _indicatorColor=color;
        _objectiveCircle.SetActiveColor(color);

        for (int i=0;i<shipParts.Length;i++) {
            shipParts[i].SetColor(color);
        }
    }


    #endregion

    private bool isShipRepaired() {
        // True when no part is incomplete, including when there are no parts at all.
        return getNumberOfPartsToRepair()==0;
    }

    private int getNumberOfPartsToRepair() {
        int result = 0;
        for (int i=0;i<shipParts.Length;i++) {
            if (!shipParts[i].IsCompleted()) {
                result++;
            }
        }
        return result;
    }


    public void DebugFinish() {
        _isFinished=true;
        MissionController.Instance.ObjectiveCompleted(this,false);
    }

    public bool ShowIndicatorArrow() {
        return true;
    }

    public int GetObjectiveExp() {
        return objectiveExp+Mathf.RoundToInt(expCurve.Evaluate(GameData.Instance.getPlayerLevel()));
    }

    /// <summary>
    /// Uses the first incomplete part in array order, so the reported range moves to the next part
    /// as each is repaired; e.g. a part circle of radius 4 gives 3. Once all are done it falls back
    /// to this object's own circle.
    /// </summary>
    public float GetCaptureRange() {
        for (int i=0;i<shipParts.Length;i++) {
            if (!shipParts[i].IsCompleted()) {
                return shipParts[i].objectiveCircle.Radius-1f;
            }
        }

        return _objectiveCircle.Radius-1f;
    }

    /// <summary>
    /// Same first-incomplete-part order as GetCaptureRange, so position and range always refer to
    /// the same circle.
    /// </summary>
    public Vector3 GetCapturePosition() {
        for (int i=0;i<shipParts.Length;i++) {
            if (!shipParts[i].IsCompleted()) {
                return shipParts[i].objectiveCircle.transform.position;
            }
        }

        return _objectiveCircle.transform.position;
    }

    public bool CanBeCreated() {
        return true;
    }
}
