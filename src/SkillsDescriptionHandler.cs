/*
 * Shows one skill's name, description and a coloured rarity line in three UI text fields. SetSkill
 * redraws only when it is given a different skill, so calling it again with the same one leaves
 * the texts as they are.
 */
using UnityEngine;
using UnityEngine.UI;


public class SkillsDescriptionHandler : MonoBehaviour
{
	public Text HeaderText;
	public Text DescriptionText;
	public Text StatsText;
	
	private Skill skill;

	
	public void SetSkill (Skill skill)
	{
		if (this.skill != skill)
		{
			this.skill = skill;
			refresh();
		}
	}
	
	
	private void refresh ()
	{
		HeaderText.text = skill.GetName();
		DescriptionText.text = skill.GetDescription();
		// The rarity is wrapped in a rich-text colour tag that uses the price list's mediumColor.
		// ToHtmlStringRGBA returns eight hex digits including alpha, so the result reads "<label>
		// <color=#RRGGBBAA><rarity></color>".
		string skillStatsFormat = "{0} <color=#{1}>{2}</color>";
		PriceListSpecs priceSpecs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(skill.UpgradePrices);
		Color skillStatColor = priceSpecs.mediumColor;
		string skillStatColorHEXFormat = ColorUtility.ToHtmlStringRGBA(skillStatColor).ToUpper();
		
		var rarity = Localizer.text ("RARITY_TITLE");

		string skillStatsText = string.Format(skillStatsFormat, rarity, skillStatColorHEXFormat, skill.GetRarity());
		
		StatsText.text = skillStatsText;
	}
}
