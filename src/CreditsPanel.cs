/*
 * Adds the panel to the window stack while it is shown and makes the back button close it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsPanel : MonoBehaviour {
	void OnEnable () {
		GameData.Instance.pushWindowOnStack (gameObject);
		GameData.Instance.setAndroidBackButtonAction (delegate {
			gameObject.SetActive (false);
		});
	}
	
	void OnDisable () {
		// Skips cleanup when no GameData instance exists.
		if (GameData.Instance) {
			GameData.Instance.setAndroidBackButtonAction (null);
			GameData.Instance.popLastWindowFromStack ();
		}
	}
}
