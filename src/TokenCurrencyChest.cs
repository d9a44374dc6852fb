/*
 * Holds chest settings whose reward tiers, token frequencies and gem cost can be overridden by
 * remote SWRVE values, refreshed on enable and on every active-scene change. Each tier pairs a
 * minimum PioneerLevel with card, coin and token amounts. The amount properties return the tier
 * matching the current player level.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// One reward tier, which applies once the player's level reaches PioneerLevel.
/// </summary>
[System.Serializable]
public class ChestRewardScalling
{
	public int PioneerLevel;
	public int DisplayedCardsAmount;
	public int CoinsAmount;
	public int TotalTokenAmount;
}

[CreateAssetMenu(fileName = "NewTokenCurrencyChest", menuName = "Config/TokenCurrencyChest")]
public class TokenCurrencyChest : ScriptableObject {
	
	public string ChestName;
	public float CommonTokenFrequency;
	public float RareTokenFrequency;
	public float EpicTokenFrequency;
	public float GalacticTokenFrequency;
	public int GemsCost;
	public Texture RenderTexture;
	public int AnimationChestIndex;
	public SoundIds ChestShowSound;
	public SoundIds ChestOpenSound;
	public List<SkillCategory> BannedCategories;
	public List<ChestRewardScalling> RewardsScalling; 
	public Sprite ChestIcon;

	/// <summary>
	/// Cache for getScallingIndex, keyed by player level.
	/// </summary>
	private int cachedPlayerLevel;
	private int cachedRewardScallingIndex;

	void OnEnable()
	{
		updateVariables();
		SceneManager.activeSceneChanged += updateVariables;
	}

	private void updateVariables() {
		// Each array falls back to the matching column of the current tiers, under the resource
		// "Chest_" plus the asset name.
		int[] PioneerLevel = SWRVE.GetResourceAttributeArray<int>("Chest_" + name, "PioneerLevel", RewardsScalling.Select(x => x.PioneerLevel).ToArray());
		int[] DisplayedCardsAmount = SWRVE.GetResourceAttributeArray<int>("Chest_" + name, "DisplayedCardsAmount", RewardsScalling.Select(x => x.DisplayedCardsAmount).ToArray());  
		int[] CoinsAmount = SWRVE.GetResourceAttributeArray<int>("Chest_" + name, "CoinsAmount", RewardsScalling.Select(x => x.CoinsAmount).ToArray());
		int[] TotalTokenAmount = SWRVE.GetResourceAttributeArray<int>("Chest_" + name, "TotalTokenAmount", RewardsScalling.Select(x => x.TotalTokenAmount).ToArray());

		int loweset = PioneerLevel.Length;
		// Tiers are rebuilt only when all four arrays share one non-zero length; otherwise the
		// existing list is kept.
		if (loweset != 0 && DisplayedCardsAmount.Length == loweset && CoinsAmount.Length == loweset && TotalTokenAmount.Length == loweset)
		{
			RewardsScalling = new List<ChestRewardScalling>();
			for (int i = 0; i < loweset; i++)
			{
				RewardsScalling.Add(new ChestRewardScalling());
				RewardsScalling[i].PioneerLevel = PioneerLevel[i];
				RewardsScalling[i].DisplayedCardsAmount = DisplayedCardsAmount[i];
				RewardsScalling[i].CoinsAmount = CoinsAmount[i];
				RewardsScalling[i].TotalTokenAmount = TotalTokenAmount[i];
			}
		}
		
		CommonTokenFrequency = SWRVE.GetResourceAttribute<float>("Chest_" + name, "CommonTokenFrequency", CommonTokenFrequency);
		RareTokenFrequency = SWRVE.GetResourceAttribute<float>("Chest_" + name, "RareTokenFrequency", RareTokenFrequency);
		EpicTokenFrequency = SWRVE.GetResourceAttribute<float>("Chest_" + name, "EpicTokenFrequency", EpicTokenFrequency);
		// Galactic tokens are always zeroed, whatever value the asset holds.
		GalacticTokenFrequency = 0;
		// Gem cost comes from the ShopItems resource, under GemsCost plus the asset name.
		GemsCost = SWRVE.GetPlatformSpecificResourceAttribute<int>("ShopItems", "GemsCost" + name, GemsCost);

	}

	/// <summary>
	/// Adapter matching the activeSceneChanged signature; both scenes are ignored.
	/// </summary>
	private void updateVariables(Scene a, Scene b) {
		updateVariables();
	}

	public int DisplayedCardsAmount { get { return RewardsScalling[getScallingIndex()].DisplayedCardsAmount; } }
	public int CoinsAmount { get { return RewardsScalling[getScallingIndex()].CoinsAmount; } }
	public int TotalTokenAmount { get { return RewardsScalling[getScallingIndex()].TotalTokenAmount; } }

	/// <summary>
	/// Counts tiers in list order up to the first one above the player level and returns that count
	/// minus one, so tiers must be sorted by PioneerLevel. Example: levels 1, 5, 10 and player
	/// level 6 give a count of 2 and index 1. The cache is written only when the loop stops at a
	/// higher tier.
	/// </summary>
	private int getScallingIndex()
	{
		int playerLevel = GameData.Instance.getPlayerLevel();
		if (playerLevel == cachedPlayerLevel)
		{
			return cachedRewardScallingIndex;
		}
		int index = 0;
		for (int i = 0; i < RewardsScalling.Count; i++)
		{
			if (RewardsScalling[i].PioneerLevel <= playerLevel)
			{
				index++;
			}
			else
			{
				cachedPlayerLevel = playerLevel;
				cachedRewardScallingIndex = index - 1;
				break;
			}
		}
		return index-1;
	}
}
