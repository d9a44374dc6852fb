/*
 * A modal popup for upgrading one skill. It shows the header, a row for each upgrade stat, the
 * coin cost, the XP gain and a skill card. OnEnable turns off the main canvas raycaster so only
 * the popup takes input, and OnDisable turns it back on, so SetMainCanvasRaycaster must be called
 * before the popup is first shown. UpgradeSkillClicked spends tokens and coins, raises the skill
 * level, grants XP, refreshes, raises SkillUpgraded, plays fireworks and saves. If the player's
 * level rose, it also shows the level-up panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class SkillUpgradePopup : MonoBehaviour
{
	public event Action SkillUpgraded;

	public Text HeaderText;

	public List<SkillUpgradeStatsHandler> SkillUpgradeStats;

	public Text UpgradeCostText;
	public Text XPAmountText;

	public GameObject XPUpgradeAmount;

	public GameObject MaxLevelSkillIndicator;

	public DisableableButton UpgradeButton;

	public GameObject CardHolder;
	public GameObject SkillCardPrefab;
	public LevelUpRewardPanel LevelUpRewardPanel;

	private GraphicRaycaster mainCanvasGraphicRaycaster;

	private SkillCardHandler skillCard;

	private Skill skill;
    private XpToTopbarTransportHandler XpTransportHandler;

    public void Awake()
	{
		// The card is created in Awake so that SetSkill and refresh can use it whenever the popup
		// is set up.
		GameObject skillCard = (GameObject)Instantiate(SkillCardPrefab, CardHolder.transform, false);
		this.skillCard = skillCard.GetComponent<SkillCardHandler>();
        XpTransportHandler = GetComponent<XpToTopbarTransportHandler>();
	}

	public void SetSkill(Skill skill)
	{
		// Only a new skill triggers a refresh here. Reopening the popup on the same skill is
		// handled by OnEnable.
		if (this.skill != skill)
		{
			this.skill = skill;
			skillCard.setSkill(skill);
			refresh();
		}
	}

	public void SetMainCanvasRaycaster(GraphicRaycaster mainCanvasGraphicRaycaster)
	{
		this.mainCanvasGraphicRaycaster = mainCanvasGraphicRaycaster;
	}

	private void refresh()
	{
		HeaderText.text = skill.GetName();

		List<SkillUpgrade> skillUpgrades = skill.GetSkillUpgrades();
		// Stat rows beyond the skill's number of upgrades are hidden. Upgrades beyond the number
		// of rows are not shown.
		for (int i = 0; i < SkillUpgradeStats.Count; ++i)
		{
			SkillUpgradeStats[i].gameObject.SetActive(skillUpgrades.Count > i);
			if (skillUpgrades.Count > i)
			{
				SkillUpgradeStats[i].SetSkillUpgrade(skill, skillUpgrades[i].UpgradeType);
			}
		}

		PriceListSpecs priceListSpecs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(skill.UpgradePrices);

		int playerLevel = GameData.Instance.getSkillLevel(skill.Id);

		// The XP the upgrade from the current level would give. It is shown on the button and sent
		// to the top bar.
		int xpValue = priceListSpecs.getXpGain(GameData.Instance.getSkillLevel(skill.Id));
		UpgradeCostText.text = string.Format(Localizer.text("UPGRADE_FOR"), priceListSpecs.getPriceAtLevel(playerLevel));
		XPAmountText.text = $"+{xpValue}<size=26> {Localizer.text("XP_SUFFIX")}</size>";

		bool skillCanBeUpgraded = skill.CanSkillBeUpgraded();
		bool isMaxLevel = skill.IsMaxLevel();

		UpgradeButton.gameObject.SetActive(!isMaxLevel);
		XPUpgradeAmount.SetActive(!isMaxLevel);
		MaxLevelSkillIndicator.SetActive(isMaxLevel);

		if (!isMaxLevel)
		{
			UpgradeButton.SetState(skillCanBeUpgraded);
		}

        // The top bar previews the pending XP only while the upgrade is possible. Otherwise it is
        // reset to 0.
        if (skillCanBeUpgraded)
        {
            GameData.Instance.setTopBarUpgradedXp(xpValue);
        } else
        { 
            GameData.Instance.setTopBarUpgradedXp(0);
        }

        skillCard.Refresh();
    }

	public void UpgradeSkillClicked()
	{
		PriceListSpecs priceListSpecs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(skill.UpgradePrices);

		int currentSkillLevel = GameData.Instance.getSkillLevel(skill.Id);

		int costOfUpgrade = priceListSpecs.getPriceAtLevel(currentSkillLevel);
		int costOfUpgradeInTokens = priceListSpecs.getRequiredTokensAtLevel(currentSkillLevel);

		int playerLevel = GameData.Instance.getPlayerLevel();

		// Only coins are checked here. The token cost is subtracted without its own check.
		if (costOfUpgrade <= GameData.Instance.getCoins())
		{
			// Sent before any state changes, so the event reports the level and costs from before
			// the upgrade.
			sendEventSkillsUpgrade();

			GameData.Instance.addTokens(skill.Id, -costOfUpgradeInTokens);
			GameData.Instance.increaseSkillLevel(skill.Id, 1);
			GameData.Instance.spendCoins(costOfUpgrade);

			// Need for two things:
			// 1. Update best skill
			// 2. Update to average weapon rarity or best skill rarity
			GameData.Instance.SendSkillStatusEvent();

			SWRVE.SendPurchase(((UnityEngine.Object)skill).name + "_" + skill.Id, "SC", costOfUpgrade, 1);

			if (priceListSpecs != null)
			{
				// The level has already been raised, so level - 1 gives the XP for the level just
				// left, the same value refresh showed.
				var xp_bonus = priceListSpecs.getXpGain(GameData.Instance.getSkillLevel(skill.Id)-1);

                if (XpTransportHandler != null)
                {
                    // Called before addXp, so the animation starts from the player's level and XP
                    // before the gain.
                    XpTransportHandler.AnimateXp(xp_bonus, GameData.Instance.getPlayerLevel(), GameData.Instance.getPlayerXp());
                } 

                GameData.Instance.addXp(xp_bonus);
			}

			refresh();

			SkillUpgraded?.Invoke();

			GameObject prefab = (GameObject)Instantiate(Resources.Load("Effects/Particles/VFX_UI_Fireworks"), gameObject.transform);
			prefab.transform.localPosition = new Vector3((UpgradeButton.transform).localPosition.x,
				(UpgradeButton.transform).localPosition.y, -150f);
			ParticleSystem particle = prefab.GetComponent<ParticleSystem>();

			particle.Stop();
			particle.useAutoRandomSeed = false;
			// A fresh random seed for each burst, so repeated upgrades don't play the same
			// pattern.
			particle.randomSeed = (uint)UnityEngine.Random.Range(0, int.MaxValue);
			particle.Play();

			GameData.Instance.savePlayerData();

			// playerLevel was read before the XP was added. A difference means the player levelled
			// up, and the reward panel appears after 2.5 s.
			if (playerLevel != GameData.Instance.getPlayerLevel() && GameData.Instance.isTutorialCompleted())
			{
				LevelUpRewardPanel.ShowDelay = 2.5f;
				LevelUpRewardPanel.gameObject.SetActive(true);
			}
        }
		else
		{
			GameData.Instance.notEnoughCoinsForPurchase();
		}
	}

	private void sendEventSkillsUpgrade()
	{
		int currentSkillLevel = GameData.Instance.getSkillLevel(skill.Id);
		PriceListSpecs specsCurrent = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(skill.UpgradePrices);
		int costOfUpgradeInTokens = specsCurrent.getRequiredTokensAtLevel(currentSkillLevel);

		SWRVE.EventBuilder eventBuilder = new SWRVE.EventBuilder();
		eventBuilder.AddParam("type", skill.Id);

		// Weapon events also carry the skill's object name.
		if (skill.Category == GameData.Instance.getSkills().WeaponSkill)
		{
			eventBuilder.AddParam("weaponName", ((UnityEngine.Object)skill).name);
		}
		eventBuilder.AddParam("skillLevel", GameData.Instance.getSkillLevel(skill.Id));
		eventBuilder.AddParam("tokensSpent", costOfUpgradeInTokens);
		eventBuilder.AddParam("coinsSpent", ListConfig<PriceListSpecs, PriceListIds>.getSpecs(skill.UpgradePrices).getPriceAtLevel(GameData.Instance.getSkillLevel(skill.Id)));
		eventBuilder.AddParam("topMission", GameData.Instance.getHighestCompletedLevel() + 1);

		// The event name depends on the skill's category. A skill in any other category sends no
		// upgrade event, but user attributes are still sent.
		if (skill.Category == GameData.Instance.getSkills().PassiveSkill)
		{
			SWRVE.SendEvent("skills.upgrade", eventBuilder);
		}
		else if (skill.Category == GameData.Instance.getSkills().WeaponSkill)
		{
			SWRVE.SendEvent("weapons.upgrade", eventBuilder);
		}
		else if (skill.Category == GameData.Instance.getSkills().ActiveSkill)
		{
			SWRVE.SendEvent("gear.upgrade", eventBuilder);
		}

		SWRVE.SendUserAttributes(false);
	}

	public void ClosePopup()
	{
		GameData.Instance.setAndroidBackButtonAction(null);
		gameObject.SetActive(false);
	}

	protected virtual void OnEnable()
	{
		if (GameData.Instance.isTutorialCompleted())
		{
			GameData.Instance.setAndroidBackButtonAction(ClosePopup);
		}
		mainCanvasGraphicRaycaster.enabled = false;
		if (skill)
		{
			refresh();
		}
	}

	protected virtual void OnDisable()
	{
		mainCanvasGraphicRaycaster.enabled = true;
		this.gameObject.SetActive(false);

        // Unity's bool test skips the top-bar reset when GameData is missing or already destroyed.
        if (GameData.Instance)
		{
            GameData.Instance.setTopBarAfterClosedUpgrade();
            GameData.Instance.setTopBarUpgradedXp(0);
        }
    }
}
