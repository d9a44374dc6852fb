/*
 * Shows one upgrade stat of a skill: icon, short description, current value and the change the
 * next level brings, formatted with the upgrade type's display format when one is set.
 */
using UnityEngine;
using UnityEngine.UI;


public class SkillUpgradeStatsHandler : MonoBehaviour
{
	public Image SkillIcon;
	public Text DescriptionText;
	public Text ValueText;
	public Text UpgradeBonusText;

	private Skill skill;
	private SkillUpgradeType upgradeType;

	public void SetSkillUpgrade(Skill skill, SkillUpgradeType upgradeType)
	{
		this.upgradeType = upgradeType;
		this.skill = skill;
		Refresh();
	}

	public void Refresh()
	{
		SkillIcon.sprite = upgradeType.Icon;
		DescriptionText.text = upgradeType.GetShortDescription();

		float currentLevelValue = skill.GetSkillValue(upgradeType);

		// The number is formatted before the display format is applied, so the format receives a
		// string.
		string formattedValue = currentLevelValue.ToString();

		if (upgradeType.ValueDisplayFormat != string.Empty)
		{
			formattedValue = string.Format(upgradeType.GetValueDisplayFormat(), formattedValue);
		}

		ValueText.text = formattedValue;

		if (UpgradeBonusText)
		{
			int level = GameData.Instance.getSkillLevel(skill.Id);

			// The value at the next level, used to get the difference shown as the bonus.
			float nextLevelValue = skill.GetSkillValue(upgradeType, level + 1);

			float upgradeBonus = nextLevelValue - currentLevelValue;

			// For example, 1.25 gives "1.25", 2.0 gives "2" and 0.5 gives "0.5".
			string bonusValue = upgradeBonus.ToString("###0.##");


			// No change means the bonus text is left blank. Positive changes get a "+" prefix, and
			// negative ones keep their own "-".
			if(upgradeBonus == 0f)
            {
				bonusValue = string.Empty;
			}
			else
			{
				if (upgradeBonus > 0f)
				{
					bonusValue = "+" + bonusValue;
				}

				if (upgradeType.ValueDisplayFormat != string.Empty)
				{
					bonusValue = string.Format(upgradeType.GetValueDisplayFormat(), bonusValue);
				}
			}

			UpgradeBonusText.text = bonusValue;
		}
	}
}
