using UnityEngine;

/// <summary>
/// One thing the shop sells or an offer holds: the currencies it gives, what it costs in gems, its
/// value in US cents (used to tier special offers) and an optional chest.
/// </summary>
[CreateAssetMenu(fileName = "NewShopItem", menuName = "Config/ShopItem")]
public class ShopItem : ScriptableObject
{
	// Localization key of the item's name; also its name in purchase analytics.
	public string Name;
	public int CoinsAmount;
	public int GemsAmount;
	public int CrystalsAmount;
	public int GemsCost;
	public int ValueInCents;
	public TokenCurrencyChest Chest;
	public Sprite ShopTileSprite;
	// Source reported when the item's currencies are granted.
	public string PurchaseSource;
	public bool SendCurrencyGivenEvent;

	public string GetLocalizedName()
	{
		return Localizer.text(Name);
	}
}
