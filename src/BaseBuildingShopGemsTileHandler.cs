/*
 * Finishes a gem purchase made from the base shop. The shop manager records the item, then a
 * BaseController, if one is found in the scene, is unpaused and its gem count refreshed, and the
 * optional currency effect plays last.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class BaseBuildingShopGemsTileHandler : ShopGemsTileHandler {
	
	public	BaseCurrencyEffectsHandler AddCurrencyEffectsHandler;
	
	public override void CompletePurchase(string productId,PurchaseEventArgs purchaseArgs)
	{						
		ShopManager.Instance.BuyItem(productId,purchaseArgs,ShopItem);
		
		// Get our BaseController, to tell it a shop purchase is being done from base ==========
		GameObject BaseControllerGO = GameObject.Find ("BaseController");
		if (BaseControllerGO != null) {
			BaseController BaseController = BaseControllerGO.GetComponent<BaseController>();
			if(BaseController != null){	
				BaseController.UnPauseGameAfterPurchaseinBase();
				BaseController.GemsAmountTextUpdate();
			}
		}
		
		if(AddCurrencyEffectsHandler != null) AddCurrencyEffectsHandler.CurrencyAmountIncreased();
		
	}

	
}
