using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's generic popup window: a title, a message, up to three buttons (positive, negative,
/// neutral) and an optional text field. One popup at a time: showing another replaces the texts and
/// actions. The popup is open while its object is active.
/// </summary>
public class PopupHandler : MonoBehaviour {
	public Text TitleText;
	public Text MessageText;

	public Button PositiveButton;
	public Button NegativeButton;
	public Button NeutralButton;

	public GameObject CloseButton;
	public Image BackgroundImage;

	public InputField mainInputField;
	public Text mainInputFieldPlaceholder;

	/// <summary>
	/// When set, any button closes the popup after running its action. Set back on every close.
	/// </summary>
	[HideInInspector]
	public bool AutoCloseOnButtonClick = true;

	private Action _positiveButtonAction;
	private Action _negativeButtonAction;
	private Action _neutralButtonAction;

	private bool _initialized;
	private Color _backgroundColor;

	/// <summary>
	/// Shows the popup. A button whose text is null or empty is hidden. popupName names the popup
	/// in the log. hideBackground turns the dimming background image off; the close button and the
	/// text field (filled with inputText) are shown only when asked for.
	/// </summary>
	public void ShowPopup(string title, string message, string popupName, string positiveText,
		string negativeText = null, string neutralText = null, string inputText = null,
		bool showCloseButton = false, bool hideBackground = false, bool showInputField = false,
		Action positiveButtonAction = null, Action negativeButtonAction = null, Action neutralButtonAction = null) {
		initialize();

		TitleText.text = title;
		MessageText.text = message;

		setupButton(PositiveButton, positiveText);
		setupButton(NegativeButton, negativeText);
		setupButton(NeutralButton, neutralText);

		_positiveButtonAction = positiveButtonAction;
		_negativeButtonAction = negativeButtonAction;
		_neutralButtonAction = neutralButtonAction;

		if(CloseButton != null) {
			CloseButton.SetActive(showCloseButton);
		}

		if(BackgroundImage != null) {
			// A caller may recolor the background for one popup; each popup starts from the
			// original color.
			BackgroundImage.color = _backgroundColor;
			BackgroundImage.enabled = !hideBackground;
		}

		if(mainInputField != null) {
			mainInputField.gameObject.SetActive(showInputField);

			if(showInputField) {
				mainInputField.text = inputText ?? string.Empty;

				if(mainInputFieldPlaceholder != null) {
					mainInputFieldPlaceholder.text = inputText ?? string.Empty;
				}
			}
		}

		Debug.Log("Popup " + popupName + ": " + title);
		gameObject.SetActive(true);
	}

	public bool IsOpened() {
		return gameObject.activeSelf;
	}

	public void ClosePopup() {
		gameObject.SetActive(false);

		_positiveButtonAction = null;
		_negativeButtonAction = null;
		_neutralButtonAction = null;
		AutoCloseOnButtonClick = true;
	}

	/// <summary>
	/// Saves the name typed in the text field as the player's name; the popup stays open.
	/// </summary>
	public void setNewPlayerName() {
		string newName = mainInputField.text.Trim();

		if(newName.Length == 0) {
			return;
		}

		GameData.Instance.setPlayerName(newName);
	}

	/// <summary>
	/// Puts a freshly made-up name into the text field, for the player to accept or change.
	/// </summary>
	public void generateRandomName() {
		mainInputField.text = PlayerNameGenerator.GenerateNewPlayerName();
	}

	// The object usually starts inactive, so Awake would only run on the first show; the buttons
	// are wired here instead, once.
	private void initialize() {
		if(_initialized) {
			return;
		}
		_initialized = true;

		if(BackgroundImage != null) {
			_backgroundColor = BackgroundImage.color;
		}

		if(PositiveButton != null) {
			PositiveButton.onClick.AddListener(() => buttonPressed(_positiveButtonAction));
		}
		if(NegativeButton != null) {
			NegativeButton.onClick.AddListener(() => buttonPressed(_negativeButtonAction));
		}
		if(NeutralButton != null) {
			NeutralButton.onClick.AddListener(() => buttonPressed(_neutralButtonAction));
		}
		if(CloseButton != null && CloseButton.GetComponent<Button>() != null) {
			CloseButton.GetComponent<Button>().onClick.AddListener(ClosePopup);
		}
	}

	private void setupButton(Button button, string text) {
		if(button == null) {
			return;
		}

		bool visible = !string.IsNullOrEmpty(text);
		button.gameObject.SetActive(visible);

		Text label = button.GetComponentInChildren<Text>(true);
		if(visible && label != null) {
			label.text = text;
		}
	}

	private void buttonPressed(Action action) {
		// The action runs while the popup is still open (the space base's Defend checks that it is,
		// to go on to the base), then the popup closes.
		if(action != null) {
			action();
		}

		if(AutoCloseOnButtonClick) {
			ClosePopup();
		}
	}
}
