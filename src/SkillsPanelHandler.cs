/*
 * Builds a horizontal strip of skill buttons from DisplayedSkills and keeps one selected skill.
 * Around that skill it redraws the description, upgrade stat rows, upgrade button label and badge,
 * 3D preview and locked-skill panel. Awake clones the button template and sizes the scroll
 * content. Start selects the default skill and marks the panel initialized. Every selection,
 * upgrade and unlock then goes through refresh, and subclasses override isSkillEquipped,
 * selectDefaultSkill and refresh to add equip behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;


public class SkillsPanelHandler : MonoBehaviour
{
	public SkillsDescriptionHandler SkillsDescriptionHandler;
	public SkillButtonHandler ButtonTemplate;
	
	public List<Skill> DisplayedSkills;
	public List<SkillUpgradeStatsHandler> SkillUpgradeStats;
	public List<DisableableButton> DisableableButtons;
	public SkillUpgradePopup SkillUpgradePopup;
	
	public Skills3DPreviewManager Skills3dManager;
	public ObjectInputRotator ObjectInputRotator;
	public Text UpgradeButtonText;

	public GameObject UpgradeNotification;
	public GameObject LockedSkillPanel;
	public Text LockedSkillInfo;
	public Text UnlockCost;
	
	protected List<SkillButtonHandler> skillButtonHandlers;
	protected RectTransform scrollContent;
	
	protected Skill selectedSkill;
	protected bool isInitialized;
	private bool isScrollDisabled;

	
	protected virtual void Awake ()
	{
		// Sorting by LevelRequirement fixes the button order, and index 0, the lowest requirement,
		// becomes the default selection.
		DisplayedSkills = DisplayedSkills.OrderBy(x => x.LevelRequirement).ToList();
		skillButtonHandlers = new List<SkillButtonHandler>();
		scrollContent = ButtonTemplate.transform.parent.GetComponent<RectTransform>();
		
		for (int i = 0; i < DisplayedSkills.Count; i++)
		{
			// The template itself becomes the first button and is cloned only for the rest.
			// DisplayedSkills therefore needs at least one entry for the [0] lookups here and in
			// selectDefaultSkill.
			SkillButtonHandler currentButton = ButtonTemplate;
			
			if (i > 0)
			{
				currentButton = (GameObject.Instantiate(ButtonTemplate, scrollContent) as SkillButtonHandler).GetComponent<SkillButtonHandler>();
			}
			
			currentButton.SetSkill(DisplayedSkills[i]);
			currentButton.gameObject.name = DisplayedSkills[i].Id;
			// Each button reports clicks through SkillSelected, which leads to onSkillSelected and
			// a full refresh.
			currentButton.SkillSelected += onSkillSelected;
			skillButtonHandlers.Add(currentButton);
		}
		
		for (int i = 0; i < SkillUpgradeStats.Count; i++)
		{
			// Until Start runs, every stat row is bound to the first skill's first upgrade type.
			// refresh later rebinds the rows to the selected skill.
			SkillUpgradeStats[i].SetSkillUpgrade(DisplayedSkills[0], DisplayedSkills[0].SkillUpgrades.First().Key);
		}
		
		RectTransform buttonRect = ButtonTemplate.GetComponent<RectTransform>();
		HorizontalLayoutGroup layoutGroup = ButtonTemplate.transform.parent.GetComponent<HorizontalLayoutGroup>();
		// The content width is the padding, plus every button's width, plus the gaps between
		// buttons. For example, 4 buttons of 200 with spacing 10 and padding 20+20 give 40 + 800 +
		// 30 = 870.
		float panelWidth = layoutGroup.padding.left + layoutGroup.padding.right;
		panelWidth += DisplayedSkills.Count * buttonRect.sizeDelta.x;
		panelWidth += (DisplayedSkills.Count - 1) * layoutGroup.spacing;
		scrollContent.sizeDelta = new Vector2(panelWidth, scrollContent.sizeDelta.y);
		
		RectTransform myRect = GetComponent<RectTransform>();
		// When the whole strip fits, scrolling is turned off and the strip is centred. An 870-wide
		// strip in a 1000-wide panel is shifted by (1000 - 870) * 0.5 = 65.
		if (scrollContent.rect.width <= myRect.rect.width)
		{
			isScrollDisabled = true;
			GetComponentInChildren<ScrollRect>().enabled = false;
			
			float offset = (myRect.rect.width - scrollContent.rect.width) * 0.5f;
			scrollContent.anchoredPosition = new Vector3(offset, 0, 0);
		}

		SkillUpgradePopup.SetMainCanvasRaycaster(GetComponentInParent<GraphicRaycaster>());
		// After each upgrade the popup calls refresh, so levels, token counts and the button label
		// are redrawn.
		SkillUpgradePopup.SkillUpgraded += refresh;
	}
	
	
	protected virtual void Start ()
	{
		// On first activation OnEnable runs before Start and skips selection because the flag is
		// still false. Every later re-enable selects the default skill again.
		selectDefaultSkill();
		isInitialized = true;
		refresh();
	}
	
	
	protected virtual void onSkillSelected (Skill skill)
	{
		selectedSkill = skill;
		refresh();
	}
	
	
	protected virtual void OnEnable ()
	{
		if (isInitialized)
		{
			selectDefaultSkill();
		}

		if(!isScrollDisabled)
		{
			// Reopening the panel scrolls back to the start, unless Awake centred the strip.
			scrollContent.anchoredPosition = new Vector3(0, 0, 0);
		}
	}
	
	
	protected virtual void selectDefaultSkill ()
	{
		skillButtonHandlers[0].ForceSelect();
	}
	
	
	protected virtual void refresh ()
	{
		// Every button redraws and gets its equipped mark. In this base class isSkillEquipped
		// always returns false.
		for (int i = 0; i < skillButtonHandlers.Count; i++)
		{
			SkillButtonHandler currentButton = skillButtonHandlers[i];
			bool equipped = isSkillEquipped(currentButton.GetSkill());
			
			currentButton.Refresh();
			currentButton.SetEquipped(equipped);
		}
		
		for (int i = 0; i < SkillUpgradeStats.Count; i++)
		{
			SkillUpgradeStats[i].Refresh();
		}

		SkillsDescriptionHandler.SetSkill(selectedSkill);

		// Rows beyond the selected skill's upgrade count are hidden. With 3 rows and 2 upgrades,
		// for example, row 2 is deactivated and rows 0 and 1 show those upgrades.
		List<SkillUpgrade> skillUpgrades = selectedSkill.GetSkillUpgrades();
		for (int i = 0; i < SkillUpgradeStats.Count; i++)
		{
			SkillUpgradeStats[i].gameObject.SetActive(skillUpgrades.Count > i);
			if (skillUpgrades.Count > i)
			{
				SkillUpgradeStats[i].SetSkillUpgrade(selectedSkill, skillUpgrades[i].UpgradeType);
			}
		}
		
		// All buttons except the selected skill's button are deselected.
		for (int i = 0; i < skillButtonHandlers.Count; i++)
		{
			if (skillButtonHandlers[i].GetSkill() != selectedSkill)
			{
				skillButtonHandlers[i].Deselect();
			}
		}

		bool isLocked = selectedSkill.IsLocked();
		
		for (int i = 0; i < DisableableButtons.Count; i++)
		{
			DisableableButtons[i].SetState(!isLocked);
		}

		// Uses the same rule as the notification badge: enough tokens for the cost at the current
		// level, and a level below Levels - 1.
		int skillLevel = GameData.Instance.getSkillLevel(selectedSkill.Id);
		int maxSkillLevel = selectedSkill.Levels - 1;
		int skillTokenCount = GameData.Instance.getTokenCount(selectedSkill.Id);
		int tokensRequired = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(selectedSkill.UpgradePrices).getRequiredTokensAtLevel(skillLevel);
		bool isUpgradeable = skillTokenCount >= tokensRequired && skillLevel < maxSkillLevel;
		// The button text becomes INFO for locked or non-upgradeable skills. The badge depends on
		// isUpgradeable alone, so a locked skill can still show it.
		if (isLocked || !isUpgradeable)
		{
			UpgradeButtonText.text = Localizer.text("INFO");
		}
		else
		{
			UpgradeButtonText.text = Localizer.text("BUTTON_UPGRADE");
		}
		
		UpgradeNotification.SetActive(isUpgradeable);
		
		Skills3dManager.Skills3DPreview.SetInputRotator(ObjectInputRotator);
		Skills3dManager.Skills3DPreview.SetSkill(selectedSkill);
		
		LockedSkillPanel.SetActive(isLocked);
		
		if (isLocked)
		{
			// The level requirement is passed as the first format argument of the localized text.
			LockedSkillInfo.text = string.Format(Localizer.text("UNLOCK_SKILL_AT_LEVEL"), selectedSkill.LevelRequirement);
			UnlockCost.text = selectedSkill.BuyCost.ToString();
		}
	}
	
	
	protected virtual bool isSkillEquipped (Skill skill)
	{
		return false;
	}
	
	
	/// <summary>
	/// Opens the popup for the selected skill whatever its state. The popup's SkillUpgraded event
	/// leads back to refresh.
	/// </summary>
	public void UpgradeButtonClicked ()
	{
		SkillUpgradePopup.gameObject.SetActive(true);
		SkillUpgradePopup.SetSkill(selectedSkill);
	}
	
	
	/// <summary>
	/// Searches the buttons one by one and returns null when no button shows the skill.
	/// </summary>
	public GameObject GetSkillButton (Skill skill)
	{
		for (int i = 0; i < skillButtonHandlers.Count; i++)
		{
			if (skillButtonHandlers[i].GetSkill() == skill)
			{
				return skillButtonHandlers[i].gameObject;
			}
		}
		
		return null;
	}

	
	public void UnlockSkillClicked ()
	{
		// Coins are spent, the skill is recorded as bought and the player data is saved, and only
		// then is the UI redrawn.
		int currentCoins = GameData.Instance.getCoins();
		
		if (currentCoins >= selectedSkill.BuyCost)
		{
			GameData.Instance.spendCoins(selectedSkill.BuyCost);
			GameData.Instance.AddBoughtSkillId(selectedSkill.Id);
			GameData.Instance.savePlayerData();
			refresh();
			onSkillSelected(selectedSkill);
			
			// The analytics item id joins the category's resource prefix, the skill id and
			// "_Unlock".
			SWRVE.SendPurchase(selectedSkill.Category.ResourcePrefix + selectedSkill.Id + "_Unlock", "SC", selectedSkill.BuyCost, 1);

		}
		else
		{
			// With too few coins nothing is spent, and GameData handles the shortfall.
			GameData.Instance.notEnoughCoinsForPurchase();
		}
	}
}
