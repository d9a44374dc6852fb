// Stand-in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api; the enums and the
// IAdLoaderClient interface are vendored in src/GoogleMobileAds). No ad network: an ad loads at
// once, Show opens it and closes it straight away, and a rewarded video grants its reward.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            Debug.Log("GoogleMobileAds stand-in: initialised");
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    public class Reward : EventArgs
    {
    }

    public class InterstitialAd
    {
        private bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public InterstitialAd(string adUnitId) { }

        /// <summary>
        /// Loading succeeds at once and raises OnAdLoaded within the call, whereas the real plugin
        /// loads over the network and may raise OnAdFailedToLoad later.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("GoogleMobileAds stand-in: interstitial shown and closed");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy() { loaded = false; }
    }

    public class RewardBasedVideoAd
    {
        // The SDK's singleton: a new run of the program (Engine.Reset) has a new one, with no handlers.
        public static RewardBasedVideoAd Instance { get; private set; } = new RewardBasedVideoAd();

        static RewardBasedVideoAd() { UnityEngine.StandIn.Engine.OnReset += () => Instance = new RewardBasedVideoAd(); }

        private bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        private RewardBasedVideoAd() { }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return loaded; }

        /// <summary>
        /// A loaded ad raises every event within this call and always grants the reward, whereas
        /// with the real plugin the reward and close come only as the user watches and dismisses.
        /// </summary>
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("GoogleMobileAds stand-in: rewarded video shown, rewarded and closed");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
