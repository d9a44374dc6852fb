/*
 * Shows a chest's contents, drop rates and gem price when the panel is enabled, and handles buying
 * it. Enabling registers the Android back button to close the panel, plays a pop-in scale
 * animation and fills every text from ChestConfig. Closing clears that back action. A purchase
 * spends the gems and saves, then hands the chest to the opening panel and switches to it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ChestDetailsPanelHandler: MonoBehaviour
{
	public Text HeaderText;
	public Text TokensAmountText;
	public Text CoinsAmountText;
	public Text CommonCardsDropRateText;
	public Text RareCardsDropRateText;
	public Text EpicCardsDropRateText;
	public Text GemsCostText;
	public TokenCurrencyChest ChestConfig;
	public ChestOpeningPanelHandler ChestOpeningPanel;
	public RawImage Chest3DImage;

	protected virtual void OnEnable ()
	{
		GameData.Instance.setAndroidBackButtonAction(()=>{
			ClosePanel();
		});
		showAnimation();
		HeaderText.text = Localizer.text (ChestConfig.ChestName);
		TokensAmountText.text = string.Format(Localizer.text("SHOP_CARDS_AMOUNT"), string.Format("<size=75>{0}</size>",ChestConfig.TotalTokenAmount));
		CoinsAmountText.text = string.Format(Localizer.text("SHOP_BONUS"), string.Format("<size=55>{0}</size>",ChestConfig.CoinsAmount));
		float TotalSum = ChestConfig.CommonTokenFrequency + ChestConfig.RareTokenFrequency + ChestConfig.EpicTokenFrequency;
		int commonTokenPercentage = Mathf.RoundToInt(ChestConfig.CommonTokenFrequency*100.0f/TotalSum);
		int rareTokenPercentage = Mathf.RoundToInt(ChestConfig.RareTokenFrequency*100.0f/TotalSum);
		// Epic takes the remainder so the three shown rates always add up to 100; with frequencies
		// 1, 1 and 1, the common and rare rates round to 33 each and epic shows 34.
		int epicTokenPercentage = 100-commonTokenPercentage-rareTokenPercentage;
		CommonCardsDropRateText.text = string.Format("{0}%",commonTokenPercentage);
		RareCardsDropRateText.text = string.Format("{0}%",rareTokenPercentage);
		EpicCardsDropRateText.text = string.Format("{0}%",epicTokenPercentage);
		GemsCostText.text = ChestConfig.GemsCost.ToString();
		Chest3DImage.texture = ChestConfig.RenderTexture;

	}

	public void ClosePanel()
	{
		GameData.Instance.setAndroidBackButtonAction(null);
		gameObject.SetActive(false);
	}

	public void BuyButtonClicked()
	{
		if (GameData.Instance.getGems ()>= ChestConfig.GemsCost) {
			GameData.Instance.spendGems (ChestConfig.GemsCost);
			GameData.Instance.savePlayerData ();
			// The chest list is set before the opening panel is activated, so it is already in
			// place when that panel becomes active.
			ChestOpeningPanel.ChestsConfigs = new List<TokenCurrencyChest>{ChestConfig};
			ChestOpeningPanel.gameObject.SetActive (true);
			gameObject.SetActive (false);
			SWRVE.EventBuilder eventBuilder = new SWRVE.EventBuilder ();
			eventBuilder.AddParam ("chestName", ChestConfig.ChestName);
			SWRVE.SendEvent ("shop.clickBuyChest", eventBuilder);
		} else {
			GameData.Instance.notEnoughGemsForPurchase();
		}
	}

	private void showAnimation(){
		// Resetting the scale first makes the tween run from 2.5 back to normal size over 0.25
		// seconds on every open.
		transform.localScale = Vector3.one;
		iTween.ScaleFrom(gameObject, iTween.Hash("easeType", iTween.EaseType.spring, "scale", new Vector3(2.5f,2.5f,2.5f), "time", 0.25f, "islocal", true, "movetopath", false));
	}
}
