/*
 * Fills a boss panel with up to three star-condition rows and the boss name for the current galaxy
 * system. Awake records the ribbon colors of the first two rows as authored in the scene, and
 * updatePanel reuses them as two styles: row 0's colors mark an obtained star and row 1's colors
 * mark one not yet obtained. Because of this, updatePanel has to run after Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class BossStarConditionsPanelHandler : MonoBehaviour
{
	public Text bossName;
	/// <summary>
	/// Sized to three to match the three star conditions read in updatePanel.
	/// </summary>
	public StarConditionRow[] starConditionRows = new StarConditionRow[3];

	[Serializable]
	public struct StarConditionRow
	{
		public Text description;
		public Image starIcon;
		public Image ribbon;
		public Image ribbonEnd;
		public Image ribbonCor;
		public Image ribbonHighlight;
	}

	private Color[] _ribbonBGColor = new Color[2];
	private Color[] _ribbonEndColor = new Color[2];
	private Color[] _ribbonCorColor = new Color[2];
	private Color[] _ribbonHightlightColor = new Color[2];

	void Awake ()
	{
		for (int i = 0; i < 2; i++) {
			_ribbonBGColor [i] = starConditionRows [i].ribbon.color;
			_ribbonEndColor [i] = starConditionRows [i].ribbonEnd.color;
			_ribbonCorColor [i] = starConditionRows [i].ribbonCor.color;
			_ribbonHightlightColor [i] = starConditionRows [i].ribbonHighlight.color;
		}
	}

	public void updatePanel ()
	{
		int currentSysAbsIndex = GameData.Instance.getCurrentGalaxyAbsoluteSystemIndex ();

		BossFightConfig bossConfig = GameData.Instance.getBossFightConfigForSystem (currentSysAbsIndex);
		for (int i = 0; i < 3; i++) {
			// Rows whose condition tests false are skipped and keep whatever text, colors and star
			// icon they already had.
			if (bossConfig.starConditions [i]) {
				starConditionRows [i].description.text = bossConfig.starConditions [i].getDescription ();
				int index = GameData.Instance.isStarObtained (currentSysAbsIndex, i) ? 0 : 1;
				starConditionRows [i].ribbon.color = _ribbonBGColor [index];
				starConditionRows [i].ribbonEnd.color = _ribbonEndColor [index];
				starConditionRows [i].ribbonCor.color = _ribbonCorColor [index];
				starConditionRows [i].ribbonHighlight.color = _ribbonHightlightColor [index];
				starConditionRows [i].starIcon.gameObject.SetActive (index == 0);
			}
		}
		// The boss name is looked up by the level to play plus one.
		bossName.text = MissionController.GetBossName (GalaxyManager.Instance.GetCurrentLevelToPlay () + 1);
	}
}
