/*
 * Shows one shop card for a skill and sells that skill's tokens for coins. Awake creates the card
 * prefab, reads per-rarity draw weights from resource attributes (falling back to the Inspector
 * values) and fixes how many tokens one purchase grants per rarity. SetSkill and SetCardCost,
 * called by the owning tile, store the skill and per-token price, and refresh turns them into the
 * token count, the shown total price and the buy button's visibility. BuyCardClicked charges that
 * total, credits the tokens, reports the purchase and plays a scale tween and fireworks. refresh
 * also runs on enable and whenever GameData raises TokensAdded.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ShopCardHandler : MonoBehaviour {
    /// <summary>
    /// The tile passes these, per rarity, to Utils.PickRandomIndex when choosing which rarity this
    /// card draws its skill from.
    /// </summary>
    public float CommonCardFrequency;
    public float RareCardFrequency;
    public float EpicCardFrequency;
    public float GalacticCardFrequency;
    //button objects
    public GameObject BuyCardButton;
    //text components
    public Text PriceText;
    public GameObject SkillCardPrefab;

    private SkillCardHandler cardHandler;
    /// <summary>
    /// Read by ShopCardsTileHandler.selectSkillsRarity, which looks up only the rarities that still
    /// have skills left.
    /// </summary>
    private Dictionary<PriceListIds, float> raritiesFrequencies;    
    /// <summary>
    /// Largest number of tokens one purchase grants per rarity; refresh caps it at the tokens the
    /// skill still lacks.
    /// </summary>
    private Dictionary<PriceListIds, int> raritiesAmounts;
	/// <summary>
	/// Price of a single token; the shown and charged price is this times amountOfTokens.
	/// </summary>
	private int baseCardCost;
	private Skill skill;
    /// <summary>
    /// Tokens the next purchase grants, set by refresh; it is zero until a skill is set, so the
    /// price shows 0 before that.
    /// </summary>
    private int amountOfTokens;

    protected virtual void Awake()
    {
        // Created under this transform first so that the next line finds its SkillCardHandler.
        Instantiate(SkillCardPrefab, transform, false);
        this.cardHandler = GetComponentInChildren<SkillCardHandler>();
        // Each key is this GameObject's name plus a rarity suffix, so cards in different slots can
        // carry different weights; the Inspector value is the fallback.
        this.CommonCardFrequency = SWRVE.GetResourceAttribute<float>("ShopCards", this.name + "_CommonFrequency", this.CommonCardFrequency);
        this.RareCardFrequency = SWRVE.GetResourceAttribute<float>("ShopCards", this.name + "_RareFrequency", this.RareCardFrequency);
        this.EpicCardFrequency = SWRVE.GetResourceAttribute<float>("ShopCards", this.name + "_EpicFrequency", this.EpicCardFrequency);
        this.GalacticCardFrequency = SWRVE.GetResourceAttribute<float>("ShopCards", this.name + "_GalacticFrequency", this.GalacticCardFrequency);

        this.raritiesFrequencies = new Dictionary<PriceListIds, float>
        {
            {PriceListIds.LIST_PRICE_COMMON,this.CommonCardFrequency},
            {PriceListIds.LIST_PRICE_RARE,this.RareCardFrequency},
            {PriceListIds.LIST_PRICE_EPIC,this.EpicCardFrequency},
            {PriceListIds.LIST_PRICE_GALACTIC,this.GalacticCardFrequency}
        };

        // Example: a rare skill grants up to 10 tokens per purchase, a galactic one just 1.
        this.raritiesAmounts = new Dictionary<PriceListIds, int>
        {
            {PriceListIds.LIST_PRICE_COMMON,20 },
            {PriceListIds.LIST_PRICE_RARE,10 },
            {PriceListIds.LIST_PRICE_EPIC,3 },
            {PriceListIds.LIST_PRICE_GALACTIC,1 }
        };
    }

    public Dictionary<PriceListIds, float> GetRaritiesFrequencies()
    {
        return raritiesFrequencies;
    }

	/// <summary>
	/// refresh runs here, so the token count and price are recomputed with whatever base cost is
	/// stored at that moment.
	/// </summary>
	public void SetSkill(Skill targetSkill)
	{
        this.skill = targetSkill;
		this.cardHandler.setSkill(targetSkill);
        this.refresh();
	}

	/// <summary>
	/// With a base cost of 50 and 10 tokens the text shows 500; calling this after SetSkill puts
	/// the new cost on screen.
	/// </summary>
	public void SetCardCost(int cardCost)
	{
        this.baseCardCost = cardCost;
        int totalPurchaseCost = cardCost * amountOfTokens;
        this.PriceText.text = totalPurchaseCost.ToString();
	}

    /// <summary>
    /// Builds the purchase event name, e.g. "Shop_Card_Rare" for a rare skill.
    /// </summary>
    private static string GetRarityString(PriceListIds priceIds)
    {
        switch (priceIds)
        {
            case PriceListIds.LIST_PRICE_COMMON:
                return "Common";
            case PriceListIds.LIST_PRICE_EPIC:
                return "Epic";
            case PriceListIds.LIST_PRICE_GALACTIC:
                return "Galactic";
            case PriceListIds.LIST_PRICE_RARE:
                return "Rare";
            default:
                return "OtherRarity";
        }
    }

    public void BuyCardClicked()
	{
        // Recomputed from the stored cost and token count; when coins fall short nothing is
        // charged and GameData's not-enough-coins handler runs instead.
        int totalPurchaseCost = this.baseCardCost * amountOfTokens;
		if (GameData.Instance.getCoins () >= totalPurchaseCost) {
			GameData.Instance.spendCoins (totalPurchaseCost);
            GameData.Instance.addTokens(this.skill.Id, this.amountOfTokens);
			GameData.Instance.SendSkillStatusEvent ();
            SWRVE.SendPurchase("Shop_Card_" + GetRarityString(this.skill.UpgradePrices), "SC", totalPurchaseCost, 1);
            // Stopping the card's running tween before resetting it to 0.85 keeps an earlier
            // click's tween from running alongside this one; the card then grows back to 1 with an
            // overshoot ease.
            iTween.Stop(this.cardHandler.gameObject);
            this.cardHandler.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);            
            iTween.ScaleTo(this.cardHandler.gameObject, iTween.Hash(
                "scale", new Vector3(1f, 1f, 1f),
                "time", (float)0.4,
                "islocal", true,
                "easetype", iTween.EaseType.easeOutBack,
                "delay", (float)0.02));

            var specialEffect = Instantiate((Resources.Load("Effects/Particles/VFX_UI_Fireworks2") as GameObject), base.gameObject.transform);

            specialEffect.transform.localPosition = new Vector3(0f, 0f, -50f);

            ParticleSystem particle = specialEffect.GetComponent<ParticleSystem>();
            // The system is stopped, given a new random seed and restarted so each burst differs.
            particle.Stop();
            particle.useAutoRandomSeed = false;
            particle.randomSeed = (uint)UnityEngine.Random.Range(0, int.MaxValue);
            particle.Play();


            // Saves once coins and tokens have both changed.
            GameData.Instance.savePlayerData ();
		} else {
			GameData.Instance.notEnoughCoinsForPurchase ();
		}
	}

    /// <summary>
    /// Token count is the smaller of the rarity's purchase size and the tokens still missing: a
    /// common skill needing 30 with 25 owned gives min(20, 5) = 5. The buy button hides once all
    /// tokens are found.
    /// </summary>
    private void refresh()
    {
        int totalAmount = this.skill.GetAmountOfTokensNeededToMax();
        int alreadyOwned = this.skill.GetAggregatedAmountOfTokens();
        this.amountOfTokens = Mathf.Min(this.raritiesAmounts[this.skill.UpgradePrices], totalAmount - alreadyOwned);
        this.cardHandler.SetMultipleAmount(this.amountOfTokens);
        int totalPurchaseCost = this.baseCardCost * amountOfTokens;
        this.PriceText.text = totalPurchaseCost.ToString();
        this.cardHandler.Refresh();
        this.BuyCardButton.SetActive(!this.skill.AreAllTokensFound());
    }

    protected virtual void OnEnable()
    {
        // refresh reads the skill, so it is skipped until SetSkill has run.
        if (this.skill)
        {
            this.refresh();
        }
        // Subscribed only while enabled, so token changes made elsewhere update this card;
        // OnDisable removes the handler.
        GameData.Instance.TokensAdded += this.refresh;
    }

    protected virtual void OnDisable()
    {
        // Unsubscribing is skipped when GameData.Instance is not available.
        if (GameData.Instance)
            GameData.Instance.TokensAdded -= this.refresh;
    }

    public void AnimateReroll()
    {
        // Resets rotation, then spins the card one full turn about its local Y over 0.7 seconds.
        iTween.Stop(this.gameObject);
        this.gameObject.transform.rotation = Quaternion.identity;
        iTween.RotateAdd(this.gameObject, iTween.Hash(
        "y", 360f,
        "time", (float)0.7,
        "islocal", true,
        "delay", (float)0.02));
    }
}
