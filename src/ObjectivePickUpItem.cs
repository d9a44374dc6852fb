/*
 * Runs a timed capture objective. After SetActive shows the child ObjectiveCircle and the pickup
 * object, Update adds time while the circle reports it is activated, drains that time when it is
 * not, and marks the item collected once the time passes collectTime. Reporting to
 * MissionController is a separate, later step. It waits until GetProgress reaches 1, which with
 * linked objectives is the average over this item and every linked one. Awake expects a child
 * ObjectiveCircle and a ready GameData instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ObjectivePickUpItem : MonoBehaviour, IObjectiveHandler {

	public GameObject progressBar;
	public Image progressFill;
	public float collectTime;
	public GameObject pickupObject;
	public GameObject warpEffect;

	public string nameText;
	public string progressText;
	public string displayText;
	public int objectiveExp;
	public AnimationCurve expCurve;
	public bool disableColliderWhenCompleted = true; //if true objective will disable its collider when completed
	public bool spawnCoins = true; //if false the player won't get any coins

	public AudioSource ObjectiveCompletedAudioSourceToPlay;

	/// <summary>
	/// Holds whatever SetColor was last given, so GetColor returns it; the circle gets the same
	/// color.
	/// </summary>
	Color indicatorColor;

	/// <summary>
	/// Set when this item's own timer finishes (or by DebugFinish), while _finished marks that
	/// MissionController has been told.
	/// </summary>
	bool _collected;
	bool _finished;
	float _currentCollectTime;
	bool _isActive;

	ObjectiveCircle _objectiveCircle;
	IngameTextHandler _ingameText;

	string _textProgress;
	string _textDisplay;

	List<IObjectiveHandler> _linkedObjectives;

	protected virtual void Awake() {
		_linkedObjectives = new List<IObjectiveHandler>();
		_finished = false;
		_collected = false;
		progressBar.SetActive(false);
		_objectiveCircle = GetComponentInChildren<ObjectiveCircle>();
		_isActive = false;
		// The skill value is read as a percentage: 20 gives 0.2, turning a collectTime of 10 into
		// 8 seconds; zero or negative values leave it unchanged.
		float pfastercollect = GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveFasterObjectiveCompletion.Id, 0, null) / 100f;
		if(pfastercollect > 0){
			collectTime *= (1 - pfastercollect);
		}

		_objectiveCircle.gameObject.SetActive(false);
		if(pickupObject != null){
			pickupObject.SetActive(false);
		}
		_ingameText = GetComponent<IngameTextHandler>();
		_textProgress = Localizer.text(progressText);
		_textDisplay = Localizer.text(displayText);
		// Until both tutorial flags are set, the idle prompt is replaced with the enter-circle
		// hint.
		if(!GameData.Instance.tutorialFirstGameplayCompleted || !GameData.Instance.tutorialSecondGameplayCompleted) {
			_textDisplay = Localizer.text("OBJECTIVE_ENTER_CIRCLE");
		}
	}

	protected virtual void Update() {
		if(_isActive && !_collected) {
			if(_objectiveCircle.isActivated()) {
				_currentCollectTime += Time.deltaTime;
				_ingameText.showText(_textProgress, 0f);
				progressBar.SetActive(true);
				progressFill.fillAmount = GetProgress(false);

				// The comparison is strict, so completion fires on the first frame where
				// accumulated time is past collectTime.
				if(_currentCollectTime > collectTime) {
					if(warpEffect != null){
						Instantiate(warpEffect, transform, false);
					}

					if(pickupObject != null) {
						pickupObject.SetActive(false);
					}
					progressBar.SetActive(false);
					_ingameText.showText(Localizer.text("OBJECTIVE_COMPLETE"), 2.0f);
					_objectiveCircle.Shrink(0.0f);
					_collected = true;
					if(disableColliderWhenCompleted){
						GetComponent<Collider>().enabled = false;
					}

					//play complete animation
					var objectiveAnimator = GetComponentInChildren<Animator> ();
					if (objectiveAnimator) {
						objectiveAnimator.SetBool ("isCompleted", true);
					}
				}
			}else{
				_ingameText.showText(_textDisplay, 0f);
				// Leaving the circle drains progress at the same rate it was gained, clamped at
				// zero, so partial progress is not kept.
				if(_currentCollectTime > 0){
					//decrease time
					_currentCollectTime -= Time.deltaTime;
					_currentCollectTime = Mathf.Max(_currentCollectTime, 0.0f);
					progressFill.fillAmount = GetProgress(false);
				}
			}
		}
		// Kept separate from collection so an item with linked objectives reports only once their
		// combined progress also reaches 1.
		if(_collected && !_finished) {
			if(GetProgress() >= 1){
				_finished = true;
				MissionController.Instance.ObjectiveCompleted(this, spawnCoins);

				//check if audio is not null
				if (ObjectiveCompletedAudioSourceToPlay != null) {
					ObjectiveCompletedAudioSourceToPlay.Play ();
				}
			}
		}
	}

	public string GetName() {
		return nameText;
	}

	public string GetLocalizedName() {
		return Localizer.text(nameText);
	}

	public void SetActive() {
		_objectiveCircle.gameObject.SetActive(true);
		if(pickupObject != null){
			pickupObject.SetActive(true);
		}
		_isActive = true;
	}

	public bool IsFinished() {
		return _finished;
	}

	public bool IsActive() {
		return _isActive;
	}

	public float GetProgress() {
		if(_linkedObjectives.Count > 0) {
			return GetProgress(true);
		}else{
			return GetProgress(false);
		}
	}

	public float GetProgress(bool includeLinkedObjectives) {
		// Own progress as a fraction, e.g. 4 of 8 seconds gives 0.5; it stays at 1 after
		// collection.
		float progress = _collected ? 1.0f : Mathf.Min(_currentCollectTime / collectTime, 1.0f);
		if(includeLinkedObjectives && _linkedObjectives.Count > 0) {
			for(int i = 0; i < _linkedObjectives.Count; ++i) {
				progress += _linkedObjectives[i].GetProgress();
			}

			// Averages over this item and its links: own 1.0 with links at 0.5 and 0.0 gives 1.5 /
			// 3 = 0.5.
			progress /= (_linkedObjectives.Count + 1);
		}

		return progress;
	}

	public bool IsTargetedByEnemies() {
		return false;
	}

	public bool HasSpawnPosition () {
		return true;
	}

	public Color GetColor() {
		return indicatorColor;
	}

	public void SetColor(Color color) {
		indicatorColor = color;
		_objectiveCircle.SetActiveColor(color);
	}

	/// <summary>
	/// Marks the item collected and reports it to MissionController at once with coins off, without
	/// setting _finished.
	/// </summary>
	public void DebugFinish() {
		_collected = true;
		MissionController.Instance.ObjectiveCompleted(this, false);
	}

	public bool ShowIndicatorArrow() {
		return true;
	}

	public int GetObjectiveExp() {
		// Base experience plus the curve sampled at the player's level, rounded to the nearest
		// integer.
		return objectiveExp + Mathf.RoundToInt(expCurve.Evaluate(GameData.Instance.getPlayerLevel()));
	}

	public float GetCaptureRange() {
		return _objectiveCircle.Radius - 1.0f; //shrink capture range by 1 meter
	}

	public Vector3 GetCapturePosition() {
		// Points to the first linked objective, in link order, that is still below full progress,
		// and falls back to this item's own circle.
		for(int i = 0; i < _linkedObjectives.Count; ++i) {
			if(_linkedObjectives[i].GetProgress() < 1.0f) {
				return _linkedObjectives[i].GetCapturePosition();
			}
		}

		return _objectiveCircle.transform.position;
	}

	public void LinkObjective(IObjectiveHandler objective) {
		// Duplicates are ignored so each linked objective counts once in the progress average.
		if(_linkedObjectives.Contains(objective)) {
			return;
		}

		_linkedObjectives.Add(objective);
	}

	public virtual bool CanBeCreated() {
		return true;
	}
}
