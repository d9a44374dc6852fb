/*
 * Runs a capture-zone objective. After SetActive, Update accumulates _activeTime while the player
 * is inside the ObjectiveCircle and drives the EnemySpawner and a looped sound during capture;
 * progress may drain when the player leaves. Progress is always _activeTime over the
 * skill-adjusted capture time, so IsFinished, the fill image and DebugFinish all work through that
 * one ratio. Once it reaches 1, missionComplete runs a single time, guarded by _finishedPlayed. It
 * notifies MissionController and onObjectiveCompleted listeners, then disables colliders, flags
 * animators and optionally hides the capture model.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveCaptureArea : MonoBehaviour, IObjectiveHandler {

    public float captureTimeSeconds;

    public int objectiveExp;

    public AnimationCurve expCurve;

    [Header("UI")]
    public Image questProgress;
    public Image progressBase;

    [Header("Models and animations")]
    public GameObject captureGameObject;

    public bool decreaseProgressWhenLeavingCaptureArea = true;
    public bool destroyAfterDelay;
    public Collider[] collidersDisabledOnComplete;

    [Header("Missions texts")]
    public string ObjectiveName;
    public string captureText;
    public string capturingText;

    public AudioSource LoopedSoundAudioSource;
    public AudioSource CompleteSoundAudioSource;

    private float _activeTime;
    private float _captureTimeAdjusted;

    private EnemySpawner _spawner;

    private bool _finishedPlayed;
    private ObjectiveCircle _objectiveCircle;

    private bool _isActive;

    private Color _indicatorColor;

    /// <summary>
    /// These are iTween options shared by the completion pop and the later hide; hideProgress
    /// rewrites their y from 2 to 0.
    /// </summary>
    private Hashtable _scaleArgs;

    private IngameTextHandler _ingameText;
    private string _textCapture;
    private string _textCapturing;

    private Animator[] animators;

    public delegate void objCompletedDel();
    public event objCompletedDel onObjectiveCompleted;

    private void Awake() {
        // The skill value is read as a percent: 25 turns a 12 second capture time into 9 seconds,
        // and zero or less keeps the inspector value.
        _captureTimeAdjusted = captureTimeSeconds;

        float speedSkillValue = GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveFasterObjectiveCompletion.Id) / 100f;
        if (speedSkillValue > 0) {
            _captureTimeAdjusted *= 1 - speedSkillValue;
        }

        questProgress.fillAmount = 0;
        _spawner = GetComponent<EnemySpawner>();
        _spawner.setActive(false);
        _finishedPlayed = false;
        _scaleArgs = new Hashtable();
        _scaleArgs.Add("easeType", iTween.EaseType.easeOutBack);
        _scaleArgs.Add("y", 2f);
        _scaleArgs.Add("time", 0.5f);
        _scaleArgs.Add("islocal", true);
        _objectiveCircle = GetComponentInChildren<ObjectiveCircle>();
        _objectiveCircle.gameObject.SetActive(false);
        progressBase.gameObject.SetActive(false);
        _ingameText = GetComponent<IngameTextHandler>();
        _textCapture = Localizer.text(captureText);
        _textCapturing = Localizer.text(capturingText);

        if (!GameData.Instance.tutorialFirstGameplayCompleted || !GameData.Instance.tutorialSecondGameplayCompleted) {
            _textCapture = Localizer.text("OBJECTIVE_ENTER_CIRCLE");
        }

        // Animators are collected only when a capture model is assigned; otherwise the array stays
        // null and playObjectsAnimations skips it.
        if (captureGameObject) {
            animators = captureGameObject.GetComponentsInChildren<Animator>();
        }
    }

    /// <summary>
    /// Runs 1.5 seconds after completion: it shrinks the progress base to zero height with the
    /// shared args and hides the in-game text.
    /// </summary>
    private IEnumerator hideProgress() {
        yield return new WaitForSeconds(1.5f);
        _scaleArgs["y"] = 0;
        iTween.ScaleTo(progressBase.gameObject, _scaleArgs);
        _ingameText.hideText();
    }

    private void Update() {
        if (_isActive) {
            if (!_finishedPlayed) {
                // Completion is detected one frame late. The frame that pushes progress to 1 only
                // stops the spawner and plays the complete sound, and the next frame enters
                // missionComplete. A DebugFinish on an active objective also arrives here on the
                // next frame.
                if (IsFinished()) {
                    missionComplete();
                } else {
                    if (_objectiveCircle.isActivated()) {
                        _activeTime += Time.deltaTime;

                        if (IsFinished()) {
                            _spawner.setActive(false);
                            if (LoopedSoundAudioSource != null && LoopedSoundAudioSource.isPlaying) {
                                LoopedSoundAudioSource.Stop();
                            }
                            if (CompleteSoundAudioSource != null) {
                                CompleteSoundAudioSource.Play();
                            }
                        } else {
                            // Enemies spawn only while the player stands in the circle and the
                            // capture is unfinished.
                            _spawner.setActive(true);
                        }

                        if (LoopedSoundAudioSource != null) {
                            if (!LoopedSoundAudioSource.isPlaying) {
                                LoopedSoundAudioSource.Play();
                            } else if (LoopedSoundAudioSource.volume < 1) {
                                LoopedSoundAudioSource.volume += 0.3f * Time.deltaTime;
                            }
                        }

                        _ingameText.setText(_textCapturing);
                    } else {
                        _ingameText.setText(_textCapture);
                        _spawner.setActive(false);

                        // With this flag off, progress simply holds while the player is outside.
                        if (decreaseProgressWhenLeavingCaptureArea) {
                            _activeTime -= Time.deltaTime;
                        }

                        // The looped sound fades only at this clamp, by 0.3 volume per second, and
                        // stops once silent. It stays untouched while drained progress is still
                        // above zero.
                        if (_activeTime < 0) {
                            _activeTime = 0;
                            if (LoopedSoundAudioSource != null) {
                                if (LoopedSoundAudioSource.volume > 0) {
                                    LoopedSoundAudioSource.volume -= 0.3f * Time.deltaTime;
                                } else {
                                    LoopedSoundAudioSource.Stop();
                                }
                            }
                        }
                    }

                    questProgress.fillAmount = GetProgress();
                }
            }
        }
    }

    /// <summary>
    /// Sets _finishedPlayed first so Update never calls this twice. Then it turns the fill to the
    /// completed colour, pops it in from height 2, schedules hideProgress and collapses the circle
    /// before reporting.
    /// </summary>
    private void missionComplete() {
        _finishedPlayed = true;
        _ingameText.showText(Localizer.text("OBJECTIVE_COMPLETE"), 2f);
        questProgress.color = ListConfig<ColorSpecs, ColorIds>.getSpecs(ColorIds.COLOR_COMPLETED).color;
        iTween.ScaleFrom(questProgress.gameObject, _scaleArgs);
        StartCoroutine(hideProgress());
        _objectiveCircle.Shrink(0);
        MissionController.Instance.ObjectiveCompleted(this);

        if (onObjectiveCompleted != null) {
            onObjectiveCompleted();
        }

        disableColliders();
        playObjectsAnimations();
        tryToDestroyAfterDelay();
        if (LoopedSoundAudioSource != null) {
            LoopedSoundAudioSource.Stop();
        }
    }

    private void disableColliders() {
        for (int i = 0; i < collidersDisabledOnComplete.Length; i++) {
            collidersDisabledOnComplete[i].enabled = false;
        }
    }

    /// <summary>
    /// Acts only when destroyAfterDelay is set and a capture model exists; delayedDestroy
    /// deactivates the model after 3 seconds rather than destroying it.
    /// </summary>
    private void tryToDestroyAfterDelay() {
        if (destroyAfterDelay) {
            if (captureGameObject) {
                StartCoroutine(delayedDestroy());
            }
        }
    }

    private void playObjectsAnimations() {
        if (animators != null) {
            for (int i = 0; i < animators.Length; i++) {
                animators[i].SetBool("isCompleted", true);
            }
        }
    }

    private IEnumerator delayedDestroy() {
        yield return new WaitForSeconds(3);
        captureGameObject.SetActive(false);
    }

    public GameObject getGameObject() {
        return gameObject;
    }

    public string GetName() {
        return ObjectiveName;
    }

    public string GetLocalizedName() {
        return Localizer.text(ObjectiveName);
    }

    public void SetActive() {
        progressBase.gameObject.SetActive(true);
        _objectiveCircle.gameObject.SetActive(true);
        _isActive = true;
        _ingameText.showText(_textCapture, 0);
    }

    public bool IsFinished() {
        return GetProgress() >= 1;
    }

    public bool IsActive() {
        return _isActive;
    }

    /// <summary>
    /// The ratio is unclamped and can exceed 1; for example, DebugFinish sets one second more than
    /// the adjusted time.
    /// </summary>
    public float GetProgress() {
        return _activeTime / _captureTimeAdjusted;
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
        _indicatorColor = color;
        _objectiveCircle.SetActiveColor(color);
    }

    public void DebugFinish() {
        _activeTime = _captureTimeAdjusted + 1;
        MissionController.Instance.ObjectiveCompleted(this, false);
    }

    public bool ShowIndicatorArrow() {
        return true;
    }

    public int GetObjectiveExp() {
        return objectiveExp + Mathf.RoundToInt(expCurve.Evaluate(GameData.Instance.getPlayerLevel()));
    }

    public float GetCaptureRange() {
        return _objectiveCircle.Radius - 1f;
    }

    public Vector3 GetCapturePosition() {
        return _objectiveCircle.transform.position;
    }

    public bool CanBeCreated() {
        return true;
    }
}
