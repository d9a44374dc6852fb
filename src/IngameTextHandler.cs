using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A speech bubble above a unit or objective (the player, the robot friend, turrets, objective
/// areas). showText opens it for a while or until hidden; setText only changes the words.
/// </summary>
public class IngameTextHandler : MonoBehaviour {
	[Tooltip("The bubble that is shown and hidden")]
	public Transform textBase;
	public Text text;
	[Tooltip("Optional: types the text in letter by letter when setText asks for it")]
	public Typewriter typewriter;
	[Tooltip("Seconds a text stays when showText is given no duration")]
	public float defaultDuration = 3f;

	private string _currentText = string.Empty;
	// Time at which the bubble closes by itself; negative while it stays open.
	private float _hideTime = -1f;

	public void showText(string value) {
		showText(value, defaultDuration);
	}

	/// <summary>
	/// Shows value for duration seconds; a duration of zero or less keeps it until hideText or the
	/// next showText. An empty text closes the bubble.
	/// </summary>
	public void showText(string value, float duration) {
		if(string.IsNullOrEmpty(value)) {
			hideText();
			return;
		}

		setText(value);
		textBase.gameObject.SetActive(true);
		_hideTime = duration > 0f ? Time.time + duration : -1f;
	}

	public void setText(string value) {
		setText(value, false);
	}

	/// <summary>
	/// Changes the words without opening or closing the bubble. With typewrite the text is typed
	/// in when a Typewriter is set. Setting the same text again changes nothing, so callers may set
	/// it every frame.
	/// </summary>
	public void setText(string value, bool typewrite) {
		if(value == _currentText) {
			return;
		}
		_currentText = value;

		if(typewrite && typewriter != null) {
			typewriter.setText(value);
		} else {
			text.text = value;
		}
	}

	public void hideText() {
		_hideTime = -1f;
		textBase.gameObject.SetActive(false);
	}

	void Update() {
		if(_hideTime >= 0f && Time.time >= _hideTime) {
			hideText();
		}
	}
}
