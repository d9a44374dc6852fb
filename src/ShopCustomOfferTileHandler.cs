/*
 * Shows a timed in-app purchase offer and grants its contents after a store purchase. Start waits
 * for ShopManager to finish initializing, ties the Purchaser's start, complete and failed events
 * to a full-screen fade, reads the offer duration and shows the offer ShopOffersManager generates.
 * ChangeDisplayedOffer fills the item slots, texts and product id, while UpdateSpecialOfferCost
 * polls for a localized price. ButtonBuyClicked records the product being bought, and
 * CustomOfferPurchaseCompleted checks it against the last store purchase before granting items and
 * opening chests. Update counts down from CustomOfferTimestamp and moves to the next offer when
 * time runs out.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class ShopCustomOfferTileHandler : MonoBehaviour {
    public ShopSpecialOfferItemHandler[] ItemHandlers;

    public Text HeaderText;
    public Text TimeLeftText;
    public Text TotalValueText;
    public Text BuyNowForText;

    [SerializeField]
    Purchaser ActivePurchaser;

    public ChestOpeningPanelHandler ChestOpeningPanel;
    public GameObject WelcomeOfferUIObject;
    public GameObject WelcomeOffer3DObject;
    private ShopOffer displayedOffer;
    private PotentialPurchaseOffer potentialPurchaseOffer;
    private bool isInitialized;
    /// <summary>
    /// Seconds an offer stays up (86400 is one day); Start may replace it with a resource
    /// attribute.
    /// </summary>
    public long customOfferDuration = 86400;

    protected virtual void Start()
    {
        // If ShopManager is not ready, initialize runs later from its event and unsubscribes
        // itself there.
        if (ShopManager.Instance.IsShopInitialized)
        {
            this.initialize();
        }
        else
        {
            ShopManager.Instance.InitializationCompleted += this.initialize;
        }
        ActivePurchaser.onPurchaseStarted.AddListener(() =>
        {
            this.activateFade();

        }
        );
        ActivePurchaser.onPurchaseComplete.AddListener((product) =>
        {
            this.deactivateFade();

        }
        );
        ActivePurchaser.onPurchaseFailed.AddListener((product, reason) =>
        {
            this.deactivateFade();

        }
        );

        this.customOfferDuration = SWRVE.GetResourceAttribute<long>("CustomShopOffers", "OfferTimeSeconds", this.customOfferDuration);
        // The offer is shown right away, but Update's countdown waits until initialize has set
        // isInitialized.
        this.ChangeDisplayedOffer();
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
        // Zero counts as never set, so the first countdown starts now.
        if (GameData.Instance.CustomOfferTimestamp == 0)
        {
            GameData.Instance.CustomOfferTimestamp = Utils.getSystemTimestamp();
        }
        this.isInitialized = true;
        if (GameData.Instance.ShouldMakeNewOfferForRestore())
        {
            GameData.Instance.TurnOffNewOfferForRestore();
        }

        ShopManager.Instance.InitializationCompleted -= this.initialize;
    }

    private IEnumerator UpdateSpecialOfferCost()
    {
        if (this.displayedOffer == null)
        {
            yield break;
        }
        string offerCost = string.Empty;

        // Up to 6 tries 0.5 s apart in unscaled time, about 3 s in all; while the price is "0",
        // empty or equal to the plain buy label, the button shows that label, and the first real
        // price is shown as "buy now for" and ends the loop.
        for (int i = 0; i < 6; i++)
        {
            offerCost = ShopManager.Instance.GetLocalizedPriceString(this.displayedOffer.TransactionIdSuffix, ActivePurchaser);
            if (offerCost == "0" || offerCost == string.Empty || offerCost == Localizer.text("BUY_BUTTON"))
            {
                this.BuyNowForText.text = string.Format(Localizer.text("BUY_BUTTON"));
                yield return new WaitForSecondsRealtime(0.5f);
            }
            else
            {
                this.BuyNowForText.text = string.Format(Localizer.text("BUY_NOW_FOR"), offerCost);
                break;
            }
        }

    }

    public void ChangeDisplayedOffer()
    {
        ShopOffer searchedOffer = ShopOffersManager.Instance.GenerateCustomOffer();
        this.displayedOffer = searchedOffer;
        for (int i = 0; i < this.ItemHandlers.Length; i++)
        {
            // Slot i shows item i, so the offer needs at least as many items as there are slots.
            this.ItemHandlers[i].SetShopItem(this.displayedOffer.ShopItems[i]);
        }

        this.TotalValueText.text = string.Format(
            Localizer.text("OFFER_VALUE_OFF"),
            searchedOffer.DiscountPercentage + "%");
        base.StartCoroutine(this.UpdateSpecialOfferCost());
        this.HeaderText.text = Localizer.text("GALACTIC_OFFER");
        this.ActivePurchaser.GenerateListOfProducts();
        // Product id is a fixed prefix plus the offer's TransactionIdSuffix.
        this.ActivePurchaser.ChangeProductID("com.fennoren.outerpioneer." + this.displayedOffer.TransactionIdSuffix);
        this.ActivePurchaser.typeOfProduct = UnityEngine.Purchasing.ProductType.Consumable;
        // The welcome objects show only for the offer with suffix "wel_off_3".
        bool isFor3Offer = this.displayedOffer.TransactionIdSuffix == "wel_off_3";
        this.WelcomeOffer3DObject.SetActive(isFor3Offer);
        this.WelcomeOfferUIObject.SetActive(isFor3Offer);
    }

    public void CustomOfferPurchaseCompleted()
    {
        // Items are granted only when the store's last purchase matches the product recorded by
        // ButtonBuyClicked; otherwise a connection check runs with InformAboutAccountIssue and
        // BreakBuying as its two callbacks.
        if (ShopManager.Instance.GetLastPurchaseArgs() != null &&
            ShopManager.Instance.GetLastPurchaseArgs().purchasedProduct.definition.id == this.potentialPurchaseOffer.Id)
        {
            ShopManager.Instance.BuyItem(
                this.potentialPurchaseOffer.Id,
                ShopManager.Instance.GetLastPurchaseArgs(),
                this.potentialPurchaseOffer.Offer.ShopItems);

            // Resetting the timestamp gives the next offer a full duration, and this suffix is
            // recorded as seen before the next offer is generated.
            GameData.Instance.CustomOfferTimestamp = Utils.getSystemTimestamp();
            GameData.Instance.AddSeenSpecialOfferId(this.displayedOffer.TransactionIdSuffix);
            List<TokenCurrencyChest> chests = this.displayedOffer.ShopItems.FindAll(x => x.Chest != null).Select(x => x.Chest).ToList();
            if (chests.Count > 0)
            {
                this.ChestOpeningPanel.ChestsConfigs = chests;
                // The chest panel receives the bought chests with its own purchase analytics
                // turned off.
                this.ChestOpeningPanel.SendPurchaseAnalytics = false;
                this.ChestOpeningPanel.gameObject.SetActive(true);
            }
            GameData.Instance.DisplayedCustomOfferIndex++;
            this.ChangeDisplayedOffer();
        }
        else
        {
            base.StartCoroutine(InternetConnectionManager.Instance.checkConnection(this.InformAboutAccountIssue, this.ActivePurchaser.BreakBuying));
        }
        GameData.Instance.setAndroidBackButtonAction(null);
    }

    private void InformAboutAccountIssue()
    {
        ShopManager.Instance.ShowPopupShopIsNotInitialized(this.ActivePurchaser);
    }

    protected virtual void OnEnable()
    {
        // The 3D object follows the current offer here, and OnDisable hides it again.
        bool welcomeOfferBraindIsDisplayed = this.displayedOffer != null && this.displayedOffer.TransactionIdSuffix == "wel_off_3";
        WelcomeOffer3DObject.SetActive(welcomeOfferBraindIsDisplayed);
        if (GameData.Instance.ShouldMakeNewOfferForRestore())
        {
            this.ChangeDisplayedOffer();
            GameData.Instance.TurnOffNewOfferForRestore();
        }
        else
        {
            base.StartCoroutine(UpdateSpecialOfferCost());
        }
    }

    protected virtual void OnDisable()
    {
        if (WelcomeOffer3DObject != null)
            WelcomeOffer3DObject.SetActive(false);

    }

	public void ButtonBuyClicked()
	{
		// Recorded before the store flow so CustomOfferPurchaseCompleted can compare product ids
		// afterwards.
		this.potentialPurchaseOffer = new PotentialPurchaseOffer()
		{
			Id = this.ActivePurchaser.ProductID,
			Offer = this.displayedOffer
		};
	}

    public void Update()
    {
        if (this.isInitialized)
        {
            long offerRemainingTime = this.getOfferSecondsRemaining();
            if (offerRemainingTime > 0)
            {
                this.TimeLeftText.text = string.Format(Localizer.text("ENDS_IN"), Utils.timeInSecondsToHMS(offerRemainingTime));
            }
            else
            {
                // Keeps the overshoot past the last boundary so offers stay on schedule: with a
                // duration of 86400 and 90000 s elapsed, the remainder 3600 dates the new offer's
                // start one hour back.
                long newOfferTimestamp = (Utils.getSystemTimestamp() - GameData.Instance.CustomOfferTimestamp) % this.customOfferDuration;
                GameData.Instance.CustomOfferTimestamp = Utils.getSystemTimestamp() - newOfferTimestamp;
                GameData.Instance.AddSeenSpecialOfferId(this.displayedOffer.TransactionIdSuffix);
                GameData.Instance.DisplayedCustomOfferIndex++;
                this.ChangeDisplayedOffer();
            }
        }
    }

    /// <summary>
    /// Goes negative once the duration has passed, which Update treats as expiry.
    /// </summary>
    private long getOfferSecondsRemaining()
    {
        long secondsPassedFromOfferDisplay = Utils.getSystemTimestamp() - GameData.Instance.CustomOfferTimestamp;
        long secondsRemaning = this.customOfferDuration - secondsPassedFromOfferDisplay;
        return secondsRemaning;
    }
}
