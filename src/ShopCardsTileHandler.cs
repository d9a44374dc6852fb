/*
 * Fills the shop's card slots with randomly chosen skills and rerolls them for gems or on a timer.
 * Awake groups every skill by its UpgradePrices rarity and maps each rarity to a per-token cost.
 * Start restores the skill ids saved in GameData.ShopAvailableTokens, or rolls new ones if none
 * are saved. A reroll builds per-rarity lists of skills that are unlocked, not maxed and still
 * missing tokens, drops skills already on offer when more than three are available, then for each
 * slot picks a rarity by that slot's weights and a skill within it, removing the skill so no later
 * slot in the same roll gets it. Rerolls seed Unity's random generator from ShopTokenTimestamp,
 * which rerollCards sets first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class ShopCardsTileHandler : MonoBehaviour {
    public ShopCardHandler[] ShopCardHandlers;
	public int CommonCardBaseCost;
	public int RareCardBaseCost;
	public int EpicCardBaseCost;
	public int GalacticCardBaseCost;
	public int RerollCost;
	//textsCache
	public Text RerollCostText;
	public Text RerollTimeText;
    /// <summary>
    /// Seconds between automatic rerolls; 900 is 15 minutes.
    /// </summary>
    private long cardsAutoRerollTime = 900;

	/// <summary>
	/// Every skill grouped by rarity, filled once in Awake and never changed afterwards.
	/// </summary>
	private Dictionary<PriceListIds, List<Skill>> allSkillsRarities;
	/// <summary>
	/// Rebuilt on each reroll and emptied as slots take skills from it.
	/// </summary>
	private Dictionary<PriceListIds, List<Skill>> availableSkillsRarities;
	private Dictionary<PriceListIds, int> raritiesCosts;


    protected virtual void Awake()
    {
		this.allSkillsRarities = new Dictionary<PriceListIds, List<Skill>> {
			{ PriceListIds.LIST_PRICE_COMMON, new List<Skill>() },
			{ PriceListIds.LIST_PRICE_RARE, new List<Skill>() },
			{ PriceListIds.LIST_PRICE_EPIC, new List<Skill>() },
			{ PriceListIds.LIST_PRICE_GALACTIC, new List<Skill>() }
		};

		PioneerSkills skills = GameData.Instance.getSkills();
		foreach (KeyValuePair<string, Skill> pair in skills.SkillsDictionary)
		{
			// Each skill's UpgradePrices has to be one of the four keys above.
			this.allSkillsRarities[pair.Value.UpgradePrices].Add(pair.Value);
		}

        // Costs are copied from the Inspector fields here, so later changes to those fields are
        // not seen.
        this.raritiesCosts = new Dictionary<PriceListIds, int>
        {
            { PriceListIds.LIST_PRICE_COMMON, this.CommonCardBaseCost },
            { PriceListIds.LIST_PRICE_RARE, this.RareCardBaseCost },
            { PriceListIds.LIST_PRICE_EPIC, this.EpicCardBaseCost },
            { PriceListIds.LIST_PRICE_GALACTIC, this.GalacticCardBaseCost }
        };

		this.RerollCostText.text = this.RerollCost.ToString ();

    }

    protected virtual void Start()
    {
        // With no saved ids a fresh roll fills every slot; otherwise slot i shows saved id i.
        if (GameData.Instance.ShopAvailableTokens.Count == 0)
        {
			rerollSkillHandlers();
        }
        else
        {
			for (int i = 0; i < this.ShopCardHandlers.Length; i++)
			{
                // Slots beyond the saved ids, or whose id is no longer in the skills dictionary,
                // are hidden.
                if (GameData.Instance.ShopAvailableTokens.Count <= i)
                {
                    this.ShopCardHandlers[i].gameObject.SetActive(false);
                    continue;
                }
				PioneerSkills skills = GameData.Instance.getSkills();

                string skillId = GameData.Instance.ShopAvailableTokens[i];
                if(!skills.SkillsDictionary.ContainsKey(skillId))
                {
                    this.ShopCardHandlers[i].gameObject.SetActive(false);
                    continue;
                }
                Skill skill = skills.SkillsDictionary[skillId];

                bool skillIsNotNull = skill != null;
				this.ShopCardHandlers[i].gameObject.SetActive(skillIsNotNull);
                if (skillIsNotNull)
				{
					this.ShopCardHandlers[i].SetSkill(skill);
					// Writes the price text with this skill's rarity cost after SetSkill has set
					// the token count.
					this.ShopCardHandlers[i].SetCardCost(this.raritiesCosts[skill.UpgradePrices]);
				}	
			}
        }
    }

    //i created available skills dictionary and then fill it based on availability skill function, as it was complicated to manage available skills dictionary
    //directly, we should use the availability function only when there are more than 3 available skills, so it could reroll for buy, otherwise, fill available skill
    //dictionary with all skill
    private void updateAvailableSkills()
    {
        // Each list is a new filtered copy, so removals during a reroll never touch
        // allSkillsRarities.
        this.availableSkillsRarities = new Dictionary<PriceListIds, List<Skill>>();
        this.availableSkillsRarities.Add(PriceListIds.LIST_PRICE_COMMON, this.getAvailableSkills(PriceListIds.LIST_PRICE_COMMON));
        this.availableSkillsRarities.Add(PriceListIds.LIST_PRICE_RARE, this.getAvailableSkills(PriceListIds.LIST_PRICE_RARE));
        this.availableSkillsRarities.Add(PriceListIds.LIST_PRICE_EPIC, this.getAvailableSkills(PriceListIds.LIST_PRICE_EPIC));
        this.availableSkillsRarities.Add(PriceListIds.LIST_PRICE_GALACTIC, this.getAvailableSkills(PriceListIds.LIST_PRICE_GALACTIC));
    }

    private void rerollSkillHandlers()
    {
        this.updateAvailableSkills();
        // Skills on offer are excluded only when more than three are available in total: with 5
        // available and 3 of them on offer, the new roll draws from the other 2 and any slot left
        // without a skill is hidden.
        if(this.availableSkillsRarities.Sum(x => x.Value.Count) > 3)
        {
            for(int i = 0; i < GameData.Instance.ShopAvailableTokens.Count; i++)
            {
				PioneerSkills skills = GameData.Instance.getSkills();
				string skillId = GameData.Instance.ShopAvailableTokens[i];

                if(!skills.SkillsDictionary.ContainsKey(skillId))
                {
                    continue;
                }

                Skill fillSkill = skills.SkillsDictionary[skillId];
                if (fillSkill != null)
                {
                    removeSkillFromAvailableList(fillSkill);
                }
			}
        }

        // The saved list is rebuilt from the new picks as each slot is filled. The draws are seeded
        // once from the reroll timestamp, so a given timestamp repeats the same picks.
        GameData.Instance.ShopAvailableTokens = new List<string>();
        // The cast keeps only the int part of the long timestamp.
        UnityEngine.Random.InitState((int)GameData.Instance.ShopTokenTimestamp);
        for (int i = 0; i < this.ShopCardHandlers.Length; i++)
        {
            rerollShopCardHandler(this.ShopCardHandlers[i]);
        }
    }


    public void RerollButtonClicked()
	{
		// Gems are spent and saved before the reroll, which waits 0.1 s in delayedReroll while the
		// cards start their spin.
		if (GameData.Instance.getGems() >= RerollCost)
		{
			GameData.Instance.spendGems(RerollCost);
			GameData.Instance.savePlayerData ();
            base.StartCoroutine(this.delayedReroll(0.1f));
            animateRerollSkillHandlers();
			SWRVE.SendPurchase ("Shop_Reroll", "HC", RerollCost, 1);
		}
		else
		{
			GameData.Instance.notEnoughGemsForPurchase ();	
		}
	}

    private IEnumerator delayedReroll(float delay)
    {
        yield return new WaitForSeconds(delay);
        this.rerollCards();
    }

	protected virtual void Update()
	{		
		// Remaining equals interval minus time since the last reroll: 900 - 1000 = -100 triggers a
		// reroll and the label shows a full 900 again.
		long remainingTime = this.cardsAutoRerollTime - (Utils.getSystemTimestamp() - GameData.Instance.ShopTokenTimestamp);
		if (remainingTime <= 0) {
            rerollCards();
            remainingTime = this.cardsAutoRerollTime;
		}

        this.RerollTimeText.text = string.Format(Localizer.text("SHOP_NEXT_CARDS_IN"), Utils.timeInSecondsToHMS(remainingTime));
	}

	private void rerollCards()
	{
		// The timestamp is set before rerolling because rerollSkillHandlers seeds its random draws
		// from it.
		GameData.Instance.ShopTokenTimestamp = Utils.getSystemTimestamp();
		rerollSkillHandlers();
		// Persists the new ids and timestamp.
		GameData.Instance.savePlayerData();
	}

    private void animateRerollSkillHandlers()
    {
        for (int i = 0; i < this.ShopCardHandlers.Length; i++)
		{
            this.ShopCardHandlers[i].AnimateReroll();
		}
    }

	/// <summary>
	/// A null skill hides the slot and adds no id, so the saved list can hold fewer ids than there
	/// are slots. The cost is set before SetSkill so refresh already prices with it.
	/// </summary>
	private void rerollShopCardHandler(ShopCardHandler shopCardHandler)
	{
        Skill skill = this.selectHandlerSkill(shopCardHandler);
		bool skillIsNotNull = skill != null;
        shopCardHandler.gameObject.SetActive(skillIsNotNull);
        if(skillIsNotNull)
		{
            shopCardHandler.SetCardCost(this.raritiesCosts[skill.UpgradePrices]); 
			shopCardHandler.SetSkill(skill);
            this.removeSkillFromAvailableList(skill);
			GameData.Instance.ShopAvailableTokens.Add(skill.Id);
		}
	}

    //method removes skill from available skills lists to not repeat skills multiple times. 
    private void removeSkillFromAvailableList(Skill skill)
    {
        // Stops at the first list holding the skill, since each skill sits in only one rarity
        // list.
        foreach (KeyValuePair<PriceListIds, List<Skill>> pair in this.availableSkillsRarities)
        {
            if (pair.Value.Contains(skill))
            {
                pair.Value.Remove(skill);
                break;
            }
        }
    }

    /// <summary>
    /// Uniform pick within the chosen rarity; returns null when no rarity has skills left.
    /// </summary>
    private Skill selectHandlerSkill(ShopCardHandler shopCardHandler)
    {
        List<Skill> skillsRarity = this.selectSkillsRarity(shopCardHandler);
        if (skillsRarity.Count > 0)
        {
            int skillIndex = UnityEngine.Random.Range(0, skillsRarity.Count);
            Skill selectedSkill = skillsRarity[skillIndex];
            return selectedSkill;
        }

        return null;
    }

	private List<Skill> selectSkillsRarity(ShopCardHandler shopCardHandler)
	{
        // The two lists stay index-aligned, so the index from the weighted pick maps back to its
        // rarity; only rarities with skills left take part, each with this slot's own weight.
        List<PriceListIds> availableRarities = new List<PriceListIds>();
        List<float> raritiesFrequencies = new List<float>();
		foreach (KeyValuePair<PriceListIds, List<Skill>> pair in this.availableSkillsRarities)
		{
            if (pair.Value.Count > 0)
			{
                availableRarities.Add(pair.Key);
                raritiesFrequencies.Add(shopCardHandler.GetRaritiesFrequencies()[pair.Key]);
			}
		}

        if (raritiesFrequencies.Count > 0)
		{
            int frequencyIndex = Utils.PickRandomIndex(raritiesFrequencies);
            PriceListIds rarityKey = availableRarities[frequencyIndex];
			// Returns the live list, so the caller's removal of the picked skill shows up in later
			// slots.
			return this.availableSkillsRarities[rarityKey];
		}

		return new List<Skill>();
	}



	private List<Skill> getAvailableSkills(PriceListIds rarity)
	{
		List<Skill> skills = this.allSkillsRarities[rarity];
		List<Skill> availableSkillsList = new List<Skill>();
		for (int i = 0; i < skills.Count; i++)
		{
			// A skill is offered only if unlocked, still missing tokens and not at max level.
			if (!skills[i].IsLocked() && !skills[i].AreAllTokensFound() && !skills[i].IsMaxLevel())
			{
				availableSkillsList.Add(skills[i]);
			}
		}
		return availableSkillsList;
	}
}
