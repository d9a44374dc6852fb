using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's profile panel in the menu: its Facebook button reads "log out" while logged in,
/// and the store test buttons appear only through the debug console.
/// </summary>
public class PlayerPanelHandler : MonoBehaviour
{
	public Text LoginToFacebookButtonText;
	public List<GameObject> DebugStoreButtons;

	void OnEnable()
	{
		UpdateLoginToFacebookButtonText();
	}

	public void UpdateLoginToFacebookButtonText()
	{
		LoginToFacebookButtonText.text = Localizer.text(FBManager.IsLoggedIn ? "LOG_OUT" : "FACEBOOK");
	}

	public void TurnOnDebugStoreButtons()
	{
		for (int i = 0; i < DebugStoreButtons.Count; i++)
		{
			DebugStoreButtons[i].SetActive(true);
		}
	}
}
