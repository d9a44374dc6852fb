using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Banner shown in horde mode when a wave is cleared: the wave's reward (coins, gems or a chest)
/// and, when that reward was already earned in an earlier run, its claimed mark. It hides itself
/// after DisplayTime seconds.
/// </summary>
public class WaveClearedPanelHandler : MonoBehaviour
{
	public Image RewardIcon;
	public Text RewardAmountText;
	public Sprite RewardIconCoins;
	public Sprite RewardIconGems;
	public GameObject AlreadyClaimedMark;
	public float DisplayTime = 2.5f;

	void OnEnable()
	{
		StartCoroutine(hideAfterDisplayTime());
	}

	private IEnumerator hideAfterDisplayTime()
	{
		yield return new WaitForSeconds(DisplayTime);
		gameObject.SetActive(false);
	}

	public void SetReward(RewardType rewardType, int amount, TokenCurrencyChest chest, bool alreadyClaimed)
	{
		RewardAmountText.text = "x" + amount;
		if (rewardType == RewardType.REWARD_COINS)
		{
			RewardIcon.sprite = RewardIconCoins;
		}
		else if (rewardType == RewardType.REWARD_GEMS)
		{
			RewardIcon.sprite = RewardIconGems;
		}
		else if (rewardType == RewardType.REWARD_CHEST && chest != null)
		{
			RewardIcon.sprite = chest.ChestIcon;
		}
		RewardIcon.gameObject.SetActive(rewardType != RewardType.REWARD_NONE);
		RewardAmountText.gameObject.SetActive(rewardType != RewardType.REWARD_NONE);

		if (AlreadyClaimedMark != null)
		{
			AlreadyClaimedMark.SetActive(alreadyClaimed);
		}
	}
}
