/*
 * Shows one skill button in a list: name, icon, token progress toward the next level, level label,
 * lock state and an upgrade badge. It also tracks selection and raises SkillSelected. Select fires
 * only when the button is not already selected, while ForceSelect always fires. SetSkill calls
 * Refresh only when the skill changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class SkillButtonHandler : MonoBehaviour
{
	public Text NameText;
	public Text ProgressText;
	public Text EquippedText;
	public Text LevelText;
	public Text LockedText;
	public Image IconImage;
	public Image ProgressBarFill;
	public Image BackgroundImage;

	public GameObject UpgradeNotification;
	public GameObject ProgressBar;
	public GameObject LockParent;

	public SelectionCircle EquippedCircle;
	public SelectionCircle SelectionCircle;

	private Skill skill;
	private bool isSelected;

	/// <summary>
	/// Static, so every button shares one grayscale material, loaded by the first Awake that finds
	/// it missing.
	/// </summary>
	private static Material grayedOutMaterial;

	public event Action<Skill> SkillSelected;

	protected virtual void Awake()
	{
		if (grayedOutMaterial == null)
		{
			grayedOutMaterial = Resources.Load("Materials/UI/UIBlackAndWhiteMaterial") as Material;
		}
	}

	public void Select()
	{
		if (!isSelected)
		{
			ForceSelect();
		}
	}

	public void ForceSelect()
	{
		SelectionCircle.Select();
		isSelected = true;
		// The event has no handler until something subscribes, so the null check avoids a call on
		// nothing.
		if (SkillSelected != null)
		{
			SkillSelected(skill);
		}
	}

	public void Deselect()
	{
		if (isSelected)
		{
			SelectionCircle.Deselect();
			isSelected = false;
		}
	}

	public void SetSkill(Skill skill)
	{
		if (this.skill != skill)
		{
			this.skill = skill;
			Refresh();
		}
	}

	public Skill GetSkill()
	{
		return skill;
	}

	public void Refresh()
	{
		NameText.text = skill.GetName();
		IconImage.sprite = skill.Icon;

		PriceListSpecs priceListSpecs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(skill.UpgradePrices);

		int skillLevel = GameData.Instance.getSkillLevel(skill.Id);
		// Skill levels count from zero. The highest stored level is Levels - 1, and the displayed
		// level is the stored level + 1.
		int maxLevel = skill.Levels - 1;
		int tokensAmount = GameData.Instance.getTokenCount(skill.Id);

		int requiredTokensAmount = priceListSpecs.getRequiredTokensAtLevel(skillLevel);
		var currentToken = tokensAmount;
		var maxToken = requiredTokensAmount;
		

		var skills = GameData.Instance.getSkills();
		// At max level the bar shows "max" and full, because there is no next level's token cost
		// to show.
		if (skillLevel == maxLevel)
		{
			ProgressText.text = Localizer.text("VALUE_MAX");
			ProgressBarFill.fillAmount = 1f;
		} else
        {
			ProgressText.text = currentToken + " / " + maxToken;
			// For example, 3 of 10 tokens gives 0.3. Holding 15 of 10 gives 1.5, which Image
			// clamps to a full bar.
			ProgressBarFill.fillAmount = (float)currentToken / maxToken;
		}

		bool locked = skill.IsLocked();
		LockParent.SetActive(locked);
		ProgressText.gameObject.SetActive(!locked);
		if (locked)
		{
			LockedText.text = string.Format("{0} {1}", Localizer.text("LEVEL_PREFIX"), skill.LevelRequirement);
		}
		Color grayedOutColor = new Color(0.7f, 0.7f, 0.7f);
		// A null material returns the icon to the default UI material when the skill is unlocked.
		IconImage.material = (locked ? grayedOutMaterial : null);
		IconImage.color = (locked ? grayedOutColor : Color.white);

		if (!locked)
		{
			LevelText.text = string.Format("{0} {1}", Localizer.text("LVL"), skillLevel + 1);
		}
		LevelText.enabled = !locked;


		// Needs enough tokens and a level below max. This also turns the bar from blue to green.
		bool upgradeable = (tokensAmount >= requiredTokensAmount) && skillLevel < maxLevel;
		UpgradeNotification.SetActive(upgradeable);
		ProgressBarFill.color = upgradeable ?	new Color(0.2f, 0.67f, 0.06f) :		// Green
												new Color(0.1f, 0.5f, 0.8f);		// Blue
		ProgressText.color = locked ? grayedOutColor : Color.white;

		ProgressBar.SetActive(!locked);
	}

	public void SetEquipped(bool equipped)
	{
		if (equipped)
		{
			EquippedCircle.Select();
		}
		else
		{
			EquippedCircle.Deselect();
		}
	}
}
