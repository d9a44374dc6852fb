/*
 * Shows the player's star count in one of two modes. The locked counter shows count / needed with
 * a fill bar, where the needed number comes from GalaxyManager. The unlocked counter shows the
 * count and the next mission that holds an ultra boss. updateStarCounter() sets the value at once
 * and raises OnUpdateStarCounter, while the two-argument overload tweens from the last shown count
 * through updateFillBar.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class StarCounterHandler : MonoBehaviour {

	public Text proceedToPlanetText;
	public Text starCounterText;
	public Image fillBar;
	
	public bool IsUnlockedCounter;
	public GameObject ParentObject;

	public Action OnUpdateStarCounter;

	private int _starCount;
	private int _starsNeeded = 50;
	private bool _needUpdate = true;

	void Start () 
	{
		_starsNeeded = GalaxyManager.Instance.GetStarsNeededToFightUltraBoss();

		// _needUpdate is still true only if no update ran before Start, so an earlier tweened or
		// direct update is not overwritten here.
		if (_needUpdate)
		{
			updateStarCounter();
		}

		if (!GameData.Instance.isTutorialCompleted ())
		{
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainMenu")
			{
				ParentObject.SetActive (false);
			}
		}
	}

	
	private void setStarCounter(float value)
	{
		if (!IsUnlockedCounter)
		{
			starCounterText.text = ((int)value).ToString() + " / " + _starsNeeded.ToString();
			// For example, 30 stars out of 50 needed sets the fill to 0.6.
			fillBar.fillAmount = 1f * value / _starsNeeded;
		}
		else
		{
			starCounterText.text = ((int)value).ToString();
			// The search starts two past the highest completed level, at least 1, and steps
			// forward. If none of the 100 missions checked has an ultra boss, it stops at the
			// start value plus 100.
			int nextMissionForUltraboss = Mathf.Max(1, GameData.Instance.getHighestCompletedLevel()+2);
			for(int i=0;i<100;i++)
			{
				if( GameData.Instance.GalaxyConfigPrefab.IsMissionWithUltraBoss(nextMissionForUltraboss))
				{
					break;
				}
				else
				{
					nextMissionForUltraboss++;
				}
			}
			// A literal \N in the localized text becomes a line break.
			proceedToPlanetText.text = string.Format (Localizer.text ("PROCEED_TO_PLANET"), nextMissionForUltraboss).Replace("\\N","\n");
		}
		
		_needUpdate = false;
	}

	private void updateFillBar(float value)
	{
		setStarCounter(value);
	}


	public void updateStarCounter(float fillDuration, float fillDelay )
	{
		int newStarCount = GameData.Instance.getStarsCount();

		// iTween calls updateFillBar by name on this object at every step, with values between the
		// old and new counts.
		iTween.ValueTo( gameObject , iTween.Hash(
			"from", _starCount,
			"to", newStarCount,
			"time", fillDuration,
			"delay", fillDelay,
			"easeType", iTween.EaseType.easeInOutSine,
			"onupdate", "updateFillBar"
			));

		// The stored count jumps straight to the target, so the next tween starts from it even if
		// this one is still running.
		_starCount = newStarCount;
		_needUpdate = false;
	}
	public void updateStarCounter()
	{
		_starCount = GameData.Instance.getStarsCount();

		setStarCounter(_starCount);
		
		if(OnUpdateStarCounter!=null)
		{
			OnUpdateStarCounter();
		}
	}

}
