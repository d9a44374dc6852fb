/*
 * Connects one shop button to a store product and runs its purchase flow. Awake builds a table
 * from each ProductList value to its store product id and sets ProductID from the chosen Package;
 * a delayed call then registers this instance with ShopManager. BuyProduct fires
 * onPurchaseStarted, blocks the Android back button and starts a connection check that calls
 * ContinueByuing on success or BreakBuying on failure. BuyProductID then hands the store Product
 * to ShopManager, guarded by the shop's initialized flag and the per-instance IsPurchaserReady
 * flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Purchasing;

/// <summary>
/// One instance per purchasable package; ProductID is only valid once GenerateListOfProducts has
/// run, which Awake does.
/// </summary>
public class Purchaser : MonoBehaviour
{
    /// <summary>
    /// Invoked first in BuyProduct, before the connection check, so listeners hear of every
    /// attempt, including ones that later fail.
    /// </summary>
    [HideInInspector]
    public UnityEvent onPurchaseStarted;

    /// <summary>
    /// Every member has exactly one entry in GenerateListOfProducts; a member added here without
    /// one would make the dictionary lookups throw KeyNotFoundException.
    /// </summary>
    public enum ProductList {
        NONE,
        SMALL_HC,
        MEDIUM_HC,
        LARGE_HC,
        HUGE_HC,
        COLLOSAL_HC,
        EXT_OFF_1,
        EXT_OFF_2,

        SOFFER_1,

        SPE_OFF_L,
        SPE_OFF_M,
        SPE_OFF_S,
        SPE_OFF_XL,
        SPE_OFF_XXL,
        SPE_OFF_XXXL,

        SPECIALOFFER,
        SPECIALOFFER_1,
        WEL_OFF_1,
        WEL_OFF_2,
        WEL_OFF_3,

        LIVE_OFFER_1,
        LIVE_OFFER_2,
        LIVE_OFFER_3,
        LIVE_OFFER_4,
        LIVE_OFFER_5,
    }
    // Use this to generate an event on a successful purchase
    [Serializable]
    public class OnPurchaseCompletedEvent : UnityEvent<Product> { }
    // Setup functions to generate event with description of the failure in the received PurchaseFailureReason type
    [Serializable]
    public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }

    [Tooltip("Event fired after a successful purchase of this product")]
    public OnPurchaseCompletedEvent onPurchaseComplete;

    [HideInInspector]
    [Tooltip("Event fired after a failed purchase of this product")]
    public OnPurchaseFailedEvent onPurchaseFailed;

    [SerializeField]
    [Tooltip("[Optional] Displays the localized price from the app store")]
    private Text priceText;

    /// <summary>
    /// Read only when the table is first built and in ChangeProductID, so changing it afterwards
    /// does not change ProductID by itself.
    /// </summary>
    public ProductList Package;
    public ProductType typeOfProduct;

    private Dictionary<ProductList, string> dictOfProducts;
    private string productID;
    public string ProductID { 
        get { return productID; }
        private set { productID = value; }
    }
    [HideInInspector]
    public bool IsPurchaserReady = true;
    private float timestampBuying;

    void Awake()
    {
        // Awake runs before OnEnable, so ProductID is set before this instance is registered with
        // the shop.
        GenerateListOfProducts();
    }

    void OnEnable() {
        // Shop and purchaser awake at the same time, but the shop may not be started yet - so wait a fixed delay before AddPurchaserToList.
        Invoke("AddPurchaserToListWithDelay", 0.5f);
    }

    void AddPurchaserToListWithDelay()
    {
        // If ShopManager is still missing after the delay, this instance is never registered until
        // it is disabled and enabled again.
        if (ShopManager.Instance != null)
        {
            ShopManager.Instance.AddPurchaserToList(this);
        }
    }

    void OnDisable() {
        if (ShopManager.Instance != null) {
            ShopManager.Instance.RemovePurchaserFromList(this);
        }
    }

    void SetBackgroundFade(bool fadeEnabled) {
        // True shows the shared fade overlay and blocks the Android back button; false hides it
        // and clears the back-button action with null.
        FadeManager.Instance.Fade.SetActive(fadeEnabled);

        if (fadeEnabled) {
            GameData.Instance.disableAndroidBackButton();
        } else {
            GameData.Instance.setAndroidBackButtonAction(null);
        }
    }

    /// <summary>
    /// Builds the table only while it is null, so repeated calls never hit Dictionary.Add's
    /// duplicate-key exception and never refresh ProductID.
    /// </summary>
    public void GenerateListOfProducts(){
        if (dictOfProducts == null) {
            dictOfProducts = new Dictionary<ProductList, string>();
            dictOfProducts.Add(ProductList.NONE, "none");
            dictOfProducts.Add(ProductList.SMALL_HC, "com.fennoren.outerpioneer.small_hc");
            dictOfProducts.Add(ProductList.MEDIUM_HC, "com.fennoren.outerpioneer.medium_hc");
            dictOfProducts.Add(ProductList.LARGE_HC, "com.fennoren.outerpioneer.large_hc");
            dictOfProducts.Add(ProductList.HUGE_HC, "com.fennoren.outerpioneer.huge_hc");
            dictOfProducts.Add(ProductList.COLLOSAL_HC, "com.fennoren.outerpioneer.collosal_hc");
            dictOfProducts.Add(ProductList.EXT_OFF_1, "com.fennoren.outerpioneer.ext_off_1");
            dictOfProducts.Add(ProductList.EXT_OFF_2, "com.fennoren.outerpioneer.ext_off_2");

            dictOfProducts.Add(ProductList.SOFFER_1, "com.fennoren.outerpioneer.soffer_1");

            dictOfProducts.Add(ProductList.SPE_OFF_L, "com.fennoren.outerpioneer.spe_off_l");
            dictOfProducts.Add(ProductList.SPE_OFF_M, "com.fennoren.outerpioneer.spe_off_m");
            dictOfProducts.Add(ProductList.SPE_OFF_S, "com.fennoren.outerpioneer.spe_off_s");
            dictOfProducts.Add(ProductList.SPE_OFF_XL, "com.fennoren.outerpioneer.spe_off_xl");
            dictOfProducts.Add(ProductList.SPE_OFF_XXL, "com.fennoren.outerpioneer.spe_off_xxl");
            dictOfProducts.Add(ProductList.SPE_OFF_XXXL, "com.fennoren.outerpioneer.spe_off_xxxl");

            dictOfProducts.Add(ProductList.SPECIALOFFER, "com.fennoren.outerpioneer.specialoffer");
            dictOfProducts.Add(ProductList.SPECIALOFFER_1, "com.fennoren.outerpioneer.specialoffer_1");

            dictOfProducts.Add(ProductList.WEL_OFF_1, "com.fennoren.outerpioneer.wel_off_1");
            dictOfProducts.Add(ProductList.WEL_OFF_2, "com.fennoren.outerpioneer.wel_off_2");
            dictOfProducts.Add(ProductList.WEL_OFF_3, "com.fennoren.outerpioneer.wel_off_3");

            dictOfProducts.Add(ProductList.LIVE_OFFER_1, "com.fennoren.outerpioneer.live_offer_1");
            dictOfProducts.Add(ProductList.LIVE_OFFER_2, "com.fennoren.outerpioneer.live_offer_2");
            dictOfProducts.Add(ProductList.LIVE_OFFER_3, "com.fennoren.outerpioneer.live_offer_3");
            dictOfProducts.Add(ProductList.LIVE_OFFER_4, "com.fennoren.outerpioneer.live_offer_4");
            dictOfProducts.Add(ProductList.LIVE_OFFER_5, "com.fennoren.outerpioneer.live_offer_5");
            
            // For example, Package set to MEDIUM_HC gives the id ending in medium_hc; NONE gives
            // "none".
            ProductID = dictOfProducts[Package];
        }
    }

    /**
     * Начинает покупку продукта.
     */
    public void BuyProduct() {
        // Call for all enables purchasers
        onPurchaseStarted.Invoke();

        // Keeps the back button blocked while the connection check and purchase are in progress.
        GameData.Instance.disableAndroidBackButton();

		// The coroutine receives ContinueByuing and BreakBuying as its two callbacks.
		StartCoroutine(InternetConnectionManager.Instance.checkConnection(ContinueByuing, BreakBuying));
    }

    public void ContinueByuing(){
        // Set true here and false in BreakBuying, so ShopManager can tell a purchase started from
        // this button.
        ShopManager.Instance.IsNormalPurchase = true;
		if (ShopManager.Instance.IsShopInitialized) {
            BuyProductID(ProductID);
        } else {
            // BuyProductID checks IsShopInitialized again right after this, so if initialization
            // does not finish within the call it goes to the not-initialized popup.
            ShopManager.Instance.ForceShopInitialize();
            BuyProductID(ProductID);
        }
    }

    public void BreakBuying(){
        SetBackgroundFade(false);
        ShopManager.Instance.ShowNoInternetPopup();
        ShopManager.Instance.IsNormalPurchase = false;

    }

    /// <summary>
    /// Buys only when the shop is initialized, this instance is ready, and the product exists and
    /// is availableToPurchase; otherwise it hides the fade and shows ShopManager's not-initialized
    /// popup.
    /// </summary>
    public void BuyProductID(string productId){
        // <IMPORTANT> this if - for every device can be differents timings initializing of billing api, but buy product may be calling AFTER button was pressed. this check release buying only after full initializing.
		if (ShopManager.Instance.IsShopInitialized && IsPurchaserReady) {
            // Cleared before the product lookup, so it stays false even when the product turns out
            // to be missing or unavailable.
            IsPurchaserReady = false;

            Product item = ShopManager.Instance.GetProduct(productId);

            if (item != null && item.availableToPurchase) {
                ShopManager.Instance.InitiatePurchaseOnShopManager(item);
            } else {
                SetBackgroundFade(false);
                ShopManager.Instance.ShowPopupShopIsNotInitialized(this);
            }
        } else {
            SetBackgroundFade(false);
            ShopManager.Instance.ShowPopupShopIsNotInitialized(this);
        }
    }

    public void RestorePurchases() {
        // Returns without any message when the shop is not initialized.
        if (!ShopManager.Instance.IsShopInitialized) {
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // Only on Apple runtime platforms; on any other platform the method does nothing.
            SetBackgroundFade(true);

            IAppleExtensions apple = ShopManager.Instance.GetAppleExtension();
            // Both outcomes of the restore callback only hide the fade again.
            apple.RestoreTransactions((result) =>
            {
                if (result)
                {
                    SetBackgroundFade(false);
                }
                else
                {
                    SetBackgroundFade(false);
                }
            });
        }
    }

    /// <summary>
    /// Shows the store's localized price when both the product and its price string exist, and the
    /// localized BUY_BUTTON text otherwise; with no priceText it changes nothing.
    /// </summary>
    public void UpdateText(){
        Product item = ShopManager.Instance.GetProduct(ProductID);
        if(item != null){
            string localPrice = item.metadata.localizedPriceString;
            if(priceText != null && item.metadata.localizedPriceString != null){
                priceText.text = localPrice;
            } else if(priceText != null && localPrice == null){
                priceText.text = Localizer.text("BUY_BUTTON");
            }
        } else if(priceText != null){
            priceText.text = Localizer.text("BUY_BUTTON");
        }
    }

    /// <summary>
    /// Searches the values for newID and takes the first matching key; if none matches, Package
    /// keeps its value and ProductID is reset to that package's id. Throws NullReferenceException
    /// if called before the table is built.
    /// </summary>
    public void ChangeProductID(string newID){
        foreach (KeyValuePair<ProductList, string> kvp in dictOfProducts) {
            if (kvp.Value == newID) {
                Package = kvp.Key;
                break;
            }
        }
        ProductID = dictOfProducts[Package];
    }
}
