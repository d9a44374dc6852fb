/*
 * Shows a gem package's amount and dims the screen while its purchase runs. If a Purchaser sits on
 * the same object, its start event shows the fade, and its complete or failed event hides it.
 * PurchaseComplete takes ShopManager's last purchase answer and passes it to the overridable
 * CompletePurchase, which hands it to BuyItem.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using Purchasing.Common;
using UnityEngine.UI;

public class ShopGemsTileHandler : MonoBehaviour
{
	public Text CurrencyAmountText;
	public ShopItem ShopItem;

	protected Purchaser purchaser;

	protected virtual void Awake ()
	{
		purchaser = GetComponent<Purchaser>();

		CurrencyAmountText.text = ShopItem.GemsAmount.ToString();

		if (purchaser != null) 
		{
			purchaser.onPurchaseStarted.AddListener (this.activateFade);
			purchaser.onPurchaseComplete.AddListener ((Product product) => {
				this.deactivateFade ();
			});
			purchaser.onPurchaseFailed.AddListener ((Product product, PurchaseFailureReason reason) => {
				this.deactivateFade ();
			});
		}

	}

	private void activateFade(){
		if (FadeManager.Instance) {
			FadeManager.Instance.Fade.SetActive (true);
			// The back button is blocked only when a FadeManager exists.
			GameData.Instance.disableAndroidBackButton ();
		}
	}

	private void deactivateFade(){
		if (FadeManager.Instance) {
			FadeManager.Instance.Fade.SetActive (false);
		}
	}

	public void PurchaseComplete()
	{
		PurchaseEventArgs args = ShopManager.Instance.GetLastPurchaseArgs ();

		// The id is read from the same args, so BuyItem's product-id check passes whenever args
		// are present.
		CompletePurchase(args.purchasedProduct.definition.id, args);

        GameData.Instance.setAndroidBackButtonAction(null);

	}

	public virtual void CompletePurchase(string productId, PurchaseEventArgs purchaseArgs)
	{
		ShopManager.Instance.BuyItem(productId, purchaseArgs, ShopItem);
	}
}
