/*
 * Runs a one-way capture timer for a shield objective. After SetActive, time builds up only while
 * the child ObjectiveCircle is activated and never drains. Reaching captureTimeSeconds shrinks the
 * circle, stops both effects and collapses the progress bar.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ShieldDisabler : MonoBehaviour {

	public float captureTimeSeconds;
	public Image questProgress;
	public Image progressBase;
	public ParticleSystem effectBall;
	public ParticleSystem effectRay;
	public ObjectiveCircle objectiveCircle { get; private set; }

	bool _isActive;
	float _currentCaptureTime;
	/// <summary>
	/// iTween arguments built once in Awake; hideProgress rewrites "y" to 0 before scaling.
	/// </summary>
	Hashtable _scaleArgs;
	bool _completed;

	void Awake() {
		float pfastercollect = GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveFasterObjectiveCompletion.Id, 0, null) / 100f;
		if(pfastercollect > 0){
			captureTimeSeconds *= (1 - pfastercollect);
		}
		objectiveCircle = GetComponentInChildren<ObjectiveCircle>();
		objectiveCircle.gameObject.SetActive(false);
		_scaleArgs = new Hashtable();
		_scaleArgs.Add("easeType", iTween.EaseType.easeInOutExpo);
		_scaleArgs.Add("y", 2.0f);
		_scaleArgs.Add("time", 0.5f);
		_scaleArgs.Add("islocal", true);
		progressBase.gameObject.SetActive(false);
	}

	void Update() {
		if(_isActive) {
			if(objectiveCircle.isActivated()) {
				_currentCaptureTime += Time.deltaTime;
			}

			// Completing clears _isActive, so this block runs only once.
			if(_currentCaptureTime >= captureTimeSeconds) {
				objectiveCircle.Shrink(0.0f);
				_isActive = false;
				_completed = true;
				StartCoroutine(hideProgress());
				effectBall.gameObject.SetActive(false);
				effectRay.gameObject.SetActive(false);
			}

			questProgress.fillAmount = GetProgress();
		}
	}

	/// <summary>
	/// Waits 1.5 seconds, then flattens the progress base to zero height on its local y axis.
	/// </summary>
	IEnumerator hideProgress() {
		yield return new WaitForSeconds(1.5f);
		_scaleArgs["y"] = 0;
		iTween.ScaleTo(progressBase.gameObject, _scaleArgs);
	}

	public void SetColor(Color color) {
		objectiveCircle.SetActiveColor(color);
	}

	public void SetActive() {
		progressBase.gameObject.SetActive(true);
		objectiveCircle.gameObject.SetActive(true);
		_isActive = true;
	}

	public float GetProgress() {
		return Mathf.Min(_currentCaptureTime / captureTimeSeconds, 1.0f);
	}

	public bool IsCompleted() {
		return _completed;
	}
}
