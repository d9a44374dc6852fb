/*
 * Wraps the analytics SDK reached through SwrveComponent.Instance with static helpers for named
 * events, currency grants, purchases, IAP reports, user property updates and remote resource
 * attributes. User properties pass through one shared static UserPropertiesBuilder:
 * CollectUserProperties feeds game, attribution and hardware values into it, which marks only new
 * or changed ones, and SendUserAttributes uploads the marked set and then clears the marks. Awake
 * creates that builder, so it must run before any static collect or send call, and Start does a
 * first collection. The component survives scene loads and reports a session-end event on quit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SWIM;

public class SWRVE: MonoBehaviour {

	public int AppId_dev;
	public String ApiKey_dev;

	public int AppId_shipping;
	public String ApiKey_shipping;

	public bool UseShippingSWRVEData;

	public String EventsServer_dev;
	public String EventsServer_shipping;

	public String ContentServer_dev;
	public String ContentServer_shipping;

	public class Currency {
		public const string HC="HC";
		public const string SC="SC";
		public const string Crystals = "Crystals";

	}

	public class EventBuilder {

		/// <summary>
		/// Values are stored already converted to strings, and this dictionary is handed to the SDK
		/// as the event payload.
		/// </summary>
		public Dictionary<string, string> _payload = new Dictionary<string, string>();

		public EventBuilder () {
		}

		public EventBuilder AddParam(string key, object val) {
			// Dictionary.Add throws ArgumentException if the same key is added twice to one
			// builder.
			_payload.Add(key, Convert.ToString(val));
			return this;
		}
	}

	/// <summary>
	/// Holds the last value seen for each property and a set of names still waiting to be sent. A
	/// name stays marked until RemoveMarkedProperties, even if its value later changes back.
	/// </summary>
	public class UserPropertiesBuilder {

		private Dictionary<string, object> userPropertiesDictionary = new Dictionary<string, object>();
		private List<string> propertiesMarkedToSend = new List<string>();

		/// <summary>
		/// A first call for a name always stores the value and marks it. Later calls mark it only
		/// when the value differs by Equals, so a boxed int 5 and a boxed long 5 count as
		/// different. For example, currentSC = 100 is marked, sent and unmarked; another 100 does
		/// nothing; 120 marks it again and stores 120. A null value is ignored, except that a first
		/// null call stores null.
		/// </summary>
		public void SetUserPropertiesToSendIfChanged(string propertyName, object propertyValue, object ignoreValue = null) {
			bool isNewProperty = false;

			if (!userPropertiesDictionary.ContainsKey(propertyName)) {
				userPropertiesDictionary.Add(propertyName, propertyValue);
				isNewProperty = true;
			}
				
			object propertyStoredValue = userPropertiesDictionary[propertyName];

			if (propertyValue != null) {
                if (!propertyValue.Equals(propertyStoredValue) || isNewProperty) {
					if (!propertiesMarkedToSend.Contains(propertyName)) {
						if (ignoreValue == null || !ignoreValue.Equals (propertyValue)) {
							propertiesMarkedToSend.Add(propertyName);
						}
					}
					userPropertiesDictionary[propertyName] = propertyValue;
				}
			}
		}

		public Dictionary<string, string> GetUserPropertiesToSend() {
			if (userPropertiesDictionary.Count > 0) {
				
				// Entries whose stored value is null are left out even if marked.
				return userPropertiesDictionary.Where(entry => propertiesMarkedToSend.Contains(entry.Key) && entry.Value != null).ToDictionary(entry => entry.Key, entry => Convert.ToString(entry.Value));
			}
			return null;
		}

		public void RemoveMarkedProperties() {
			propertiesMarkedToSend.Clear();
		}
	}

	private static GameObject swrveContainer = null;

    public static bool eventsLogAvaible = false;
    public static SWRVE.UserPropertiesBuilder userPropertiesBuilder;

    /// <summary>
    /// The builder is static, so it and its pending marks outlive this component and are shared by
    /// every instance.
    /// </summary>
    protected virtual void Awake()
    {
        DontDestroyOnLoad(gameObject);

        if (userPropertiesBuilder == null)
        {
            userPropertiesBuilder = new SWRVE.UserPropertiesBuilder();
        }
    }

	protected virtual void Start() {

		// Fills the builder with initial values, all marked as new, so the first
		// SendUserAttributes uploads the full set.
		CollectUserProperties ();
    }

    public void OnApplicationQuit() {
		SendEvent ("general.sessionEnd");
    }

    public static void SendCurrencyGiven(string givenCurrency, double currencyAmount, string sourceWhere, int highestCompletedLevel) {
		// The SDK's currency call sends only currency and amount, so a separate named event
		// carries the source and highest completed level as well.
		SwrveComponent.Instance.SDK.CurrencyGiven (givenCurrency, currencyAmount);

		SWRVE.EventBuilder eventTest = new SWRVE.EventBuilder();
		eventTest.AddParam("currency", givenCurrency);
		eventTest.AddParam("amount", currencyAmount);
		eventTest.AddParam("source", sourceWhere);
		eventTest.AddParam("topMission", highestCompletedLevel);

		SendEvent ("economy.currencyGiven", eventTest);
	}

	public static void SendPurchase(string item, string spentCurrency, int costPerItem, int quantity) {
		// Replace changes every occurrence of SHOP_ in the name, not only the prefix; for example
		// SHOP_Sword becomes Shop_Sword.
		if (item.StartsWith ("SHOP_")) {
			item = item.Replace ("SHOP_", "Shop_");
		}
		// Purchases with a zero or negative cost or quantity are not reported.
		if (costPerItem > 0 && quantity > 0) {
			SwrveComponent.Instance.SDK.Purchase (item, spentCurrency, costPerItem, quantity);
		}
	}

	public static void SendEvent(string eventName, SWRVE.EventBuilder eventParameters = null) {

        if (eventParameters != null)
        {
            SwrveComponent.Instance.SDK.NamedEvent(eventName, eventParameters._payload);
        }
        else
        {
            SwrveComponent.Instance.SDK.NamedEvent(eventName, null);
        }
	}

    public static void SendUserAttributes(bool sendIAPProperties = false)
    {
        // Collection runs first so the marked set reflects current game state before it is read.
        CollectUserProperties(sendIAPProperties);

        Dictionary<string, string> userPropertiesToSend = userPropertiesBuilder.GetUserPropertiesToSend();
		if (userPropertiesToSend.Count > 0) {
            SwrveComponent.Instance.SDK.UserUpdate(userPropertiesToSend);

            // Clearing the marks only after UserUpdate means values are resent on the next call if
            // this point is not reached.
            userPropertiesBuilder.RemoveMarkedProperties();
        }
    }

	public static T GetPlatformSpecificResourceAttribute<T>(string resourceUID, string attributeName, T defaultValue) {
		// The suffix is always _Android, so a resource X is looked up as X_Android.
		resourceUID = resourceUID + "_Android";
		return GetResourceAttribute ( resourceUID, attributeName, defaultValue);
	}

	public static T GetResourceAttribute<T>(string resourceUID, string attributeName, T defaultValue) {
		return SwrveComponent.Instance.SDK.ResourceManager.GetResourceAttribute(resourceUID, attributeName, defaultValue);
	}

	/// <summary>
	/// The attribute is read as a comma-separated string and each piece converted with
	/// Convert.ChangeType; for example "1,2,3" with T int gives [1, 2, 3]. An empty string, or any
	/// piece that fails with FormatException, yields defaultValue.
	/// </summary>
	public static T[] GetResourceAttributeArray<T>(string resourceUID, string attributeName, T[] defaultValue) {
		// Similar for arrays
		string resAttr = SwrveComponent.Instance.SDK.ResourceManager.GetResourceAttribute<string>(resourceUID, attributeName, String.Empty);
		if (resAttr.Length == 0) {
			return defaultValue;
		}

		T[] result = defaultValue;
		try {
			string[] splitElements = resAttr.Split(',');
			result = Array.ConvertAll<string,T>(splitElements, val => (T) Convert.ChangeType(val, typeof(T)));
		} catch (FormatException) {
			Debug.LogError("SWRVE parsing error: "+resourceUID+" "+attributeName);
		}
		return result;
	}

	/// <summary>
	/// Recency is the number of hours since the last IAP and Frequency is purchases per hour since
	/// profile creation, treating timestamps as seconds. For example, a 7200-second gap gives
	/// Recency 2.0, and 3 purchases over 36000 seconds give Frequency 0.3. Nothing is set when no
	/// IAP timestamp is recorded.
	/// </summary>
	private static void CollectUserIAPProperties() {
		long lastTimePurchasedIAP = GameData.Instance.getLastIAPTimestamp();
		if (lastTimePurchasedIAP > 0) {
			long systemTimestamp = Utils.getSystemTimestamp();
			float recency = (float) (systemTimestamp - lastTimePurchasedIAP) / (3600f);
			int totalNumberIAPS = GameData.Instance.getTotalNumberOfPurchasedIAPS();
			float frequency = (float)totalNumberIAPS / (((float) (systemTimestamp - GameData.Instance.getProfileCreationTimestamp())) / 3600f);

			userPropertiesBuilder.SetUserPropertiesToSendIfChanged("Frequency", frequency);
			userPropertiesBuilder.SetUserPropertiesToSendIfChanged("Recency", recency);
		}
	}

	public static void CollectUserProperties(bool collectIAPProperties = false) {

        userPropertiesBuilder.SetUserPropertiesToSendIfChanged("currentSC", GameData.Instance.getCoins());
        userPropertiesBuilder.SetUserPropertiesToSendIfChanged("currentHC", GameData.Instance.getGems());
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged("currentCrystals", GameData.Instance.getCrystals());
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged("spentSC", GameData.Instance.getSpendCoins());
        userPropertiesBuilder.SetUserPropertiesToSendIfChanged("spentHC", GameData.Instance.getSpendGems());		
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged("spentCrystals", GameData.Instance.getSpendCrystals());		

		userPropertiesBuilder.SetUserPropertiesToSendIfChanged("playerLevel", GameData.Instance.getPlayerLevel());
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged("isLowend", "false");
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged("totalKills", GameData.Instance.getTotalKillCount());
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged("totalDeaths", GameData.Instance.getTotalDeaths());
        userPropertiesBuilder.SetUserPropertiesToSendIfChanged("totalStars", GameData.Instance.getStarsCount());
		// The stored value is one more than the highest completed level.
		userPropertiesBuilder.SetUserPropertiesToSendIfChanged("topMission", GameData.Instance.getHighestCompletedLevel() + 1);
        userPropertiesBuilder.SetUserPropertiesToSendIfChanged("swim_account_id", GameData.Instance.GetLastValidSWIMAccountID());

		// Attribution fields are recorded only once conversion data exists. The ad group, ad set
		// and ID fields are added only when is_fb is "true", compared without regard to case.
		if(SelroVex.AppsFlyerIntegration.conversionData != null) {
			SelroVex.AppsFlyerIntegration.ConversionData gcdObject = SelroVex.AppsFlyerIntegration.conversionData;
			userPropertiesBuilder.SetUserPropertiesToSendIfChanged("af_is_first_launch", gcdObject.is_first_launch);
			userPropertiesBuilder.SetUserPropertiesToSendIfChanged("af_af_status", gcdObject.af_status);
			userPropertiesBuilder.SetUserPropertiesToSendIfChanged("af_agency", gcdObject.agency);
			userPropertiesBuilder.SetUserPropertiesToSendIfChanged("af_media_source", gcdObject.media_source);
			userPropertiesBuilder.SetUserPropertiesToSendIfChanged("af_campaign", gcdObject.campaign);
			userPropertiesBuilder.SetUserPropertiesToSendIfChanged("af_is_fb", gcdObject.is_fb);

			if (!String.IsNullOrEmpty(gcdObject.is_fb) && gcdObject.is_fb.ToLower() == "true") {
				userPropertiesBuilder.SetUserPropertiesToSendIfChanged("af_adgroup", gcdObject.adgroup);
				userPropertiesBuilder.SetUserPropertiesToSendIfChanged("af_adgroup_id", gcdObject.adgroup_id);
				userPropertiesBuilder.SetUserPropertiesToSendIfChanged("af_campaign_id", gcdObject.campaign_id);
				userPropertiesBuilder.SetUserPropertiesToSendIfChanged("af_adset", gcdObject.adset);
				userPropertiesBuilder.SetUserPropertiesToSendIfChanged("af_adset_id", gcdObject.adset_id);
				userPropertiesBuilder.SetUserPropertiesToSendIfChanged("af_ad_id", gcdObject.ad_id);
			}
		}

		// Hardware info collection

        userPropertiesBuilder.SetUserPropertiesToSendIfChanged("device_ram", SystemInfo.systemMemorySize);
        // Converts hertz to megahertz; for example 2,400,000,000 Hz becomes 2400.
        userPropertiesBuilder.SetUserPropertiesToSendIfChanged("device_cpu_freq", CPUInfo.Info.CPUFreqHz / 1000000d);
        userPropertiesBuilder.SetUserPropertiesToSendIfChanged("device_cpu_cores", CPUInfo.Info.CPUCount);

		if (collectIAPProperties) {
			CollectUserIAPProperties ();
		}
	}

	public static void SendIAPEvent(int quantity, string productID, float productCost, string currency, string receipt, string receiptSignature, string transactionID, IapRewards reward)
    {
        SwrveComponent.Instance.SDK.IapGooglePlay(productID, productCost, currency, receipt, receiptSignature, reward);
	}

    public static void Destroy()
    {
        SwrveComponent.Instance.OnDestroy();
    }

}
