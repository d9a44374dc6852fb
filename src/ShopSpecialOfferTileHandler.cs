/*
 * Shows one time-limited special offer in a shop tile and replaces it every 24 hours. The tile
 * fills the item slots, the header, the discount text and the price text, and points the Purchaser
 * at the offer's store product. Start subscribes to shop initialization and to the purchaser's
 * events, which turn the fade overlay on while a purchase runs. It then shows either the saved
 * offer or a new one. Update runs the countdown from a saved timestamp, but only after initialize
 * has run. ButtonBuyClicked stores the offer, and SpecialOfferPurchaseCompleted checks that stored
 * offer against the last purchase before granting items and rotating the offer.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;


public class ShopSpecialOfferTileHandler : MonoBehaviour
{
	public ShopSpecialOfferItemHandler[] ItemHandlers;
	public Text HeaderText;
	public Text TimeLeftText;
	public Text TotalValueText;
	public Text BuyNowForText;
	[SerializeField]
	private Purchaser ActivePurchaser;

	public ChestOpeningPanelHandler ChestOpeningPanel;

	public GameObject WelcomeOfferUIObject;
	public GameObject WelcomeOffer3DObject;

	/// <summary>
	/// 24 * 3600 = 86400 seconds, the length of one offer cycle used by the countdown in Update.
	/// </summary>
	public const long specialOfferDuration = 24 * 3600; // 24 hours in seconds

	/// <summary>
	/// The offer currently shown. It is null until the first ChangeDisplayedOffer call.
	/// </summary>
	private ShopOffer displayedOffer;
	/// <summary>
	/// Set by ButtonBuyClicked and read by SpecialOfferPurchaseCompleted, so the buy click must
	/// happen before the completion callback.
	/// </summary>
	private PotentialPurchaseOffer potentialPurchaseOffer;
	/// <summary>
	/// Keeps Update from running the countdown before initialize has made sure a timestamp exists.
	/// </summary>
	bool isInitialized;

	// Use this for initialization
	protected virtual void Start()
	{
		if (ShopManager.Instance.IsShopInitialized)
		{
			initialize();
		}
		else
		{
			// initialize removes itself from this event, so it runs only once for this tile.
			ShopManager.Instance.InitializationCompleted += initialize;
		}

		ActivePurchaser.onPurchaseStarted.AddListener(activateFade);
		ActivePurchaser.onPurchaseComplete.AddListener((Product product) =>
		{
			deactivateFade();
		});
		ActivePurchaser.onPurchaseFailed.AddListener((Product product, PurchaseFailureReason reason) =>
		{
			deactivateFade();
		});

		// When both saved values are zero there is no stored offer to restore, so a fresh one is
		// generated.
		if (GameData.Instance.DisplayedSpecialOffer_RandomOffer == 0 && GameData.Instance.DisplayedSpecialOffer_AveragePurchaseCostCents == 0)
		{
			ChangeDisplayedOffer(true);
		} else
        {
			ChangeDisplayedOffer(false);
		}
	}

	private void activateFade()
    {
		FadeManager.Instance.Fade.SetActive(true);
	}

	private void deactivateFade()
    {
		FadeManager.Instance.Fade.SetActive(false);
	}

	private void initialize()
	{
		if (GameData.Instance.SpecialOfferTimestamp == 0)
		{
			// On the first run the countdown starts now. Without this, Update would measure from
			// zero and expire the offer at once.
			GameData.Instance.SpecialOfferTimestamp = Utils.getSystemTimestamp();
		}
		isInitialized = true;

		if (GameData.Instance.ShouldMakeNewOfferForRestore())
		{
			GameData.Instance.TurnOffNewOfferForRestore();
		}

		// Removing a handler that was never added does nothing, so this is harmless when
		// initialize was called directly from Start.
		ShopManager.Instance.InitializationCompleted -= initialize;
	}

	/// <summary>
	/// Tries to read the localized price up to six times, 0.5 s apart, for about 3 s in total.
	/// Until a real price arrives it shows the plain buy label. It uses realtime waits so it keeps
	/// going when Time.timeScale is 0.
	/// </summary>
	private IEnumerator UpdateSpecialOfferCost()
	{
		if (displayedOffer == null)
			yield break;

		string offerCost = string.Empty;
		for (int i = 0; i < 6; ++i)
		{
			offerCost = ShopManager.Instance.GetLocalizedPriceString(displayedOffer.TransactionIdSuffix, ActivePurchaser);
			// "0", an empty string or the buy label itself mean the store has no price yet.
			if (offerCost == "0" || offerCost == string.Empty || offerCost == Localizer.text("BUY_BUTTON"))
			{
				BuyNowForText.text = string.Format(Localizer.text("BUY_BUTTON"));
			}
			else
			{
				BuyNowForText.text = string.Format(Localizer.text("BUY_NOW_FOR"), offerCost);
				break;
			}

			yield return new WaitForSecondsRealtime(0.5f);
		}
	}

	public void ChangeDisplayedOffer(bool isNewSpecialOfferNeeded)
	{
		displayedOffer = ShopOffersManager.Instance.GenerateSpecialOffer(isNewSpecialOfferNeeded);

		// The offer must hold at least as many ShopItems as there are ItemHandlers, because each
		// handler takes the item at its own index.
		for (int i = 0; i < ItemHandlers.Length; i++)
		{
			ItemHandlers[i].SetShopItem(displayedOffer.ShopItems[i]);
		}

		string offerPercentageDiscount = ShopOffersManager.Instance.GetOfferPercentageDiscount(displayedOffer);
		TotalValueText.text = string.Format(Localizer.text("OFFER_VALUE_OFF"), offerPercentageDiscount);

		// Sometime offer value is NaN which means that shop was not initialized
		if (offerPercentageDiscount.Contains("NaN"))
		{
			// The handler removes itself after one run, so the text is recalculated only once,
			// when the catalog completes.
			ShopManager.Instance.ProductCatalogCompleted += SetOfferPercentageDiscountAfterShopInitialization;
		}

		// Unity cannot start a coroutine on an inactive object. When the tile is hidden, OnEnable
		// starts the price update instead.
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(UpdateSpecialOfferCost());
		}
		HeaderText.text = Localizer.text(displayedOffer.Name);

		ActivePurchaser.GenerateListOfProducts();
		ActivePurchaser.ChangeProductID("com.fennoren.outerpioneer." + displayedOffer.TransactionIdSuffix);

		List<string> nonConsumableOfferIds = new List<string>() { "wel_off_1", "wel_off_2", "ext_off_1", "ext_off_2" };
		// If the suffix appears as a substring of any of these ids, the purchaser keeps its
		// current product type. Every other offer is set to Consumable.
		if (!nonConsumableOfferIds.Exists(x => x.Contains(displayedOffer.TransactionIdSuffix)))
		{
			ActivePurchaser.typeOfProduct = ProductType.Consumable;
		}

		// Disable/enable WelcomeOffer3DObject
		bool isWelcomeOffer = (displayedOffer.TransactionIdSuffix == "wel_off_1");
		// The welcome offer has extra UI and 3D decoration that no other offer shows.
		WelcomeOffer3DObject.SetActive(isWelcomeOffer);
		WelcomeOfferUIObject.SetActive(isWelcomeOffer);
	}

	private void SetOfferPercentageDiscountAfterShopInitialization()
    {
		string offerPercentageDiscount = ShopOffersManager.Instance.GetOfferPercentageDiscount(displayedOffer);
		TotalValueText.text = string.Format(Localizer.text("OFFER_VALUE_OFF"), offerPercentageDiscount);
		ShopManager.Instance.ProductCatalogCompleted -= SetOfferPercentageDiscountAfterShopInitialization;
	}

	public void SpecialOfferPurchaseCompleted()
	{
        // The items are granted only when the store's last purchase has the same product id that
        // was saved at the buy click.
        if (ShopManager.Instance.GetLastPurchaseArgs() != null &&
			ShopManager.Instance.GetLastPurchaseArgs().purchasedProduct.definition.id == potentialPurchaseOffer.Id)
		{
			ShopManager.Instance.BuyItem(
				potentialPurchaseOffer.Id,
				ShopManager.Instance.GetLastPurchaseArgs(),
				potentialPurchaseOffer.Offer.ShopItems);

			// Save the starting timestamp
			GameData.Instance.SpecialOfferTimestamp = Utils.getSystemTimestamp();

			// The finished offer is marked as seen before ChangeDisplayedOffer(true) generates the
			// next one.
			GameData.Instance.AddSeenSpecialOfferId(displayedOffer.TransactionIdSuffix);
			// The chests contained in the offer's items. They are handed to the chest-opening
			// panel so they can be opened right away.
			var mysteryBoxesInOffers = displayedOffer.ShopItems.FindAll(x => x.Chest != null).Select(x => x.Chest).ToList();
			if(mysteryBoxesInOffers.Count > 0)
			{
				ChestOpeningPanel.ChestsConfigs = mysteryBoxesInOffers;
				ChestOpeningPanel.SendPurchaseAnalytics = false;
				ChestOpeningPanel.gameObject.SetActive(true);
			}
			ChangeDisplayedOffer(true);
		}
		else
		{
			// On a mismatch, a connection check runs and is given the account-issue popup and the
			// purchaser's BreakBuying as its two callbacks.
			StartCoroutine(InternetConnectionManager.Instance.checkConnection(InformAboutAccountIssue, ActivePurchaser.BreakBuying));
		}

		GameData.Instance.setAndroidBackButtonAction(null);
	}

	private void InformAboutAccountIssue()
	{
		ShopManager.Instance.ShowPopupShopIsNotInitialized(ActivePurchaser);
	}

	protected virtual void OnEnable()
	{
		// Disable/enable WelcomeOffer3DObject
		// First reset, because disable called before shopmanager generate displayed offer (when navigate back from other menu panel)
		// then if is welcome offer, enable object
		bool isWelcomeOffer = (displayedOffer != null && displayedOffer.TransactionIdSuffix == "wel_off_1");
		WelcomeOffer3DObject.SetActive(isWelcomeOffer);

		// A pending restore flag forces a fresh offer and is then cleared. Otherwise only the
		// price text is refreshed.
		if (GameData.Instance.ShouldMakeNewOfferForRestore())
		{
			ChangeDisplayedOffer(true);
			GameData.Instance.TurnOffNewOfferForRestore();
		} else
        {
			StartCoroutine(UpdateSpecialOfferCost());
		}
	}

	protected virtual void OnDisable()
	{
		// Disable WelcomeOffer3DObject
		if (WelcomeOffer3DObject != null)
		{
			WelcomeOffer3DObject.SetActive(false);
		}
	}

	public void ButtonBuyClicked()
	{
		// Saves the product id and the offer at click time, so the completion callback can check
		// the purchase against them even if the offer changes meanwhile.
		potentialPurchaseOffer = new PotentialPurchaseOffer()
		{
			Id = ActivePurchaser.ProductID,
			Offer = displayedOffer
		};
	}

	public void Update()
	{
		if (isInitialized)
		{
			// The seconds since the current cycle began. The offer expires once this reaches
			// 86400.
			long timePassedInSeconds = Utils.getSystemTimestamp() - GameData.Instance.SpecialOfferTimestamp;

			long timeRemaining = specialOfferDuration - timePassedInSeconds;

			if (timeRemaining > 0)
			{
				TimeLeftText.text = string.Format(Localizer.text("ENDS_IN"), Utils.timeInSecondsToHMS(timeRemaining));
			}
			else
			{
				// Keeps the cycle's phase after a long absence. For example, with 100000 s passed,
				// 100000 % 86400 = 13600, so the new start is now - 13600 and 72800 s remain.
				long specialOfferTimePassed = (Utils.getSystemTimestamp() - GameData.Instance.SpecialOfferTimestamp) % specialOfferDuration;

				GameData.Instance.SpecialOfferTimestamp = Utils.getSystemTimestamp() - specialOfferTimePassed;
				GameData.Instance.AddSeenSpecialOfferId(displayedOffer.TransactionIdSuffix);
				ChangeDisplayedOffer(true);
			}
		}
	}
}
