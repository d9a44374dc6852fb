using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button that stays visible when it cannot be used: SetState(false) makes it not clickable and
/// shows its disabled look.
/// </summary>
public class DisableableButton : MonoBehaviour {
	public Button button;
	[Tooltip("Shown while the button can be used")]
	public GameObject enabledLook;
	[Tooltip("Shown while it cannot")]
	public GameObject disabledLook;

	public void SetState(bool enabled) {
		if(button == null) {
			button = GetComponent<Button>();
		}

		button.interactable = enabled;

		if(enabledLook != null) {
			enabledLook.SetActive(enabled);
		}
		if(disabledLook != null) {
			disabledLook.SetActive(!enabled);
		}
	}
}
