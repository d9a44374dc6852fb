/*
 * Singleton that decides which shop offer to show. GenerateSpecialOffer first returns fixed
 * welcome and extra offers in order, skipping any whose suffix is in the seen list or the purchase
 * lists from GameData. After those, it builds every coins, gems and chest combination, sorts each
 * into a size group by total value, and picks one at random from the two groups matched to the
 * player's average spend in cents. The chosen index and that spend are saved to GameData, so a
 * later call with isNewSpecialOfferNeeded false rebuilds the pool and takes the same position.
 * GenerateCustomOffer returns welcome offer 3 first, then assembles a three-item offer from remote
 * config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShopOffersManager : MonoBehaviour {
	/// <summary>
	/// Each special offer takes one item from each of these three lists, so an empty list produces
	/// no combinations.
	/// </summary>
	public List<ShopItem> CoinsItems;
	public List<ShopItem> GemsItems;
	public List<ShopItem> ChestsItems;

	/// <summary>
	/// Set by the first Awake to run and cleared in OnDestroy only by that same object.
	/// </summary>
	static ShopOffersManager instance;
	public static ShopOffersManager Instance {get {return instance;}}

	/// <summary>
	/// The five fixed offers get their transaction suffixes in Awake, not here.
	/// </summary>
	public ShopOffer WelcomeOffer1;
	public ShopOffer WelcomeOffer2;
	public ShopOffer WelcomeOffer3;
	public ShopOffer ExtraOffer1;
	public ShopOffer ExtraOffer2;
    
    /// <summary>
    /// These suffixes are both the offers' transaction id suffixes and the ids looked up in the
    /// seen and purchase lists.
    /// </summary>
    public const string suffixWelcomeOffer1 = "wel_off_1";
	public const string suffixWelcomeOffer2 = "wel_off_2";
	public const string suffixWelcomeOffer3 = "wel_off_3";
	public const string suffixExtraOffer1 = "ext_off_1";
	public const string suffixExtraOffer2 = "ext_off_2";

	/// <summary>
	/// Special-offer group suffixes, ordered from the lowest value threshold to the highest.
	/// </summary>
	public const string suffixSpecialOfferS = "spe_off_s";
	public const string suffixSpecialOfferM = "spe_off_m";
	public const string suffixSpecialOfferL = "spe_off_l";
	public const string suffixSpecialOfferXL = "spe_off_xl";
	public const string suffixSpecialOfferXXL = "spe_off_xxl";
	public const string suffixSpecialOfferXXXL = "spe_off_xxxl";

	/// <summary>
	/// The first instance keeps itself across scene loads and stamps the suffixes. Any later copy
	/// destroys its GameObject, so its own offers are never stamped.
	/// </summary>
	protected virtual void Awake() {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);

			// Stamping the offers with the same constants that GenerateSpecialOffer looks up lets
			// a seen or bought offer be matched by its suffix.
			WelcomeOffer1.TransactionIdSuffix = suffixWelcomeOffer1;
			WelcomeOffer2.TransactionIdSuffix = suffixWelcomeOffer2;
			WelcomeOffer3.TransactionIdSuffix = suffixWelcomeOffer3;
			ExtraOffer1.TransactionIdSuffix = suffixExtraOffer1;
			ExtraOffer2.TransactionIdSuffix = suffixExtraOffer2;
		} else {
			Destroy (gameObject);
		}
	}


	public ShopOffer GenerateCustomOffer () {
		List<string> seenSpecialOfferIds = GameData.Instance.GetSeenSpecialOfferIds ();
		List<string> offerIdsBoughtButNotVerified = GameData.Instance.GetVerifiedPurchasesIds ();
		List<string> restoredPurchaseIds = GameData.Instance.GetRestoredPurchasesIds ();
		// Restored ids are appended to the verified list, so an offer bought through either path
		// counts as bought.
		offerIdsBoughtButNotVerified.AddRange (restoredPurchaseIds);

		// Welcome offer 3 takes priority until its suffix is seen or bought.
		if (!seenSpecialOfferIds.Contains (suffixWelcomeOffer3) && !offerIdsBoughtButNotVerified.Contains(suffixWelcomeOffer3))
			return WelcomeOffer3;

		ShopOffer offer = new ShopOffer ();

		// If no array is configured, the single id "01" is used.
		string[] customShopOfferIds = SWRVE.GetResourceAttributeArray<string> ("CustomShopOffers", "DisplayedOffers", new string[]{ "01" });
		// The modulo wraps the stored index around the configured list. For example, index 5 with
		// three ids picks the third id.
		string customShopOfferIdPostifx = customShopOfferIds[GameData.Instance.DisplayedCustomOfferIndex % customShopOfferIds.Length];

		string itemsPath = "Config/ShopItems/";
		// For example, postfix "01" gives the config key "CustomShopOffer01".
		string customShopOfferConfigKey = "CustomShopOffer" + customShopOfferIdPostifx;

		offer.TransactionIdSuffix = SWRVE.GetResourceAttribute<string> (customShopOfferConfigKey, "OfferId", suffixSpecialOfferS);
		// Each slot loads an asset from Config/ShopItems/ whose name comes from config, defaulting
		// to CoinsL. A missing asset, or one that is not a ShopItem, leaves null in that slot.
		offer.ShopItems = new List<ShopItem>{
			Resources.Load (itemsPath + SWRVE.GetResourceAttribute<string> (customShopOfferConfigKey, "Item1", "CoinsL")) as ShopItem,
			Resources.Load (itemsPath + SWRVE.GetResourceAttribute<string> (customShopOfferConfigKey, "Item2", "CoinsL")) as ShopItem,
			Resources.Load (itemsPath + SWRVE.GetResourceAttribute<string> (customShopOfferConfigKey, "Item3", "CoinsL")) as ShopItem
		};
		offer.DiscountPercentage = SWRVE.GetResourceAttribute<int> (customShopOfferConfigKey, "DiscountPercentage", 50);
		return offer;
	}

	/// <summary>
	/// Fixed offers come first, in order. Welcome 2 is skipped once welcome 1 is bought, and extra
	/// 1 is skipped once welcome 2 is bought. Only then is a random bundle chosen.
	/// </summary>
	public ShopOffer GenerateSpecialOffer (bool isNewSpecialOfferNeeded) {
		List<string> seenSpecialOfferIds = GameData.Instance.GetSeenSpecialOfferIds ();
		List<string> offerIdsBoughtButNotVerified = GameData.Instance.GetVerifiedPurchasesIds ();
		List<string> restoredPurchaseIds = GameData.Instance.GetRestoredPurchasesIds ();
		offerIdsBoughtButNotVerified.AddRange (restoredPurchaseIds);

		if (!seenSpecialOfferIds.Contains (suffixWelcomeOffer1) && !offerIdsBoughtButNotVerified.Contains(suffixWelcomeOffer1))
			return WelcomeOffer1;
		
		if (!seenSpecialOfferIds.Contains (suffixWelcomeOffer2) && !offerIdsBoughtButNotVerified.Contains(suffixWelcomeOffer2) && !offerIdsBoughtButNotVerified.Contains(suffixWelcomeOffer1))
			return WelcomeOffer2;
        
		if (!seenSpecialOfferIds.Contains (suffixExtraOffer1) && !offerIdsBoughtButNotVerified.Contains(suffixExtraOffer1) && !offerIdsBoughtButNotVerified.Contains(suffixWelcomeOffer2))
			return ExtraOffer1;
		
		if (!seenSpecialOfferIds.Contains (suffixExtraOffer2) && !offerIdsBoughtButNotVerified.Contains(suffixExtraOffer2))
			return ExtraOffer2;

		// A new pick converts the dollar average to whole cents by truncation, e.g. 12.5 becomes
		// 1250. A repeat pick reuses the saved cents, so the same groups are chosen.
		if (isNewSpecialOfferNeeded) {
			int averageDollarPurchaseCost = (int)(ShopManager.Instance.GetAverageDollarPurchaseCost () * 100);
			return getRandomSpecialOffer (averageDollarPurchaseCost, isNewSpecialOfferNeeded);
		} else {
			return getRandomSpecialOffer (GameData.Instance.DisplayedSpecialOffer_AveragePurchaseCostCents, isNewSpecialOfferNeeded);
		}
	}


	/// <summary>
	/// The pool is the concatenation of the chosen groups' offers, in group order and then in
	/// creation order. A saved index therefore points to the same offer only while the item lists
	/// and thresholds are unchanged.
	/// </summary>
	ShopOffer getRandomSpecialOffer (int averagePurchaseCostCents, bool isNewSpecialOfferNeeded) {
		List<ShopSpecialOfferGroup> specialOfferGroups = getSpecialOfferGroups ();
		List<string> possibleOffersGroups = getPossibleOfferGroupsIds (averagePurchaseCostCents);

		List<ShopOffer> possibleOffers = new List<ShopOffer> ();
		for (int i = 0; i < possibleOffersGroups.Count; ++i) {
			// Every suffix that getPossibleOfferGroupsIds returns is present in
			// getSpecialOfferGroups, so First finds a match.
			ShopSpecialOfferGroup offerGroup = specialOfferGroups.First (x => x.TransactionIdSuffix == possibleOffersGroups[i]);
			possibleOffers.AddRange (offerGroup.AvailableSpecialOffers);
		}
		ShopOffer random;
		if (isNewSpecialOfferNeeded) {
			// Seeding with the current timestamp resets the shared UnityEngine.Random state used
			// by all callers.
			int timestamp = (int)Utils.getSystemTimestamp ();
			UnityEngine.Random.InitState (timestamp);
			// The upper bound is exclusive, so the index is valid for any non-empty pool.
			int index = UnityEngine.Random.Range (0, possibleOffers.Count);
			random = possibleOffers [index];
			// The cost and index are persisted so that the non-new path can rebuild the pool and
			// index it identically.
			GameData.Instance.SaveDisplayedSpecialOffer (averagePurchaseCostCents, index);
		} else {
			random = possibleOffers [GameData.Instance.DisplayedSpecialOffer_RandomOffer];
		}
		return random;
	}


	/// <summary>
	/// Returns the two group suffixes of the highest-indexed threshold at or below the cost. With
	/// the defaults, 1250 skips 2999 and 1999 and stops at 999, giving L and XL. Scanning from the
	/// top relies on the configured thresholds being ascending.
	/// </summary>
	List<string> getPossibleOfferGroupsIds (int averagePurchaseCostCents) {
		OfferThreshold<int, List<string>>[] possibleOfferThresholds = new [] {
			new OfferThreshold<int, List<string>> (0, new List<string>{ suffixSpecialOfferS, suffixSpecialOfferM }),
			new OfferThreshold<int, List<string>> (SWRVE.GetPlatformSpecificResourceAttribute<int> ("SpecialOffer", "AvgPurchaseThresholdCents1", 499), new List<string>{ suffixSpecialOfferM, suffixSpecialOfferL }),
			new OfferThreshold<int, List<string>> (SWRVE.GetPlatformSpecificResourceAttribute<int> ("SpecialOffer", "AvgPurchaseThresholdCents2", 999), new List<string>{ suffixSpecialOfferL, suffixSpecialOfferXL }),
			new OfferThreshold<int, List<string>> (SWRVE.GetPlatformSpecificResourceAttribute<int> ("SpecialOffer", "AvgPurchaseThresholdCents3", 1999), new List<string>{ suffixSpecialOfferXL, suffixSpecialOfferXXL }),
			new OfferThreshold<int, List<string>> (SWRVE.GetPlatformSpecificResourceAttribute<int> ("SpecialOffer", "AvgPurchaseThresholdCents4", 2999), new List<string>{ suffixSpecialOfferXXL, suffixSpecialOfferXXXL })
		};
		// The zero-threshold entry is the fallback for costs below every threshold, such as a
		// negative cost.
		OfferThreshold<int, List<string>> acceptableOffer = possibleOfferThresholds [0];
		for (int i = possibleOfferThresholds.Length - 1; i >= 0; --i) {
			if (possibleOfferThresholds [i].averagePurchase <= averagePurchaseCostCents) {
				acceptableOffer = possibleOfferThresholds [i];
				break;
			}
		}
		return acceptableOffer.possibleOffers;
	}

	/// <summary>
	/// Assigns each combination to the highest group whose threshold its total value reaches.
	/// Combinations below the S threshold, 600 cents by default, are dropped. Assigned offers are
	/// also renamed and retagged.
	/// </summary>
	List<ShopSpecialOfferGroup> getSpecialOfferGroups () {
		List<ShopSpecialOfferGroup> specialOffersGroups = new List<ShopSpecialOfferGroup>{
			new ShopSpecialOfferGroup{ TransactionIdSuffix = suffixSpecialOfferS, ThresholdValue = SWRVE.GetPlatformSpecificResourceAttribute<int> ("SpecialOffer", "S_OfferThresholdCents", 600) },
			new ShopSpecialOfferGroup{ TransactionIdSuffix = suffixSpecialOfferM, ThresholdValue = SWRVE.GetPlatformSpecificResourceAttribute<int> ("SpecialOffer", "M_OfferThresholdCents", 1000) },
			new ShopSpecialOfferGroup{ TransactionIdSuffix = suffixSpecialOfferL, ThresholdValue = SWRVE.GetPlatformSpecificResourceAttribute<int> ("SpecialOffer", "L_OfferThresholdCents", 1700) },
			new ShopSpecialOfferGroup{ TransactionIdSuffix = suffixSpecialOfferXL, ThresholdValue = SWRVE.GetPlatformSpecificResourceAttribute<int> ("SpecialOffer", "XL_OfferThresholdCents", 3200) },
			new ShopSpecialOfferGroup{ TransactionIdSuffix = suffixSpecialOfferXXL, ThresholdValue = SWRVE.GetPlatformSpecificResourceAttribute<int> ("SpecialOffer", "XXL_OfferThresholdCents", 6000) },
			new ShopSpecialOfferGroup{ TransactionIdSuffix = suffixSpecialOfferXXXL, ThresholdValue = SWRVE.GetPlatformSpecificResourceAttribute<int> ("SpecialOffer", "XXXL_OfferThresholdCents", 7600) }
		};
		List<ShopOffer> specialOffers = getAllPossibleSpecialOffers ();
		for (int i = 0; i < specialOffers.Count; i++) {
			// Despite the variable name, this is a sum in cents. For example, 300 + 500 + 1000 =
			// 1800 reaches the default L threshold of 1700 but not XL.
			int specialOfferValueInDolars = specialOffers [i].ShopItems.Sum (x => x.ValueInCents);
			for (int j = specialOffersGroups.Count - 1; j >= 0; j--) {
				if (specialOffersGroups [j].ThresholdValue <= specialOfferValueInDolars) {
					specialOffersGroups [j].AvailableSpecialOffers.Add (specialOffers [i]);
					// Every offer in a group takes the group's suffix, so all of them share one
					// transaction id suffix.
					specialOffers [i].TransactionIdSuffix = specialOffersGroups [j].TransactionIdSuffix;
					specialOffers [i].Name = "SPECIAL_OFFER";
					for (int k = 0; k < specialOffers [i].ShopItems.Count; k++) {
						// The items are the same objects held in CoinsItems, GemsItems and
						// ChestsItems, so these flags are set on those shared items.
						specialOffers [i].ShopItems [k].PurchaseSource = "SpecialOffer";
						specialOffers [i].ShopItems [k].SendCurrencyGivenEvent = true;
					}

					// Stopping at the first match from the top puts each offer in exactly one
					// group.
					break;
				}
			}
		}
		return specialOffersGroups;
	}

	/// <summary>
	/// Builds the full cross product: 3 coins, 3 gems and 2 chests give 18 offers, each holding one
	/// item of each kind.
	/// </summary>
	List<ShopOffer> getAllPossibleSpecialOffers () {
		List<ShopOffer> specialOffers = new List<ShopOffer> ();
		for (int i = 0; i < CoinsItems.Count; i++) {
			for (int j = 0; j < GemsItems.Count; j++) {
				for (int k = 0; k < ChestsItems.Count; k++) {
					ShopOffer shopOffer = new ShopOffer ();
					shopOffer.ShopItems.Add (CoinsItems [i]);
					shopOffer.ShopItems.Add (GemsItems [j]);
					shopOffer.ShopItems.Add (ChestsItems [k]);
					specialOffers.Add (shopOffer);
				}
			}
		}
		return specialOffers;
	}


	/// <summary>
	/// Converts the items' cent total to dollars, then to local currency, and compares it with the
	/// localized price. For example, 2000 cents is 20 dollars; at rate 0.5 that is 40 local, and a
	/// price of 30 gives floor((1 - 0.75) * 100) = "25%". A price above the value gives a negative
	/// percentage.
	/// </summary>
	public string GetOfferPercentageDiscount (ShopOffer shopOffer) {
		float dollarValue = (float)shopOffer.ShopItems.Sum (x => x.ValueInCents) / 100;
		float localDollarValue = dollarValue / ShopManager.Instance.GetLocalCurrencyToDollarConversionRate ();

		float offerCost = ShopManager.Instance.GetProductLocalizedPrice (shopOffer.TransactionIdSuffix);
		float percentage = 1 - (offerCost / localDollarValue);
		percentage *= 100;
		percentage = Mathf.Floor (percentage);
		return percentage + "%";
	}

	/// <summary>
	/// Returns welcome offer 1 whether or not it has been seen or bought.
	/// </summary>
	public ShopOffer GetWelcomeOffer() {
		return WelcomeOffer1;

	}

	/// <summary>
	/// The identity check stops a destroyed duplicate from clearing the live singleton.
	/// </summary>
	protected virtual void OnDestroy() {
		if (instance == this)
			instance = null;
	}
}
