/*
 * Lays out one slot per added reward evenly along a fill bar, and fills the bar so that reward i
 * is reached once progress is at least (i+1) divided by the reward count. Awake reads the widths
 * from the bar and the first container, so at least one container must be assigned. addReward and
 * clearRewards rebuild the layout and reapply the stored progress. setProgress also records how
 * many rewards are reached, which the getters use to total rewards past an already counted index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;


public class RewardProgressBar : MonoBehaviour
{
	[System.Serializable]
	public class RewardContainer
	{
		public GameObject rewardContainer;
		public Image rewardBG;
		public Image rewardIcon;
		public Text rewardAmount;
		public GameObject archievedParticle;
		public GameObject checkmark;
	}
	/// <summary>
	/// Holds one added reward; chest is read only for REWARD_CHEST entries.
	/// </summary>
	private class RewardItem
	{
		public RewardType rewardType;
		public int rewardAmount;
		public TokenCurrencyChest chest;
		public RewardItem(RewardType type, int amount, TokenCurrencyChest tokenChest)
		{
			rewardType = type;
			rewardAmount = amount;
			chest = tokenChest;
		}
	}
	public Sprite rewardIconCoins;
	public Sprite rewardIconGems;
	public Image fillbar;
	public List<RewardContainer> rewardContainers;
	private List<RewardItem> _rewards;
	private float _progressBarWidth;
	private float _rewardWidth;
	private float _progress;
	private int _numberOfGainedRewards;
	private Material _shineMaterial;

	private void Awake()
	{
		_progressBarWidth = fillbar.GetComponent<RectTransform>().rect.size.x;
		_rewardWidth = rewardContainers[0].rewardContainer.GetComponent<RectTransform>().rect.size.x;
		// The first icon's starting material is the shine given to each reached reward; unreached
		// icons get null.
		_shineMaterial = rewardContainers[0].rewardIcon.material;
		clearRewards();
	}


	private void updateRewardList()
	{
		// Gap between slots. With a 600-wide bar, 100-wide slots and 3 rewards, space is 100 and
		// the slots sit at x 113, 313 and 513. With no rewards it is 0, which avoids dividing by
		// zero.
		float space = _rewards.Count>0 ? (_progressBarWidth-(_rewardWidth*_rewards.Count))/_rewards.Count : 0;
		for(int i=0; i<rewardContainers.Count; i++)
		{
			rewardContainers[i].rewardContainer.SetActive(i<_rewards.Count);

			if (i < _rewards.Count)
			{
				RectTransform rt_rewCont = rewardContainers[i].rewardContainer.GetComponent<RectTransform>();
				rt_rewCont.anchoredPosition = new Vector2(1.13f * (space) + (space + _rewardWidth) * i, rt_rewCont.anchoredPosition.y);
				rewardContainers[i].rewardAmount.text = "x" + _rewards[i].rewardAmount;
				if(_rewards[i].rewardType == RewardType.REWARD_COINS)
				{
					rewardContainers[i].rewardIcon.sprite = rewardIconCoins;
				}
				else if(_rewards[i].rewardType == RewardType.REWARD_GEMS)
				{
					rewardContainers[i].rewardIcon.sprite = rewardIconGems;
				}
				else if(_rewards[i].rewardType == RewardType.REWARD_CHEST)
				{
					rewardContainers[i].rewardIcon.sprite = _rewards[i].chest.ChestIcon;
				}
			}
		}

		// Progress is reapplied because the thresholds depend on the reward count.
		setProgress(_progress);
	}

	private IEnumerator showRewardParticles(int rewardIndex, float delay)
	{
		yield return new WaitForSecondsRealtime(delay);
		rewardContainers[rewardIndex].archievedParticle.SetActive(true);
	}

	private IEnumerator scaleInRewardCoroutine(int rewardIndex, float delay)
	{
		yield return new WaitForSecondsRealtime(delay);
		GameObject rewardIcon = rewardContainers[rewardIndex].rewardIcon.gameObject;
		rewardIcon.SetActive(true);
		Hashtable scaleArgs = new Hashtable();

		scaleArgs.Add("scale", Vector3.one*3.0f);
		scaleArgs.Add("time", 0.2f);
		scaleArgs.Add("ignoretimescale", true);
		scaleArgs.Add("easytype", " spring");
		
		iTween.ScaleFrom(rewardIcon, scaleArgs);

		// Index 0 plays star 1, index 1 plays star 2, and any later index plays star 3.
		SoundIds audioClip = rewardIndex == 0 ? SoundIds.SOUND_BOSS_RESULTS_PANEL_STAR_1 : SoundIds.SOUND_BOSS_RESULTS_PANEL_STAR_2;
		audioClip = rewardIndex < 2 ? audioClip : SoundIds.SOUND_BOSS_RESULTS_PANEL_STAR_3;
		AudioManager.Instance.playSound(audioClip);

		StartCoroutine(showRewardParticles(rewardIndex, 0.2f));
	}

	/// <summary>
	/// Hides the icon and particle at once. After the realtime delay, the coroutine scales the icon
	/// in from three times its size and shows the particle 0.2 seconds later.
	/// </summary>
	public void scaleInReward(int rewardIndex, float delay)
	{
		rewardContainers[rewardIndex].rewardIcon.gameObject.SetActive(false);
		rewardContainers[rewardIndex].archievedParticle.SetActive(false);
		StartCoroutine(scaleInRewardCoroutine(rewardIndex, delay));
	}

	public void addReward(RewardType rewardType, int rewardAmount, TokenCurrencyChest chest)
	{
		_rewards.Add(new RewardItem(rewardType, rewardAmount, chest));
		updateRewardList();
	}

	public void checkmarkReward(int rewardIndex)
	{
		rewardContainers[rewardIndex].checkmark.SetActive(true);
	}

	/// <summary>
	/// Sets the reward progress bar progress.
	/// </summary>
	/// <param name="progress">Progress, 0f ... 1f.</param>
	public void setProgress(float progress)
	{
		// The value is stored before clamping, so getProgress returns exactly what was passed.
		_progress = progress;
		_numberOfGainedRewards = 0;

		progress = Mathf.Clamp(progress, 0, 1.0f);

		float normalizedRewardWidth = _rewardWidth / _progressBarWidth;

		// Starts from the share of the bar covered by gaps, and each reached reward adds one slot
		// width. With 600, 100, 3 rewards and progress 0.5, this starts at 0.25. The 1/3 threshold
		// is met and adds 1/6, giving a fill of about 0.42 and one gained reward. Progress 1 fills
		// to exactly 1.
		float progressPosition = (progress * (_progressBarWidth - _rewards.Count * _rewardWidth)) / _progressBarWidth;

		for(int i=0; i<rewardContainers.Count && i < _rewards.Count; i++)
		{
			float rewardThresholdPosition = (1.0f+i) / _rewards.Count;

			if (progress >= rewardThresholdPosition)
			{
				progressPosition += normalizedRewardWidth;
				_numberOfGainedRewards++;
			}

			rewardContainers[i].rewardBG.gameObject.SetActive(progress >= rewardThresholdPosition);
			rewardContainers[i].rewardIcon.material = progress >= rewardThresholdPosition ? _shineMaterial : null;

			// Once a checkmark shows, lower progress no longer hides it or its particle; only
			// clearRewards resets them. Slots without a particle are never toggled here.
			if((!rewardContainers[i].checkmark.activeSelf) && rewardContainers[i].archievedParticle)
			{
				rewardContainers[i].archievedParticle.SetActive(progress >= rewardThresholdPosition);
				rewardContainers[i].checkmark.SetActive(progress >= rewardThresholdPosition);
			}
		}

		fillbar.fillAmount = progressPosition;
	}

	public float getProgress()
	{
		return _progress;
	}

	public int getNumberOfGainedRewards()
	{
		return _numberOfGainedRewards;
	}

	public void clearRewards()
	{
		_rewards = new List<RewardItem>();
		for(int i=0; i<rewardContainers.Count; i++)
		{
			if(rewardContainers[i].archievedParticle) rewardContainers[i].archievedParticle.SetActive(false);
            if(rewardContainers[i].checkmark) rewardContainers[i].checkmark.SetActive(false);
		}
		// Works with zero rewards: every slot is hidden and the progress loop does not run.
		updateRewardList();
		setProgress(0.0f);
	}

	public int getCoinsReward(int numberOfRewardsAlreadyWon)
	{
		int reward = 0;
		// Only indices from the given count up to the gained count are summed. With 2 gained and 1
		// already won, only index 1 counts.
		for(int i=numberOfRewardsAlreadyWon; i<_numberOfGainedRewards && i < _rewards.Count; i++)
		{
			if(_rewards[i].rewardType == RewardType.REWARD_COINS)
			{
				reward += _rewards[i].rewardAmount;
			}
		}
		return reward;
	}

	public int getGemsReward(int numberOfRewardsAlreadyWon)
	{
		int reward = 0;
		for(int i=numberOfRewardsAlreadyWon; i<_numberOfGainedRewards && i < _rewards.Count; i++)
		{
			if(_rewards[i].rewardType == RewardType.REWARD_GEMS)
			{
				reward += _rewards[i].rewardAmount;
			}
		}
		return reward;
	}

	public TokenCurrencyChest getChestReward(int numberOfRewardsAlreadyWon)
	{
		
		// Returns the first chest in that range, or null.
		for(int i=numberOfRewardsAlreadyWon; i<_numberOfGainedRewards && i < _rewards.Count; i++)
		{
			if(_rewards[i].rewardType == RewardType.REWARD_CHEST)
			{
				return _rewards[i].chest;
			}
		}
		return null;
	}
}
