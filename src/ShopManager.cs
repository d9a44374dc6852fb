using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security;
using UnityEngine.Purchasing;
using UnityEngine.Events;

public class ShopSpecialOfferGroup
{
	public string TransactionIdSuffix;
	public int ThresholdValue;
	public List<ShopOffer> AvailableSpecialOffers = new List<ShopOffer>();
}

/// <summary>
/// Only the offer is serializable, so groups are not shown in the Inspector.
/// </summary>
[Serializable]
public class ShopOffer
{
	public string TransactionIdSuffix;
	public string Name;
	/// <summary>
	/// Hidden in the Inspector, so the value is expected to be set from code.
	/// </summary>
	[HideInInspector]
	public int DiscountPercentage;
	public List<ShopItem> ShopItems = new List<ShopItem>();
}

/// <summary>
/// Persistent store singleton: initialises Unity IAP with every product of Purchaser.ProductList,
/// keeps the registered purchasers, starts purchases and hands the store's answer back to the
/// purchaser of that product. A paid purchase is recorded in GameData; the tile that started it
/// then calls BuyItem to grant what its items hold.
/// </summary>
public class ShopManager : MonoBehaviour, IStoreListener
{
	private static string productIdPrefix;

	// The products' common id prefix, read off the ids that Purchaser gives its packages.
	public static string ProductIdPrefix
	{
		get
		{
			if (productIdPrefix == null)
			{
				GameObject holder = new GameObject("ProductIds");
				holder.SetActive(false);
				Purchaser purchaser = holder.AddComponent<Purchaser>();
				purchaser.Package = Purchaser.ProductList.SMALL_HC;
				purchaser.GenerateListOfProducts();
				productIdPrefix = purchaser.ProductID.Substring(0, purchaser.ProductID.LastIndexOf('.') + 1);
				DestroyImmediate(holder);
			}
			return productIdPrefix;
		}
	}

	// Offers bought once and owned for good; every other product is consumable.
	internal static readonly List<string> nonConsumableSuffixes = new List<string>() { "wel_off_1", "wel_off_2", "ext_off_1", "ext_off_2" };

	// Product whose US dollar price is known, used to turn local prices into dollars.
	public string ConversionReferenceProductSuffix = "small_hc";
	public float ConversionReferenceDollarPrice = 0.99f;

	static ShopManager instance;
	public static ShopManager Instance { get { return instance; } }

	public event Action InitializationCompleted;
	public event Action ProductCatalogCompleted;

	/// <summary>
	/// True while a purchase started by the player is under way; a store answer that arrives
	/// without it is a restored purchase.
	/// </summary>
	[HideInInspector]
	public bool IsNormalPurchase;

	public bool IsShopInitialized { get { return storeController != null && storeExtensionProvider != null; } }

	private IStoreController storeController;
	private IExtensionProvider storeExtensionProvider;
	private bool isInitializing;
	private PurchaseEventArgs lastPurchaseArgs;
	private List<Purchaser> purchasers = new List<Purchaser>();

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	void Start()
	{
		InitializePurchasing();
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	private void InitializePurchasing()
	{
		if (IsShopInitialized || isInitializing)
			return;

		isInitializing = true;
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (Purchaser.ProductList package in Enum.GetValues(typeof(Purchaser.ProductList)))
		{
			if (package == Purchaser.ProductList.NONE)
				continue;
			string suffix = package.ToString().ToLower();
			builder.AddProduct(ProductIdPrefix + suffix, nonConsumableSuffixes.Contains(suffix) ? ProductType.NonConsumable : ProductType.Consumable);
		}
		UnityPurchasing.Initialize(this, builder);
	}

	public void ForceShopInitialize()
	{
		InitializePurchasing();
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		isInitializing = false;
		storeController = controller;
		storeExtensionProvider = extensions;

		for (int i = 0; i < purchasers.Count; i++)
		{
			purchasers[i].UpdateText();
		}

		if (InitializationCompleted != null)
			InitializationCompleted();
		// The catalog (with local prices) comes with the initialisation.
		if (ProductCatalogCompleted != null)
			ProductCatalogCompleted();
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		isInitializing = false;
		Debug.Log("ShopManager: store initialization failed: " + error);
	}

	public void AddPurchaserToList(Purchaser purchaser)
	{
		if (purchaser == null || purchasers.Contains(purchaser))
			return;
		purchasers.Add(purchaser);
		if (IsShopInitialized)
			purchaser.UpdateText();
	}

	public void RemovePurchaserFromList(Purchaser purchaser)
	{
		purchasers.Remove(purchaser);
	}

	public Product GetProduct(string productId)
	{
		if (!IsShopInitialized)
			return null;
		return storeController.products.WithID(productId);
	}

	public void InitiatePurchaseOnShopManager(Product product)
	{
		storeController.InitiatePurchase(product);
	}

	public IAppleExtensions GetAppleExtension()
	{
		return storeExtensionProvider.GetExtension<IAppleExtensions>();
	}

	public PurchaseEventArgs GetLastPurchaseArgs()
	{
		return lastPurchaseArgs;
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		lastPurchaseArgs = args;
		Product product = args.purchasedProduct;
		string productId = product.definition.id;

		if (!IsNormalPurchase)
		{
			RestorePurchase(productId);
			return PurchaseProcessingResult.Complete;
		}
		IsNormalPurchase = false;

		float dollarPrice = (float)product.metadata.localizedPrice * GetLocalCurrencyToDollarConversionRate();
		GameData.Instance.AddVerifiedPurchase(getSuffix(productId), dollarPrice);
		GameData.Instance.savePlayerData();
		SWRVE.SendIAPEvent(1, productId, (float)product.metadata.localizedPrice, product.metadata.isoCurrencyCode, product.receipt, null, product.transactionID, new IapRewards());
		SWRVE.SendUserAttributes(true);

		// The purchaser's completion listeners grant the item (BuyItem) and lift the fade.
		foreach (Purchaser purchaser in purchasers.FindAll(x => x.ProductID == productId))
		{
			purchaser.IsPurchaserReady = true;
			purchaser.onPurchaseComplete.Invoke(product);
		}
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		Debug.Log("ShopManager: purchase of " + (product != null ? product.definition.id : "unknown product") + " failed: " + reason);
		IsNormalPurchase = false;
		// The back button was blocked when the purchase started.
		GameData.Instance.setAndroidBackButtonAction(null);

		if (product == null)
			return;
		foreach (Purchaser purchaser in purchasers.FindAll(x => x.ProductID == product.definition.id))
		{
			purchaser.IsPurchaserReady = true;
			purchaser.onPurchaseFailed.Invoke(product, reason);
		}
	}

	/// <summary>
	/// Grants one item of the purchase whose store answer is purchaseArgs.
	/// </summary>
	public void BuyItem(string productId, PurchaseEventArgs purchaseArgs, ShopItem item)
	{
		BuyItem(productId, purchaseArgs, new List<ShopItem>() { item });
	}

	/// <summary>
	/// Grants the coins, gems and crystals of the items, only for the product the store answered
	/// as paid. Chests in the items are opened by the caller.
	/// </summary>
	public void BuyItem(string productId, PurchaseEventArgs purchaseArgs, List<ShopItem> items)
	{
		if (purchaseArgs == null || purchaseArgs.purchasedProduct.definition.id != productId)
		{
			Debug.Log("ShopManager: no paid purchase of " + productId + ", nothing granted");
			return;
		}
		grantItems(items, null);
		GameData.Instance.savePlayerData();
	}

	/// <summary>
	/// A non-consumable offer the store reports as owned: its items are granted again, once, unless
	/// this profile already holds the purchase.
	/// </summary>
	public void RestorePurchase(string productId)
	{
		string suffix = getSuffix(productId);
		if (!GameData.Instance.GetVerifiedPurchasesIds().Contains(suffix) && !GameData.Instance.GetRestoredPurchasesIds().Contains(suffix))
		{
			ShopOffer offer = findNonConsumableOffer(suffix);
			if (offer != null)
			{
				grantItems(offer.ShopItems, "Restore");
			}
			GameData.Instance.AddRestoredPurchaseId(suffix);
			GameData.Instance.savePlayerData();

			MenuStateManager menuStateManager = FindObjectOfType<MenuStateManager>();
			if (menuStateManager != null)
			{
				menuStateManager.ShowRestoreNotification();
			}
		}

		if (FadeManager.Instance)
		{
			FadeManager.Instance.Fade.SetActive(false);
		}
	}

	private ShopOffer findNonConsumableOffer(string suffix)
	{
		ShopOffersManager offers = ShopOffersManager.Instance;
		if (offers == null)
			return null;
		List<ShopOffer> fixedOffers = new List<ShopOffer>() { offers.WelcomeOffer1, offers.WelcomeOffer2, offers.WelcomeOffer3, offers.ExtraOffer1, offers.ExtraOffer2 };
		return fixedOffers.Find(x => x != null && x.TransactionIdSuffix == suffix);
	}

	private void grantItems(List<ShopItem> items, string source)
	{
		for (int i = 0; i < items.Count; i++)
		{
			ShopItem item = items[i];
			if (item == null)
				continue;
			string itemSource = source ?? (string.IsNullOrEmpty(item.PurchaseSource) ? "IAP" : item.PurchaseSource);
			if (item.CoinsAmount > 0)
				GameData.Instance.addCoins(item.CoinsAmount, itemSource, item.SendCurrencyGivenEvent);
			if (item.GemsAmount > 0)
				GameData.Instance.addGems(item.GemsAmount, itemSource, item.SendCurrencyGivenEvent);
			if (item.CrystalsAmount > 0)
				GameData.Instance.addCrystals(item.CrystalsAmount, itemSource);
		}
	}

	private static string getSuffix(string productId)
	{
		return productId.StartsWith(ProductIdPrefix) ? productId.Substring(ProductIdPrefix.Length) : productId;
	}

	/// <summary>
	/// The offer's local price string, or an empty string while the store has no such product.
	/// </summary>
	public string GetLocalizedPriceString(string transactionIdSuffix, Purchaser purchaser)
	{
		Product product = GetProduct(ProductIdPrefix + transactionIdSuffix);
		if (product == null && purchaser != null)
			product = GetProduct(purchaser.ProductID);
		if (product == null || product.metadata.localizedPriceString == null)
			return string.Empty;
		return product.metadata.localizedPriceString;
	}

	/// <summary>
	/// Local price of the product; 0 while the store is not initialised.
	/// </summary>
	public float GetProductLocalizedPrice(string transactionIdSuffix)
	{
		Product product = GetProduct(ProductIdPrefix + transactionIdSuffix);
		return product != null ? (float)product.metadata.localizedPrice : 0f;
	}

	/// <summary>
	/// Dollars per unit of the store's currency, from the reference product. Before the store is
	/// initialised the local price is 0 and the rate is infinite.
	/// </summary>
	public float GetLocalCurrencyToDollarConversionRate()
	{
		return ConversionReferenceDollarPrice / GetProductLocalizedPrice(ConversionReferenceProductSuffix);
	}

	/// <summary>
	/// Average dollar price of the player's purchases; 0 for a player who never paid.
	/// </summary>
	public float GetAverageDollarPurchaseCost()
	{
		int purchases = GameData.Instance.getTotalNumberOfPurchasedIAPS();
		return purchases > 0 ? GameData.Instance.getTotalUSDSpent() / purchases : 0f;
	}

	public void ShowNoInternetPopup()
	{
		Utils.showNativePopup(Localizer.text("SYS_NO_CONNECTION_TITLE"), Localizer.text("SYS_NO_CONNECTION_MESSAGE"), Localizer.text("OK"), null, null);
	}

	/// <summary>
	/// The purchase could not start: the purchaser may try again, and the store is asked to
	/// initialise once more.
	/// </summary>
	public void ShowPopupShopIsNotInitialized(Purchaser purchaser)
	{
		if (purchaser != null)
			purchaser.IsPurchaserReady = true;
		IsNormalPurchase = false;
		GameData.Instance.setAndroidBackButtonAction(null);
		Utils.showNativePopup(Localizer.text("INFO"), Localizer.text("SHOP_NOT_INITIALIZED"), Localizer.text("OK"), null, null);
		ForceShopInitialize();
	}
}
