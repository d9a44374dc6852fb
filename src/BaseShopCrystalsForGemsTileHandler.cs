/*
 * Shop tile that shows a gems-for-crystals offer and, on exchange, spends gems, grants crystals,
 * saves, reports the purchase and plays effects, or signals a shortage instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseShopCrystalsForGemsTileHandler : MonoBehaviour {

    public ShopItem ShopItem;
	public  Text CrystalsText;
	public Text GemsText;
	public Text NameText;
	public BaseController BaseController;
	public BaseShpPanelSnapHandler ShopSnapHandler;
	public BaseCurrencyEffectsHandler GemsCurrencyEffectsHandler;
	public BaseCurrencyEffectsHandler CrystalsCurrencyEffectsHandler;
	public string SwrvePurchaseItemName;

	// Use this for initialization
	protected virtual void Start () {
		CrystalsText.text = ShopItem.CrystalsAmount.ToString();
		GemsText.text = ShopItem.GemsCost.ToString();
		NameText.text = ShopItem.GetLocalizedName();

	}

	public void ExchangeCurrency()
	{
		// Equal gems suffice: with 10 gems and a cost of 10, the exchange goes through.
		if(GameData.Instance.getGems() >= ShopItem.GemsCost)
		{
			GameData.Instance.spendGems(ShopItem.GemsCost);
			GameData.Instance.addCrystals(ShopItem.CrystalsAmount, "Exchange");
			// Saves only after both balances change, so the stored data holds the spend and grant
			// together.
			GameData.Instance.savePlayerData();
			SWRVE.SendUserAttributes(false);
			SWRVE.SendPurchase(SwrvePurchaseItemName,"HC",ShopItem.GemsCost,1);
			CrystalsCurrencyEffectsHandler.CurrencyAmountIncreased();
			GemsCurrencyEffectsHandler.CurrencyAmountDecreased();

			// BaseController is optional, unlike the effect handlers above, which are called
			// unchecked.
			if (BaseController != null) 
			{
				BaseController.GemsAmountDecreesedFX();
				BaseController.CrystalsAmountIncreasedFX();
				BaseController.ResourceAmountTextUpdate();
				BaseController.GemsAmountTextUpdate();
			}
		}
		else
		{
			//not enough gems
			GemsCurrencyEffectsHandler.NotEnoughCurrency();
			ShopSnapHandler.SnapTo(2);
		}
	}
}
