/*
 * Fills the level label, the optional next-level label and the progress fill from GameData once at
 * Start. Later changes are not shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class XpBarUpdater : MonoBehaviour {

	public Text levelNumber;
	public Text nextLevelText;
	public Image progressImage;

	private void Start() {
		levelNumber.text = string.Empty + GameData.Instance.getPlayerLevel();
		if (nextLevelText) {
			nextLevelText.text = Localizer.Instance.getLocalizedText("LEVEL_PREFIX") + " " + (GameData.Instance.getPlayerLevel() + 1);
		}
		progressImage.fillAmount = GameData.Instance.getPlayerLevelProgress();
	}
}
