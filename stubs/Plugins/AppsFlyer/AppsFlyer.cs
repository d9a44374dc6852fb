// Stand-in for the AppsFlyer Unity plugin (attribution and event tracking). No network: every call
// is logged; no conversion data ever arrives.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    private static void Record(string call)
    {
        Debug.Log("AppsFlyer stand-in: " + call);
    }

    public static void setAppsFlyerKey(string key) { Record("setAppsFlyerKey"); }

    public static void setAppID(string appId) { Record("setAppID " + appId); }

    public static void init(string devKey, string callbackObject) { Record("init " + callbackObject); }

    public static void loadConversionData(string callbackObject) { Record("loadConversionData " + callbackObject); }

    public static void createValidateInAppListener(string callbackObject, string validateMethod, string errorMethod)
    {
        Record("createValidateInAppListener " + callbackObject);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        // Only logged; the real plugin sends the event to AppsFlyer.
        Record("trackRichEvent " + eventName + (eventValues == null || eventValues.Count == 0 ? "" : " " + string.Join(", ", eventValues)));
    }

    /// <summary>
    /// No validation runs and no listener is ever called back.
    /// </summary>
    public static void validateReceipt(string publicKey, string purchaseData, string signature, string price, string currency, Dictionary<string, string> extraParams)
    {
        Record("validateReceipt " + price + " " + currency);
    }
}
