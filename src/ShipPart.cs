/*
 * Runs a one-way repair timer for a ship part, like the shield capture: time builds up only while
 * the child ObjectiveCircle is activated and never drains. On reaching captureTimeSeconds,
 * repairedCompleted shrinks the circle and plays the optional sound. It also hides the progress
 * bar, stops smoke emission and raises OnPartRepaired for listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ShipPart : MonoBehaviour {

	public float captureTimeSeconds;
	public Image questProgress;
	public Image progressBase;
	public ParticleSystem[] smokeTrails;
	public ObjectiveCircle objectiveCircle { get; private set; }

	bool _isActive;
	float _currentCaptureTime;
	Hashtable _scaleArgs;
	bool _completed;

	//checkpoint logic
	public delegate void ShipPartStatus();
	/// <summary>
	/// Raised once when the repair completes; with no subscribers the null check skips it.
	/// </summary>
	public event ShipPartStatus OnPartRepaired;

	[Header ("Sounds source")]
	public AudioSource ShipPartRepairedAudioSource;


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

			// repairedCompleted clears _isActive, so it runs a single time even though the time
			// check stays true afterwards.
			if(_currentCaptureTime >= captureTimeSeconds) {
				repairedCompleted ();
			}

			questProgress.fillAmount = GetProgress();
		}
	}

	//complete part repair
	void repairedCompleted ()
	{
		objectiveCircle.Shrink(0.0f);
		_isActive = false;
		_completed = true;

		playRepairedSound();

		StartCoroutine(hideProgress());
		// Disabling emission stops new smoke particles, while ones already emitted play out.
		foreach (var smoke in smokeTrails) {
			var em = smoke.emission;
			em.enabled = false;
		}

		//notify listeners that part is completely repaired
		if (OnPartRepaired != null) {
			OnPartRepaired ();
		}
	}

	void playRepairedSound ()
	{
		if (ShipPartRepairedAudioSource != null) {
			ShipPartRepairedAudioSource.Play ();
		}
	}

	/// <summary>
	/// Waits half a second, then scales the progress base to zero height using the shared iTween
	/// arguments.
	/// </summary>
	IEnumerator hideProgress() {
		yield return new WaitForSeconds(0.5f);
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

	/// <summary>
	/// Fraction of capture time done, capped at 1, e.g. 3 of 6 seconds gives 0.5.
	/// </summary>
	public float GetProgress() {
		return Mathf.Min(_currentCaptureTime / captureTimeSeconds, 1.0f);
	}

	public bool IsCompleted() {
		return _completed;
	}
}
