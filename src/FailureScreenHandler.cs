using UnityEngine;

/// <summary>
/// The screen shown when a mission or horde run is lost: back to the menu, or try the mission
/// again, or revive for gems or, once, for a rewarded video. The revive buttons are only offered
/// where a revive is possible.
/// </summary>
public class FailureScreenHandler : MonoBehaviour
{
	public GameObject ReviveButtons;
	public int GemsForRevive = 5;
	private bool _videoReviveUsed;

	public void showFailureScreen()
	{
		// The Android back button leaves to the menu, like the menu button.
		GameData.Instance.setAndroidBackButtonAction(backToMenu);
		GameData.Instance.setRootWindowOnStack(gameObject);
		gameObject.SetActive(true);
	}

	public void hideReviveButtons()
	{
		if (ReviveButtons)
		{
			ReviveButtons.SetActive(false);
		}
	}

	public void backToMenu()
	{
		GameData.Instance.disableAndroidBackButton();
		gameObject.SetActive(false);
		GameData.Instance.SetMainCampainActive();
		GalaxyManager.PerformAnimationAfterSystemComplete = false;
		GameData.Instance.exitToMenu();
	}

	public void retryMission()
	{
		GameData.Instance.disableAndroidBackButton();
		gameObject.SetActive(false);
		LevelInfo.Instance.cleanup();
		TransitionManager.Instance.transitionTo("Game");
	}

	public void reviveForHC()
	{
		// With too few gems no revive happens and nothing is spent.
		if (GameData.Instance.getGems() >= GemsForRevive)
		{
			GameData.Instance.spendGems(GemsForRevive);
			GameData.Instance.savePlayerData();
			revivePlayer();
		}
	}

	public void reviveForVideo()
	{
		// Only a completed video revives, and only once in a mission.
		if (!_videoReviveUsed && AdvertisementManager.Instance != null && AdvertisementManager.Instance.HasRewardedVideo())
		{
			AdvertisementManager.Instance.ShowRewardedVideo((success) =>
			{
				if (success)
				{
					_videoReviveUsed = true;
					revivePlayer();
				}
			});
		}
	}

	// Undoes the end of the game as BaseBuildingLevelController.ReactivatePlayer does: the player
	// comes back at the beacon and the mission goes on.
	void revivePlayer()
	{
		GameData.Instance.setAndroidBackButtonAction(null);
		gameObject.SetActive(false);
		LevelController level = LevelController.Instance;
		level.resultsScreen.gameObject.SetActive(false);
		level.resultsScreen.showHiddenObjects();
		level.player.SetActive(true);
		level.player.GetComponent<PlayerController>().respawnPlayer(level.playerBeacon.transform.position);
		level.resumeGame();
	}
}
