/*
 * Fills a skill card with name, rarity, level, token progress, an upgrade arrow and border and
 * glow colours taken from the skill's price list. It refreshes on enable and whenever setSkill
 * receives a different skill.
 */
using UnityEngine;
using UnityEngine.UI;


public class SkillCardHandler : MonoBehaviour
{
	public Text NameText;
	public Text RarityText;
	public Text LevelText;
	public Text ProgressText;
	public Text AmountText;

	public Image Icon;
	public Image ProgressFill;
	public Image Glow;
	public Image Border;
	public Image BorderHighlight1;
	public Image BorderHighlight2;

	public GameObject UpgradeArrow;

	public Skill Skill;

	/// <summary>
	/// Set only through SetMultipleAmount, and shown at the next Refresh. A value of 0 or less
	/// hides the amount text.
	/// </summary>
	private int multipleAmount;

	protected virtual void OnEnable()
	{
		Refresh();
	}

	public void setSkill(Skill skill)
	{
		if (Skill != skill)
		{
			Skill = skill;
			Refresh();
		}
	}

	public void Refresh()
	{
		// Unity's bool test on the object, so a missing or destroyed skill leaves the card as it
		// is.
		if (!Skill)
		{
			return;
		}
		PriceListSpecs priceListSpecs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(Skill.UpgradePrices);

		int skillLevel = GameData.Instance.getSkillLevel(Skill.Id);
		int maxLevel = Skill.Levels - 1;
		int tokensAmount = GameData.Instance.getTokenCount(Skill.Id);

		int requiredTokensAmount = priceListSpecs.getRequiredTokensAtLevel(skillLevel);
		var currentToken = tokensAmount;
		var maxToken = requiredTokensAmount;

		bool upgradeable = (tokensAmount >= requiredTokensAmount && skillLevel < maxLevel);

		// This fill and the progress text are overwritten below when the skill is at max level.
		ProgressFill.fillAmount = (float)currentToken / maxToken;

		NameText.text = Skill.GetName();
		RarityText.text = Skill.GetRarity();
		LevelText.text = Localizer.text("LEVEL_PREFIX") + " " + (skillLevel + 1);
		ProgressText.text = currentToken + " / " + maxToken;

		RarityText.color = priceListSpecs.mediumColor;

		Icon.sprite = Skill.Icon;

		if (skillLevel == maxLevel)
		{
			ProgressFill.fillAmount = 1f;
			ProgressText.text = Localizer.text("VALUE_MAX");
		}

		UpgradeArrow.gameObject.SetActive(upgradeable);

		ProgressFill.color = upgradeable ?	new Color(0.2f, 0.67f, 0.06f) :		// Green
											new Color(0.1f, 0.5f, 0.8f);		// Blue

		// The glow object is shown only when the skill uses the epic price list, but its colour is
		// always set.
		Glow.gameObject.SetActive(priceListSpecs.id == PriceListIds.LIST_PRICE_EPIC);
		Glow.color = priceListSpecs.lightColor;

		bool displayAmount = multipleAmount > 0;
		AmountText.gameObject.SetActive(displayAmount);
		if (displayAmount)
		{
			AmountText.text = "x <size=50>" + multipleAmount + "</size>";
		}

		Border.color = priceListSpecs.darkColor;
		BorderHighlight1.color = priceListSpecs.mediumColor;
		BorderHighlight2.color = priceListSpecs.lightColor;
	}

	public void SetMultipleAmount(int amount)
	{
		multipleAmount = amount;
	}
}
