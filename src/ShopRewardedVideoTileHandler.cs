/*
 * Drives a shop tile that gives free coins or, when IsFreeGems is set, free gems. Update shows a
 * claim state once a day has passed, a watch-ad state if an ad is ready and none has been rewarded
 * since the last claim, and otherwise a blocked state with a countdown. Every stored value goes
 * through properties that choose the gems or coins fields in GameData. A rewarded ad grants the
 * currency and sets both the claim and the video timestamps to the same time.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopRewardedVideoTileHandler : MonoBehaviour {
	public GameObject WatchAdText;
	public GameObject ClaimText;
	public GameObject TileFade;
	public Text NextFreeCurrencyTimerText;
	public Text CurrencyAmountText;
	public ShopItem ShopItem;
	public bool IsFreeGems;

	public static readonly long FreeCurrencyInterval = 24 * 60 * 60;

	protected virtual void Start() {
		CurrencyAmountText.text = currencyAmount.ToString ();
	}

	protected virtual void Update () {
		if (Utils.getSystemTimestamp () > freeCurrencyClaimTimestamp + FreeCurrencyInterval) {
			setStateClaimForFree ();
		} else if (freeCurrencyClaimTimestamp != rewardedVideoWatchTimestamp && AdvertisementManager.Instance.HasRewardedVideo ()) {
			setStateWatchAd ();
		} else {
			setStateBlocked ();
			long remainingFreeRewardSeconds = FreeCurrencyInterval - (Utils.getSystemTimestamp () - freeCurrencyClaimTimestamp);
			NextFreeCurrencyTimerText.text = Utils.timeInSecondsToHMS (remainingFreeRewardSeconds);
		}
	}

	public virtual void ClaimButtonClicked () {
        // Clicks are ignored while the fade from the blocked state, as last set by Update, is
        // showing.
        if (!TileFade.gameObject.activeSelf) {
            if (Utils.getSystemTimestamp() > freeCurrencyClaimTimestamp + FreeCurrencyInterval) {
                if (IsFreeGems) {
                    // Only the gems path logs a click event; the coins path grants silently.
                    GameData.Instance.addGems(currencyAmount, "FreeGems", true);

                    SWRVE.EventBuilder eventBuilder = new SWRVE.EventBuilder();
                    eventBuilder.AddParam("amount", currencyAmount);
                    SWRVE.SendEvent("shop.clickFreeGems", eventBuilder);
                } else {
                    GameData.Instance.addCoins(currencyAmount, "FreeCoins", true);
                }
                freeCurrencyClaimTimestamp = Utils.getSystemTimestamp();
                ++claimFreeRewardCount;
                GameData.Instance.savePlayerData();
            } else if (freeCurrencyClaimTimestamp != rewardedVideoWatchTimestamp && AdvertisementManager.Instance.HasRewardedVideo()) {
                SWRVE.EventBuilder eventBuilder = new SWRVE.EventBuilder();
                eventBuilder.AddParam("where", IsFreeGems ? "shopfreegems" : "shopfreecoins");
                SWRVE.SendEvent("ads.rewardedShow", eventBuilder);
                
                // The close event records whether the ad was rewarded, and the currency is granted
                // only when it was.
                AdvertisementManager.Instance.ShowRewardedVideo(delegate (bool result) {
                    SWRVE.EventBuilder eventBuilder2 = new SWRVE.EventBuilder();
                    eventBuilder2.AddParam("where", IsFreeGems ? "shopfreegems" : "shopfreecoins");
                    eventBuilder2.AddParam("rewarded", result ? 1 : 0);
                    SWRVE.SendEvent("ads.rewardedClose", eventBuilder2);

                    if (result) {
                        if (IsFreeGems) {
                            GameData.Instance.addGems(currencyAmount, "FreeGems", true);
                        } else {
                            GameData.Instance.addCoins(currencyAmount, "FreeCoins", true);
                        }

                        // A single timestamp read keeps the two values exactly equal, which the
                        // watch-ad check relies on. Ad rewards leave claimFreeRewardCount
                        // unchanged.
                        long timestamp = Utils.getSystemTimestamp();
                        freeCurrencyClaimTimestamp = timestamp;
                        rewardedVideoWatchTimestamp = timestamp;
                        GameData.Instance.savePlayerData();
                    }
                });
            }
        }
	}

	/// <summary>
	/// The same ShopItem supplies the amount, reading GemsAmount or CoinsAmount according to
	/// IsFreeGems.
	/// </summary>
	protected int currencyAmount {
		get {
			if (IsFreeGems) {
				return ShopItem.GemsAmount;
		} else
				return ShopItem.CoinsAmount;
		}
	}

	protected long freeCurrencyClaimTimestamp {
		get {
			if (IsFreeGems) {
				return GameData.Instance.ShopFreeGemsClaimTimestamp;
			} else {
				return GameData.Instance.ShopFreeCoinsClaimTimestamp;
			}
		}
		set {
			if (IsFreeGems) {
				GameData.Instance.ShopFreeGemsClaimTimestamp = value;
			} else {
				GameData.Instance.ShopFreeCoinsClaimTimestamp = value;
			}
		}
	}

	/// <summary>
	/// This is compared with the claim timestamp to tell whether the latest grant came from an ad.
	/// </summary>
	protected long rewardedVideoWatchTimestamp {
		get {
			if (IsFreeGems) {
				return GameData.Instance.ShopRewardedVideoGemsTimestamp;
			} else {
				return GameData.Instance.ShopRewardedVideoCoinsTimestamp;
			}
		}
		set {
			if (IsFreeGems) {
				GameData.Instance.ShopRewardedVideoGemsTimestamp = value;
			} else {
				GameData.Instance.ShopRewardedVideoCoinsTimestamp = value;
			}
		}
	}

	protected int claimFreeRewardCount {
		get {
			if (IsFreeGems) {
				return GameData.Instance.ShopFreeGemsClaimedCount;
			} else {
				return GameData.Instance.ShopFreeCoinsClaimedCount;
			}
		}
		set {
			if (IsFreeGems) {
				GameData.Instance.ShopFreeGemsClaimedCount = value;
			} else {
				GameData.Instance.ShopFreeCoinsClaimedCount = value;
			}
		}
	}

	void setStateWatchAd () {
		TileFade.SetActive (false);
		WatchAdText.SetActive (true);
		ClaimText.SetActive (false);
	}

	void setStateClaimForFree () {
		TileFade.SetActive (false);
		WatchAdText.SetActive (false);
		ClaimText.SetActive (true);
	}

	/// <summary>
	/// The active TileFade doubles as the flag that makes ClaimButtonClicked ignore clicks.
	/// </summary>
	void setStateBlocked () {
		TileFade.SetActive (true);
		WatchAdText.SetActive (false);
		ClaimText.SetActive (false);
	}
}
