/*
 * Counts how many skills in skillsToCheck can be upgraded right now and shows that number on a
 * badge, which is hidden when the number is zero. The count runs once at Start and again on each
 * outside call to UpdateNotificationStatus. It reads levels and token counts from GameData and
 * token costs from each skill's price list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class SkillsNotificationHandler : MonoBehaviour
{
	public Text SkillsCountText;
	public GameObject NotificationObject;
	public List<Skill> skillsToCheck = new List<Skill>();
	
	
	public void Start ()
	{
		UpdateNotificationStatus();
	}

	
	public void UpdateNotificationStatus ()
	{
		int upgradeableSkillsCount = 0;
		for (int i = 0; i < skillsToCheck.Count; i++)
		{
			if (isAvailableForUpgrade(skillsToCheck[i]))
			{
				upgradeableSkillsCount++;
			}
		}
		// The label is capped, so 12 upgradeable skills show "9+".
		if (upgradeableSkillsCount > 9)
		{
			SkillsCountText.text = "9+";
		}
		else
		{
			SkillsCountText.text = upgradeableSkillsCount.ToString();
		}
		NotificationObject.SetActive(upgradeableSkillsCount!=0);
	}
	/// <summary>
	/// A skill at Levels - 1 is maxed and never counts.
	/// </summary>
	private bool isAvailableForUpgrade(Skill skill)
	{
		int skillLevel = GameData.Instance.getSkillLevel(skill.Id);
		int maxSkillLevel = skill.Levels - 1;
		int skillTokenCount = GameData.Instance.getTokenCount(skill.Id);
		PriceListSpecs priceSpecs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(skill.UpgradePrices);
		int tokensRequired = priceSpecs.getRequiredTokensAtLevel(skillLevel);
		// Both conditions must hold. For example, a skill at level 2 with Levels 5 and 30 tokens
		// counts when the cost at level 2 is 25, and does not count when the cost is 40.
		return(skillLevel < maxSkillLevel && tokensRequired <= skillTokenCount);
	}
}
