/*
 * Starts the AppsFlyer SDK once per run and keeps this GameObject alive across scene loads. It
 * passes the SDK the GameObject name and callback method names as strings, which match the public
 * methods below. Conversion data arriving in didReceiveConversionData is parsed with JsonUtility
 * into a static ConversionData that the conversionData property returns. Static helpers send named
 * events and purchases. An app-launch event goes out two seconds after start, and two console
 * commands send test events.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace SelroVex
{
	public class AppsFlyerIntegration : MonoBehaviour
	{
		[SerializeField]
		private string DevKey = string.Empty;
	
		[SerializeField]
		private string IOSAppID = string.Empty;
	
		[SerializeField]
		private string AndroidPackageName = string.Empty;

        #region Data confidence	
		private static ConversionData conversionDataObject;
		
		public class ConversionData
		{
			public const string ORGANIC = "Organic";
			public const string NON_ORGANIC = "Non-organic";
			public const string ERROR = "Error";
		
			public string is_first_launch;
			public string agency;
			public string media_source;
			public string campaign;
			public string af_status = ORGANIC;
		
			public string is_fb = "false";
			public string adgroup = "empty";
			public string adgroup_id = "empty";
			public string campaign_id = "empty";
			public string adset = "empty";
			public string adset_id = "empty";
			public string ad_id = "empty";
			
			/// <summary>
			/// For a non-organic status with is_fb not "true": agency "ads" and campaign "spring"
			/// give "ads.spring"; with no agency it gives the campaign alone, and with neither it
			/// gives Non-organic. An is_fb of "true" gives "fb" under any status, and every other
			/// case gives Organic.
			/// </summary>
			public string referrer_id
			{
				get
				{
					//------Grabbing the referrer id -----------//
				
					if (af_status == NON_ORGANIC && is_fb != "true")
					{
						if (!string.IsNullOrEmpty(agency))
						{
							return String.Format("{0}.{1}", agency, campaign);
						}
						else if (!string.IsNullOrEmpty(campaign))
						{
							return campaign;
						}
						
						return NON_ORGANIC;
					}
		
					if (is_fb == "true")
					{
						return "fb";
					}
		
					return ORGANIC;
				}
			}
		}
		#endregion
	

		/// <summary>
		/// Static, so a later instance of this component skips the whole setup in Start.
		/// </summary>
		private static bool IsInitialized = false;

		// Use this for initialization
		private void Start()
		{
			if(!IsInitialized)
			{
				IsInitialized = true;
				DontDestroyOnLoad(gameObject);
			
				AppsFlyer.setAppsFlyerKey(DevKey);
				AppsFlyer.setAppID(AndroidPackageName);
			
				AppsFlyer.init(DevKey, "AppsFlyerIntegration");
				AppsFlyer.loadConversionData("AppsFlyerIntegration");
			
				AppsFlyer.createValidateInAppListener("AppsFlyerIntegration", "didFinishValidateReceipt", "didFinishValidateReceiptWithError");
			
				// Invoke calls TrackAppLaunch by name on this object after 2 seconds.
				Invoke("TrackAppLaunch", 2f);
			
				ConsoleCommandManager.RegisterConsoleCommand("appsflyerevent", DebugAppsFlyerEvent, "Sends debug apps flyer event");
				ConsoleCommandManager.RegisterConsoleCommand("appsflyerpurchase", DebugAppsFlyerPurchaseEvent, "Sends debug apps flyer purchase event");
			}
		}
	
		private void TrackAppLaunch()
		{
			TrackEvent("AppLaunch");
		}
	
		private void DebugAppsFlyerEvent(string command)
		{
			TrackEvent("test_event");
		}
	
		private void DebugAppsFlyerPurchaseEvent(string command)
		{
			TrackPurchase("com.fennoren.outerpioneer.test", "purchase", 1.99m, "usd");
		}
		
		#region Unity Load Conversion Data
		public void didReceiveConversionData(string data)
		{
			conversionDataObject = JsonUtility.FromJson<ConversionData>(data);
		}
		
		/// <summary>
		/// Null until the SDK has delivered conversion data to didReceiveConversionData.
		/// </summary>
		public static ConversionData conversionData
		{
			get
			{
				return conversionDataObject;
			}
		}
	
		public void didReceiveConversionDataWithError(string error)
		{
		}
		#endregion
	
		public void didFinishValidateReceipt(string validateResult)
		{
	
		}
	
		public void didFinishValidateReceiptWithError(string error)
		{
	
		}
	
		public void onAppOpenAttribution(string validateResult)
		{
	
		}
	
	
		public void onAppOpenAttributionFailure(string error)
		{
	
		}
	
		public void onInAppBillingSuccess()
		{
	
		}
	
		public void onInAppBillingFailure(string error)
		{
	
		}
	
		public static void TrackEvent(string eventName)
		{
			AppsFlyer.trackRichEvent(eventName, new Dictionary<string,string>());
		}
	
		public static void TrackPurchaseWithValidationAndroid(string signature, string purchaseData, decimal revenue, string currency)
		{
			AppsFlyer.validateReceipt(
				"YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY",
				purchaseData, signature, String.Format("{0:0.00}", revenue), currency, null);
		
		}
	
		/// <summary>
		/// Revenue is sent with two decimals, so 1.5m becomes "1.50"; all four values go as strings
		/// in one af_purchase event.
		/// </summary>
		public static void TrackPurchase(string contentID, string contentType, decimal revenue, string currency)
		{
			AppsFlyer.trackRichEvent( "af_purchase", 
				new Dictionary<string,string>
				{
					{ "af_content_id", contentID },
					{ "af_content_type", contentType },
					{ "af_revenue", String.Format("{0:0.00}", revenue) },
					{ "af_currency", currency }
				});
		}
	}
}
