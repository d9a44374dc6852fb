/*
 * Per-rarity price lists: upgrade prices, token requirements, chest token curves, XP gain
 * percentages and display colors. The getters return 0 for empty arrays and map levels past the
 * end onto the last entry. PriceListConfig, on Start and on each active-scene change, replaces the
 * three arrays with values read through SWRVE resource attributes named after each entry.
 */
using UnityEngine;
using System;

[Serializable]
public class PriceListSpecs : IListItem<PriceListIds> {
    [Tooltip("List size should be at least the size of available upgrades. If lesser than, the last price will be used multiple times.")]
    public int[]    upgradePrices;
    public int[]    requiredTokens;
    public AnimationCurve minNumberOfTokensFromChest;
    public AnimationCurve maxNumberOfTokensFromChest;
	[Tooltip("XP% gain configuration")]
	public int[] xpGainPercentage;
	public Color	darkColor;
	public Color	mediumColor;
	public Color	lightColor;

    public int getPriceAtLevel(int level) {
        if(upgradePrices.Length == 0) {
            return 0;
        }
        
        if(level > (upgradePrices.Length - 1)) {
            // Levels past the end reuse the last price: with prices [100, 250], level 5 costs 250.
            return Mathf.CeilToInt(upgradePrices[upgradePrices.Length - 1]);
        }

        return Mathf.CeilToInt(upgradePrices[level]);
    }

	public int getXpGainAtLevel(int cardLevel){
		if(xpGainPercentage.Length < 1){
			return 0;
		}
		// With percentages [10, 20, 30], card level 7 is clamped to index 2, so 30 percent is
		// used.
		cardLevel = Mathf.Clamp(cardLevel, 0, xpGainPercentage.Length - 1);
		int experienceToLevel = GameData.Instance.GetExperienceToLevel(GameData.Instance.getPlayerLevel() + 1, true, -1);
		// Multiplying before dividing keeps precision: 1000 XP to the next player level at 30
		// percent gives 300, and integer division drops any fraction.
		return experienceToLevel * xpGainPercentage[cardLevel] / 100;
	}

	public int getXpGain(int cardLevel){
		return getXpGainAtLevel(cardLevel);
	}


    public int getRequiredTokensAtLevel(int level) {
        if(requiredTokens.Length == 0) {
            return 0;
        }
        // Levels past the end use the last entry, while a negative level falls through to return
        // 0.
        if (level >= requiredTokens.Length) {
            level = requiredTokens.Length - 1;
        }
        int requiredTokensAmount = 0;
        if (level >= 0)
        {
            requiredTokensAmount = requiredTokens[level];
        }
        return requiredTokensAmount;
    }

    public string getRarityString()
    {
        // Ids other than these four rarities yield an empty string.
        if(id == PriceListIds.LIST_PRICE_COMMON) {
            return Localizer.Instance.getLocalizedText("RARITY_COMMON");
        }
        else if(id == PriceListIds.LIST_PRICE_RARE) {
            return Localizer.Instance.getLocalizedText("RARITY_RARE");
        }
        else if (id == PriceListIds.LIST_PRICE_EPIC) {
            return Localizer.Instance.getLocalizedText("RARITY_EPIC");
        }
        else if (id == PriceListIds.LIST_PRICE_GALACTIC) {
            return Localizer.Instance.getLocalizedText("RARITY_GALACTIC");
        }

        return string.Empty;
    }
}

public class PriceListConfig : ListConfig<PriceListSpecs, PriceListIds>
{
    void Start()
    {
        updateVariables();
        // The scene-change event calls the two-argument overload below, so the arrays are read
        // again after every active scene switch.
        UnityEngine.SceneManagement.SceneManager.activeSceneChanged += updateVariables;
    }

    void updateVariables()
    {
        
        foreach (var item in specs)
        {
            // The resource key joins "CardsRarity_" with the entry's name, and the current array
            // is passed in with the request.
            item.upgradePrices = SWRVE.GetResourceAttributeArray("CardsRarity_" + item.name, "UpgradePrices", item.upgradePrices);
            item.requiredTokens = SWRVE.GetResourceAttributeArray("CardsRarity_" + item.name, "RequiredTokens", item.requiredTokens);
            item.xpGainPercentage = SWRVE.GetResourceAttributeArray("CardsRarity_" + item.name, "XpGainPercentage", item.xpGainPercentage);
        }
    }
    /// <summary>
    /// Matches the activeSceneChanged signature; both scenes are ignored.
    /// </summary>
    void updateVariables(UnityEngine.SceneManagement.Scene a, UnityEngine.SceneManagement.Scene b)
    {
        updateVariables();
    }
}
