/*
 * After the tutorial is completed, shows exactly one of two star ribbons. The locked ribbon shows
 * while the player's stars are below the ultra boss requirement, and the unlocked ribbon shows
 * otherwise. Both start hidden on enable. The choice is made again whenever the locked counter
 * raises OnUpdateStarCounter, and on each LateUpdate until GalaxyManager.Instance has been found
 * once.
 */
using UnityEngine;

public class StarsRibbonsHandler: MonoBehaviour
{
	public StarCounterHandler LockedRibbonStarCounter;
	public StarCounterHandler UnLockedRibbonStarCounter;
	private bool GalaxyManagerWasFound =false;

	public void OnEnable()
	{
		LockedRibbonStarCounter.ParentObject.SetActive (false);
		UnLockedRibbonStarCounter.ParentObject.SetActive (false);
		// Only the locked counter's event is watched, so the unlocked counter's updates do not
		// trigger a re-check.
		LockedRibbonStarCounter.OnUpdateStarCounter += OnUpdateStarCounterAction;
		OnUpdateStarCounterAction ();
	}

	public void OnDisable()
	{
		LockedRibbonStarCounter.OnUpdateStarCounter -= OnUpdateStarCounterAction;
	}

	private void OnUpdateStarCounterAction()
	{
		// Before the tutorial is completed, both ribbons stay hidden because OnEnable turned them
		// off.
		if (!GameData.Instance.isTutorialCompleted ())
			return;

		// Until GalaxyManager.Instance exists nothing is shown, and LateUpdate keeps retrying.
		if ( GalaxyManager.Instance != null )
		{
			GalaxyManagerWasFound = true;

			int starsNeeded = GalaxyManager.Instance.GetStarsNeededToFightUltraBoss();
			int currentStars = GameData.Instance.getStarsCount();

			if ( currentStars < starsNeeded )
			{
                LockedRibbonStarCounter.ParentObject.SetActive(true);
                UnLockedRibbonStarCounter.ParentObject.SetActive(false);
			}
			else
			{
                LockedRibbonStarCounter.ParentObject.SetActive(false);
                UnLockedRibbonStarCounter.ParentObject.SetActive(true);
			}
		}
	}

	public void LateUpdate()
	{
		if (!GalaxyManagerWasFound)
		{
			OnUpdateStarCounterAction ();
		}
	}


}
