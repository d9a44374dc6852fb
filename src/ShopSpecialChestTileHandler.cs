/*
 * Shows a chest's localized name and gem cost whenever enabled. The details button hands this
 * chest's config to the details panel, activates the panel and logs the chest name.
 */
using UnityEngine;
using UnityEngine.UI;


public class ShopSpecialChestTileHandler : MonoBehaviour {
	public ChestDetailsPanelHandler ChestDetailsPanel;
	public TokenCurrencyChest ChestConfig;
	public Text HeaderText;
	public Text GemCostText;

	protected virtual void OnEnable () {
		HeaderText.text = Localizer.text (ChestConfig.ChestName);
		GemCostText.text = string.Format ("{0} ", ChestConfig.GemsCost);
	}

	public void ShowDetailsButtonClicked () {
		// The config is assigned before SetActive, so it is in place by the time the panel
		// activates.
		ChestDetailsPanel.ChestConfig = ChestConfig;
		ChestDetailsPanel.gameObject.SetActive (true);

		SWRVE.EventBuilder eventBuilder = new SWRVE.EventBuilder ();
		eventBuilder.AddParam ("chestName", ChestConfig.ChestName);
		SWRVE.SendEvent ("shop.clickChestDetails", eventBuilder);
	}
}
