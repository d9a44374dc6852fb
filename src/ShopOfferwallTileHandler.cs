/*
 * Drives a shop tile that offers free coins once a day and otherwise an offerwall. Every frame,
 * Update picks one of three states in priority order: claim when more than a day has passed since
 * the claim timestamp stored in GameData, offerwall when content is available and the player may
 * see it, otherwise a countdown. A click follows the same priority: it either grants coins, stamps
 * the time, counts the claim, saves and logs, or it shows the offerwall with reward and close
 * callbacks.
 */
using UnityEngine;
using UnityEngine.UI;


public class ShopOfferwallTileHandler : MonoBehaviour {
	public GameObject MoreText;
	public GameObject ClaimText;
	public GameObject FreeCoinsTimerFade;
	public Text FreeCoinsTimerText;
	public Text CurrencyAmountText;
	public ShopItem ShopItem;

	/// <summary>
	/// 24 * 60 * 60 = 86400, one day when timestamps are in seconds.
	/// </summary>
	public const long FreeCurrencyInterval = 24 * 60 * 60;

	protected virtual void Start() {
		CurrencyAmountText.text = ShopItem.CoinsAmount.ToString ();
	}

	protected virtual void Update () {
		// The comparison is strict, so the claim opens only once more than 86400 has elapsed.
		if (Utils.getSystemTimestamp () > freeCurrencyClaimTimestamp + FreeCurrencyInterval) {
			setStateClaimForFree ();
		} else if (canOfferWallBeShown()) {
			setStateOfferwall ();
		} else {
			setStateWaitForMore ();
		}
	}

	public void ClaimButtonClicked () {
		// The condition is checked again on click because the state may have changed since the
		// last Update.
		if (Utils.getSystemTimestamp () > freeCurrencyClaimTimestamp + FreeCurrencyInterval) {
			GameData.Instance.addCoins (ShopItem.CoinsAmount, "FreeCoins", true);
			freeCurrencyClaimTimestamp = Utils.getSystemTimestamp ();
			++claimFreeRewardCount;
			GameData.Instance.savePlayerData ();

			SWRVE.EventBuilder eventBuilder = new SWRVE.EventBuilder ();
			eventBuilder.AddParam ("amount", ShopItem.CoinsAmount);
			SWRVE.SendEvent ("shop.clickFreeCoins", eventBuilder);
		} else if (canOfferWallBeShown()) {
            SWRVE.EventBuilder eventBuilder = new SWRVE.EventBuilder();
            eventBuilder.AddParam("where", "shopmorecoins");
            SWRVE.SendEvent("ads.offerwallShow", eventBuilder);
			
			AdvertisementManager.TapJoyObject tapJoyOfferWall = AdvertisementManager.Instance.GetTapJoyOfferWall (true);
			tapJoyOfferWall.Show (delegate (int coins) {
				// Only a positive reward grants and saves coins, while the close callback logs an
				// event every time.
				if (coins > 0) {
					GameData.Instance.addCoins (coins, "FreeCoins", true);
					GameData.Instance.savePlayerData ();

                    SWRVE.EventBuilder eventBuilder2 = new SWRVE.EventBuilder();
                    eventBuilder2.AddParam("rewarded", coins);
                    SWRVE.SendEvent("ads.offerwallRewarded", eventBuilder2);
				}
			}, delegate () {
                SWRVE.EventBuilder eventBuilder2 = new SWRVE.EventBuilder();
                eventBuilder2.AddParam("where", "shopmorecoins");
                SWRVE.SendEvent("ads.offerwallClose", eventBuilder2);
			});
		}
	}

	bool canOfferWallBeShown () {
		if (AdvertisementManager.Instance == null)
			return false;
        AdvertisementManager.TapJoyObject tapJoyOfferWall = AdvertisementManager.Instance.GetTapJoyOfferWall (true);
		if (tapJoyOfferWall != null && tapJoyOfferWall.IsContentAvailableToShow ())
			if (!GameData.Instance.IsPayingUser () || SWRVE.GetPlatformSpecificResourceAttribute<bool> ("AdsOfferwall", "ShowToPayingUser", true))
				return true;
		return false;
	}

	/// <summary>
	/// The timestamp is kept in GameData, so it persists with the saved player data.
	/// </summary>
	long freeCurrencyClaimTimestamp {
		get { return GameData.Instance.ShopFreeCoinsClaimTimestamp; }
		set { GameData.Instance.ShopFreeCoinsClaimTimestamp = value; }
	}

	int claimFreeRewardCount {
		get { return GameData.Instance.ShopFreeCoinsClaimedCount; }
		set { GameData.Instance.ShopFreeCoinsClaimedCount = value; }
	}

	void setStateClaimForFree () {
		MoreText.SetActive (false);
		ClaimText.SetActive (true);
		CurrencyAmountText.gameObject.SetActive (true);
		FreeCoinsTimerFade.SetActive (false);
	}

	void setStateOfferwall () {
		MoreText.SetActive (true);
		ClaimText.SetActive (false);
		CurrencyAmountText.gameObject.SetActive (false);
		FreeCoinsTimerFade.SetActive (false);
	}

	void setStateWaitForMore () {
		MoreText.SetActive (false);
		ClaimText.SetActive (false);
		CurrencyAmountText.gameObject.SetActive (true);
		FreeCoinsTimerFade.SetActive (true);
		// For example, a claim made 3600 ago leaves 82800 to display.
		long remainingFreeRewardSeconds = FreeCurrencyInterval - (Utils.getSystemTimestamp () - freeCurrencyClaimTimestamp);
		FreeCoinsTimerText.text = Utils.timeInSecondsToHMS (remainingFreeRewardSeconds);
	}
}
