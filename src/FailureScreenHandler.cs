using UnityEngine;

/// <summary>
/// The screen shown when a mission or horde run is lost: back to the menu, or try the mission
/// again. The revive buttons are only offered where a revive is possible.
/// </summary>
public class FailureScreenHandler : MonoBehaviour
{
	public GameObject ReviveButtons;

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
}
