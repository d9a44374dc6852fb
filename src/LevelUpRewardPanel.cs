using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown after a level-up: after ShowDelay seconds it shows the player's new level and, for every
/// level not rewarded yet (GameData.levelRewardGiven), one reward chest that opens on Claim. The
/// chest's contents scale with the player's level.
/// </summary>
public class LevelUpRewardPanel : MonoBehaviour
{
	// Seconds between activation and the panel appearing; callers set it before activating.
	public float ShowDelay;

	public GameObject Panel;
	public Text LevelText;
	public GameObject RewardObject;
	public TokenCurrencyChest RewardChest;
	public ChestOpeningPanelHandler ChestOpeningPanel;

	private int rewardedLevelsCount;

	void OnEnable()
	{
		if (Panel != null)
			Panel.SetActive(false);
		StartCoroutine(showAfterDelay());
	}

	void OnDisable()
	{
		if (GameData.Instance)
			GameData.Instance.setAndroidBackButtonAction(null);
	}

	private IEnumerator showAfterDelay()
	{
		// Realtime, so the panel also appears over a paused results screen.
		yield return new WaitForSecondsRealtime(ShowDelay);

		int level = GameData.Instance.getPlayerLevel();
		rewardedLevelsCount = Mathf.Max(0, level - GameData.Instance.levelRewardGiven);

		LevelText.text = Localizer.text("LEVEL_PREFIX") + " " + level;
		if (RewardObject != null)
			RewardObject.SetActive(rewardedLevelsCount > 0);
		if (Panel != null)
			Panel.SetActive(true);
		AudioManager.Instance.playSound(SoundIds.SOUND_LEVEL_UP);

		GameData.Instance.setAndroidBackButtonAction(ClaimClicked);
	}

	/// <summary>
	/// Marks the levels as rewarded, saves, closes the panel and opens one chest per level.
	/// </summary>
	public void ClaimClicked()
	{
		if (rewardedLevelsCount > 0)
		{
			GameData.Instance.levelRewardGiven = GameData.Instance.getPlayerLevel();
			GameData.Instance.savePlayerData();

			List<TokenCurrencyChest> chests = new List<TokenCurrencyChest>();
			for (int i = 0; i < rewardedLevelsCount; i++)
			{
				chests.Add(RewardChest);
			}
			rewardedLevelsCount = 0;

			ChestOpeningPanel.ChestsConfigs = chests;
			ChestOpeningPanel.SendPurchaseAnalytics = false;
			gameObject.SetActive(false);
			ChestOpeningPanel.gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
