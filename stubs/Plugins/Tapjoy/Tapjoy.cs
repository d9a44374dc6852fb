// Stand-in for the Tapjoy Unity plugin (TapjoyUnity): connected from the start, as the plug-in
// connects itself when the app starts, and a reconnect succeeds at once; a placement's content is
// ready as soon as it is requested, showing it opens and dismisses it straight away, and the
// offerwall currency balance is always 0 (nothing was earned).
using UnityEngine;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public delegate void OnGetCurrencyBalanceResponseHandler(string currencyName, int balance);
        public static event OnGetCurrencyBalanceResponseHandler OnGetCurrencyBalanceResponse;

        public const string CurrencyName = "Coins";

        public static bool IsConnected { get; private set; } = true;

        // A new run of the program (Engine.Reset) starts connected, with no handlers.
        static Tapjoy()
        {
            UnityEngine.StandIn.Engine.OnReset += () => { IsConnected = true; OnGetCurrencyBalanceResponse = null; TJPlacement.ClearHandlers(); };
        }

        public static void Connect()
        {
            IsConnected = true;
            Debug.Log("Tapjoy stand-in: connected");
        }

        public static void SetUserID(string userId)
        {
            Debug.Log("Tapjoy stand-in: user " + userId);
        }

        public static void GetCurrencyBalance()
        {
            OnGetCurrencyBalanceResponse?.Invoke(CurrencyName, 0);
        }
    }

    public class TJPlacement
    {
        public delegate void OnContentHandler(TJPlacement placement);
        public static event OnContentHandler OnContentReady;
        public static event OnContentHandler OnContentShow;
        public static event OnContentHandler OnContentDismiss;

        private readonly string name;
        private bool ready;

        private TJPlacement(string name) { this.name = name; }

        internal static void ClearHandlers() { OnContentReady = null; OnContentShow = null; OnContentDismiss = null; }

        public static TJPlacement CreatePlacement(string placementName) { return new TJPlacement(placementName); }

        public string GetName() { return name; }

        public bool IsContentReady() { return ready; }

        public void RequestContent()
        {
            ready = true;
            OnContentReady?.Invoke(this);
        }

        public void ShowContent()
        {
            if (!ready) return;
            ready = false;
            Debug.Log("Tapjoy stand-in: " + name + " shown and dismissed");
            OnContentShow?.Invoke(this);
            OnContentDismiss?.Invoke(this);
        }
    }
}
