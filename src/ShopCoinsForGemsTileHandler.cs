/*
 * Sells a fixed ShopItem's coins for gems: Start shows both amounts, and ExchangeCurrency spends
 * gems, adds coins, saves and reports the purchase, or runs GameData's not-enough-gems handler
 * when the balance is short.
 */
using UnityEngine;
using UnityEngine.UI;


public class ShopCoinsForGemsTileHandler : MonoBehaviour
{
	public ShopItem ShopItem;
	public Text CoinsText;
	public Text GemsText;
	
	protected virtual void Start()
	{
		this.CoinsText.text = ShopItem.CoinsAmount.ToString ();
		this.GemsText.text = ShopItem.GemsCost.ToString ();
    }

	public void ExchangeCurrency ()
	{
		if (GameData.Instance.getGems () >= ShopItem.GemsCost) {
			GameData.Instance.spendGems (ShopItem.GemsCost);
			GameData.Instance.addCoins (ShopItem.CoinsAmount, "Exchange", true);
			GameData.Instance.savePlayerData ();
			SWRVE.SendPurchase (ShopItem.Name, "HC", ShopItem.GemsCost, 1);
		} else {
			GameData.Instance.notEnoughGemsForPurchase ();
		}
	}
}
