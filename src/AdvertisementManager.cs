/*
 * Keeps one persistent Unity object that loads and shows Google Mobile Ads interstitials and
 * rewarded videos, runs a Tapjoy offerwall placement, and pauses game time and audio while an ad
 * is on screen. The SDK callbacks only set static flags. Update, running each frame, turns those
 * flags into work: resuming the game, passing results to the caller's callback, destroying closed
 * or failed interstitials, requesting replacements and retrying rewarded loads. Callers first ask
 * HasInterstitial or HasRewardedVideo, then call ShowInterstitial or ShowRewardedVideo with a
 * callback that later learns whether the ad completed. Enabling waits until the device is online,
 * ad loads are skipped while allocated memory is above a fixed threshold, and SWRVE resources,
 * read once, set the rewarded cap and choose test or production Android unit IDs.
 */
using GoogleMobileAds.Api;
using System;
using System.Collections.Generic;
using System.Collections;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Profiling;
using UnityEngine.SceneManagement;
using SelroVex;


/// <summary>
/// Most ad state is static and shared, yet only the first instance to wake survives; Instance
/// returns it, and the Tapjoy helpers and delayed string invokes all run through it.
/// </summary>
public class AdvertisementManager : MonoBehaviour
{
    private const string videoFinished = "CLOSE_FINISHED";
    private const string videoAborted = "CLOSE_ABORTED";
    private const string videoError = "ERROR";
    
    private static AdvertisementManager instance;
    /// <summary>
    /// Null means no interstitial is held; Update requests a new one when it is null and its other
    /// load conditions hold, so clearing it is how a reload is triggered.
    /// </summary>
    private static InterstitialAd interstitialAd;
    /// <summary>
    /// Set to the SDK's shared RewardBasedVideoAd.Instance in InternalEnable and null until then,
    /// which HasRewardedVideo and the connectivity handler check for.
    /// </summary>
    private static RewardBasedVideoAd rewardBasedVideo;
  
    public static AdvertisementManager Instance
    {
        get { return instance; }
    }
    
    /// <summary>
    /// Debug-mode state: the texture is loaded from Resources in Update, debugAdResult keeps the
    /// caller's callback and debugAdText labels which kind of ad was requested.
    /// </summary>
    private Texture2D debugAdTexture;
    private bool showDebugAd;
    private Action<bool> debugAdResult;
    private float debugAdFade;
    private string debugAdText = string.Empty;
   
    
    /// <summary>
    /// When true, both Show methods skip the SDK, count the view and show the debug ad instead, and
    /// both Has methods report an ad whenever the connection check passes.
    /// </summary>
    public static bool DebugAdMode;

    public static bool InterstitialSystemActive = true;

    /// <summary>
    /// Session cap checked by HasRewardedVideo; Update overwrites it once from SWRVE resources,
    /// where the default is also 20.
    /// </summary>
    public static int RewardedFreqCapOverall = 20;

    /// <summary>
    /// Each holds a caller's callback between Show and the close that Update handles; a non-null
    /// rewarded callback also marks a rewarded video as in progress for the connectivity handler.
    /// </summary>
    private Action<bool> showRewardVideoResult;
    private Action<bool> showInterstitialResult;

    public static int NumberOfInterstitialsShownThisSession;
    public static int NumberOfRewardedVideosShownThisSession;

    [Header("Ad request settings")]
    public bool requestInterstitial = true;
    public bool requestRewardedVideo = true;

    /// <summary>
    /// Set when a rewarded video should be reloaded at once; Update clears it and loads only when
    /// the memory guard passes, so otherwise it stays pending.
    /// </summary>
    private static bool forceLoadRewardedVideo = false;
    /// <summary>
    /// Result of the current rewarded video: null until the reward or close handler runs, and
    /// whichever runs first fixes it (true from reward, false from close); Update resets it after
    /// delivery.
    /// </summary>
    private static bool? rewardVideoResultToPass = null;

    /// <summary>
    /// Set by the rewarded close handler so Update delivers the result only after the ad is closed,
    /// not when the reward alone arrives.
    /// </summary>
    private static bool adWasClosed = false;

    /// <summary>
    /// Set when OnEnable found no network; the connectivity handler then runs InternalEnable and
    /// InternalStart once the device is back online.
    /// </summary>
    private static bool NeedInternalEnableWhenOnline = false;
    /// <summary>
    /// Static, so destroyed duplicates share it; true once the rewarded handlers and
    /// rewardBasedVideo have been set up.
    /// </summary>
    private static bool WasEnabled = false;

    /// <summary>
    /// Values saved by SuspendGame and restored by ResumeGame; isSuspended makes a second suspend a
    /// no-op so these keep the values from before the ad.
    /// </summary>
    private static float previousTimeScale;
    private static bool previousAudioState;
    private static bool isSuspended = false;
    /// <summary>
    /// Close handlers set this instead of resuming directly, and Update calls ResumeGame on its
    /// next frame.
    /// </summary>
    private static bool resumeActionQueued;

    /// <summary>
    /// Flags raised by SDK callbacks and consumed by Update: a rewarded load failure schedules a
    /// retry, an interstitial close destroys the ad and reports, and an interstitial load failure
    /// releases it after a delay.
    /// </summary>
    private static bool loadRewardedAfterTwoSeconds = false;
    private static bool interstitialJustClosed;
    private static bool interstitialFailedToLoad;

    /// <summary>
    /// Returns whether the device is online; Awake installs a default when none was assigned, and
    /// the Has methods and LogAdvertisementSystemState call it without a null check, so they need
    /// Awake to have run.
    /// </summary>
    public static Func<bool> ConnectionCheckDelegate;
    /// <summary>
    /// Optional hooks: the analytics action runs when a rewarded video closes without a reward, and
    /// the flow actions run at the end of SuspendGame and ResumeGame.
    /// </summary>
    public static Action SendVideoCancelledAnalyticsEvent;
    public static Action GameFlowSuspend;
    public static Action GameFlowResume;

    /// <summary>
    /// When true, HasInterstitial reports no interstitial even if one is loaded.
    /// </summary>
    public static bool RemoveInterstitials = false;

    public static bool useTestAdsEnviro;
    /// <summary>
    /// Connection state seen on the previous frame; Update compares against it to detect a change.
    /// </summary>
    private static bool lastOnlineState;

    public const string TestIOSAppId = "YOUR_TEST_IOS_APP_ID";
    public const string TestIOSRewardedUnitID = "YOUR_TEST_IOS_REWARDED_UNIT_ID";
    public const string TestIOSInterstitialUnitID = "YOUR_TEST_IOS_INTERSTITIAL_UNIT_ID";
    public const string TestAndAppId = "YOUR_TEST_ANDROID_APP_ID";
    public const string TestAndRewardedUnitID = "YOUR_TEST_ANDROID_REWARDED_UNIT_ID";
    public const string TestAndInterstitialUnitID = "YOUR_TEST_ANDROID_INTERSTITIAL_UNIT_ID";
    public const string ProdIOSAppId = "YOUR_IOS_APP_ID";
    public const string ProdAndAppId = "YOUR_ANDROID_APP_ID";
    public const string ProdAndRewardedUnitID = "YOUR_ANDROID_REWARDED_UNIT_ID";
    public const string ProdAndInterstitialUnitID = "YOUR_ANDROID_INTERSTITIAL_UNIT_ID";
    public static string TestDeviceId;

    private static void LogInternal(string logMessage)
    {
    }

    /// <summary>
    /// The first instance becomes the singleton and survives scene loads; a later duplicate sets
    /// dontCallDisable and destroys itself at once so its OnDisable cannot clear the shared
    /// WasEnabled, and it returns before the connection check and scene subscription.
    /// </summary>
    private void Awake()
    {
        LogInternal("ADManager Awake");
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);

            MobileAdsInitialize();
        }
        else if (instance != this)
        {
            LogInternal("ADManager: Destroying ADS Manager" + gameObject.GetInstanceID() + " because " + instance.gameObject.GetInstanceID() + " already exist");
            
            dontCallDisable = true;
            DestroyImmediate(gameObject);
            return;
        }
        // Installed only if the game did not assign its own check before this Awake.
        if (ConnectionCheckDelegate == null)
        {
            ConnectionCheckDelegate = () => InternetConnectionManager.Instance.isConnected();
        }
        // Seeding the last state here keeps the first Update from treating the startup state as a
        // change.
        lastOnlineState = ConnectionCheckDelegate.Invoke();

        // Each scene load decides whether SuspendGame may change Time.timeScale.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// Static initializers run in declaration order, so these are assigned before the iOS fields
    /// below copy them.
    /// </summary>
    public static string ProdIOSRewardedUnitID = "YOUR_IOS_REWARDED_UNIT_ID";
    public static string ProdIOSInterstitialUnitID = "YOUR_IOS_INTERSTITIAL_UNIT_ID";

    public static string IOSRewardedUnitID = ProdIOSRewardedUnitID;
    public static string IOSInterstitialUnitID = ProdIOSInterstitialUnitID;
    public static string IOSAppId = ProdIOSAppId;
    /// <summary>
    /// Android IDs start on the production values; Update swaps all three to the test constants
    /// when the SWRVE debug flag is set.
    /// </summary>
    public static string AndroidRewardedUnitID = ProdAndRewardedUnitID;
    public static string AndroidInterstitialUnitID = ProdAndInterstitialUnitID;
    public static string AndroidAppId = ProdAndAppId;

    // Use this for initialization
    public void MobileAdsInitialize()
    {
        // Uses the test Android app ID in debug mode, otherwise the current AndroidAppId; this
        // runs from Awake, before Update can switch AndroidAppId from SWRVE, so that switch only
        // changes the unit IDs used by later loads.
        string mainAppId = string.Empty;

        if (DebugAdMode == true)
        {
            LogInternal("ADManager: Initializing Test Enviro MobileAds on Android");
            mainAppId = TestAndAppId;
        }
        else
        {
            LogInternal("ADManager: Initializing MobileAds on Android");
            mainAppId = AndroidAppId;
        }

        MobileAds.Initialize(mainAppId);
    }

    /// <summary>
    /// Runs from Update when the connection state flips. Going offline does nothing; going online
    /// with no rewarded video in progress completes a deferred enable, forces a rewarded reload if
    /// none is loaded, clears the interstitial so Update requests a fresh one, and reconnects
    /// Tapjoy. Exceptions are caught and logged so they do not escape into Update.
    /// </summary>
    public void NetworkNotifierOnOnConnectivityChanged(bool online)
    {
        try
        {
            // Unity's overloaded null comparison is true for a destroyed object, so this stops the
            // handler from touching a destroyed manager.
            if (this != null && gameObject != null)
            {
                if (online && showRewardVideoResult == null) // to safe disruption of video watching provide
                {
                    // Unity's reachability is checked as well, so both it and the delegate must
                    // report online before enabling.
                    if (NeedInternalEnableWhenOnline && Application.internetReachability != NetworkReachability.NotReachable)
                    {
                        LogInternal("ADManager: Internet comes back, triggering ads ...");
                        NeedInternalEnableWhenOnline = false;
                        InternalEnable();
                        InternalStart();
                    }

                    if (rewardBasedVideo != null && rewardBasedVideo.IsLoaded() == false)
                    {
                        forceLoadRewardedVideo = true;
                        LogInternal("ADManager: Forcing reward based video to load, triggered by network change to online state.");
                    }

                    // Clearing the reference makes Update request a new interstitial, since it
                    // loads when the field is null and the device is online.
                    interstitialAd = null;

                    LogInternal("ADManager: Connecting back with TapJoy");
                    // Reconnect to TJ in case of death
                    if (!Tapjoy.IsConnected)
                    {
                        Tapjoy.Connect();
                    }
                }
            }
        }
        catch (Exception E)
        {
            LogInternal(E.ToString());
        }
    }


    /// <summary>
    /// Freezes time unless the current scene forbids it, pauses audio and notifies GameFlowSuspend.
    /// The isSuspended check keeps a nested call from saving already paused values, e.g. timeScale
    /// 0 instead of 1.
    /// </summary>
    private void SuspendGame()
    {
        if (isSuspended)
        {
            return;
        }

        if (!DontManipulateTimeScale)
        {
            previousTimeScale = Time.timeScale;
            Time.timeScale = 0;
        }

        previousAudioState = AudioListener.pause;
        AudioListener.pause = true;
        isSuspended = true;

        GameFlowSuspend?.Invoke();
    }

    /// <summary>
    /// Restores the saved time scale and audio pause state and clears isSuspended; it does not
    /// check isSuspended, so a second call restores the same saved values again.
    /// </summary>
    private void ResumeGame()
    {
        // if nested invoke, take care to restore target values not injected ones - set to non zero
        if (!DontManipulateTimeScale)
            Time.timeScale = previousTimeScale;

        AudioListener.pause = previousAudioState;
        isSuspended = false;

        GameFlowResume?.Invoke();
    }

    /// <summary>
    /// Called by name through MonoBehaviour.Invoke, so renaming it breaks those string calls
    /// without a compile error; the balance arrives later through Tapjoy's
    /// OnGetCurrencyBalanceResponse.
    /// </summary>
    private void TJGetCurrencyBalance()
    {
        LogInternal("ADManager TJGetCurrencyBalance() called");
        Tapjoy.GetCurrencyBalance();
    }
    public static readonly string TapJoyRewardedVideo = "spacepioneer_rewardedvideo_android";
    /// <summary>
    /// Offerwall placement name that GetTapJoyOfferWall passes to TapJoyObject.
    /// </summary>
    public static readonly string TapJoyOfferwall = "spacepioneer_offerwall_android";

    /// <summary>
    /// Created once by GetTapJoyOfferWall and reused after that.
    /// </summary>
    private static TapJoyObject offerwallTJObject;

    /// <summary>
    /// Wraps one Tapjoy placement: it requests content, shows it with a reward and a close
    /// callback, pauses the game while it is on screen and turns balance increases into rewards.
    /// Placement events are static, so every object hears every placement and filters by name.
    /// </summary>
    public class TapJoyObject
    {
        /// <summary>
        /// Only balance changes in this currency name are paid to the rewarding action.
        /// </summary>
        const string VirtualCurrencyName = "Coins";
        /// <summary>
        /// Shared by all objects: the first object that finds an ID source sets the user ID and
        /// subscribes to balance responses.
        /// </summary>
        private static bool isInitialized = false;
        /// <summary>
        /// Last known balance for each currency name, used to work out how much a new response
        /// adds.
        /// </summary>
        static Dictionary<string, int> currencyBalance = new Dictionary<string, int>();

        private string placementID;
        private bool autoRefillContent;
        private TJPlacement placement;
        private string status = "";
        private Action<int> currentRewardingAction;
        private Action currentClosingAction;

        /// <summary>
        /// When the SWRVE switch is off, the object is marked initialized and left without a
        /// placement. Otherwise the first object sets the Tapjoy user ID from SWRVE's user ID, or
        /// else from the social SDK account ID with a prefix, subscribes to balance responses and
        /// polls the balance after one second; if neither source exists yet, a later object tries
        /// again.
        /// </summary>
        public TapJoyObject(string placementID, bool autoRefillContent)
        {

            if (!IsEnabledBySWRVE)
            {
                isInitialized = true;
                return;
            }
            if (isInitialized == false)
            {
                LogInternal("ADManager TJ User ID Not set, setting ...");
                if (SwrveComponent.Instance != null && SwrveComponent.Instance.SDK != null &&  SwrveComponent.Instance.SDK.UserId != null)
                {
                    LogInternal("ADManager TJ Set user ID as SWRVE " + SwrveComponent.Instance.SDK.UserId);
                    Tapjoy.SetUserID(SwrveComponent.Instance.SDK.UserId);
                    isInitialized = true;
                }
                else if(Swim.Social.SocialSDK.Instance != null)
                {
                    LogInternal("ADManager TJ Set user ID as SWIM " + Swim.Social.SocialSDK.Instance.AccountID);
                    Tapjoy.SetUserID("SWIM" + Swim.Social.SocialSDK.Instance.AccountID);
                    isInitialized = true;
                }

                if (isInitialized)
                {
                    Tapjoy.OnGetCurrencyBalanceResponse += TapjoyOnOnGetCurrencyBalanceResponse;
                    // Invoke needs the method name as a string and runs it on the singleton.
                    Instance.Invoke("TJGetCurrencyBalance", 1);
                }
            }
            LogInternal("ADManager TJ Creating tapjoy object " + (placementID ?? "null"));
            this.placementID = placementID;
            this.autoRefillContent = autoRefillContent;
            // The placement is created before the callbacks are registered because their name
            // checks read it.
            placement = TJPlacement.CreatePlacement(placementID);
            LogInternal("ADManager TJ Created tapjoy object " + (placementID ?? "null") + ", registering callbacks...");
            TJPlacement.OnContentShow += TjPlacementOnOnContentShow;
            TJPlacement.OnContentDismiss += TjPlacementOnOnContentDismiss;
            TJPlacement.OnContentReady += TjPlacementOnOnContentReady;
            LogInternal("ADManager TJ Registered callbacks for " + (placementID ?? "null"));
            status = "Placement Created";
            if (autoRefillContent)
            {
                RefillContent();
            }
        }

        /// <summary>
        /// The reward is the increase over the stored balance: stored 100 and response 150 give a
        /// reward of 50. A currency seen for the first time starts at 0, so its whole balance
        /// counts, e.g. 150. The stored balance is updated for every currency, but only a positive
        /// Coins increase with a rewarding action pending is paid out.
        /// </summary>
        void TapjoyOnOnGetCurrencyBalanceResponse(string currencyName, int balance)
        {
            LogInternal("ADManager TJ TapjoyOnOnGetCurrencyBalanceResponse " + currencyName + " " + balance);
            if (!currencyBalance.ContainsKey(currencyName)) currencyBalance.Add(currencyName, 0);
            var reward = balance - currencyBalance[currencyName];
            currencyBalance[currencyName] = balance;

            LogInternal("ADManager TJ Reward will be " + reward + " " + currencyName);
            LogInternal("ADManager TJ Balance will be " + balance + " " + currencyName);

            if (currencyName == VirtualCurrencyName)
            {
                if (currentRewardingAction != null && reward > 0)
                {
                    // The action is cleared before it runs so it fires once, even if it leads to
                    // another balance query.
                    var currentReward = currentRewardingAction;
                    currentRewardingAction = null;
                    currentReward(reward);
                    LogInternal("ADManager TJ Rewarded with " + reward + " " + currencyName);
                }
            }
            else
            {
                LogInternal("ADManager TJ Not rewarded because given " + currencyName + " != Coins");
            }
        }

        private void TjPlacementOnOnContentReady(TJPlacement placement)
        {
            string eventPlacementName = placement.GetName();
            string ownPlacementName = this.placement.GetName();
            LogInternal("ADManager TJ Content ready check " + eventPlacementName + " == " + ownPlacementName);
            // The double negation is a plain equality check on the names.
            if (!(eventPlacementName != ownPlacementName))
            {
                status = "Content ready";
            }
        }

        /// <summary>
        /// On this placement's dismiss it resumes the game, requests new content when auto refill
        /// is on, runs the one-shot closing action, then polls the balance at 1, 3.5 and 5 seconds
        /// so a reward credited late still reaches the rewarding action.
        /// </summary>
        private void TjPlacementOnOnContentDismiss(TJPlacement placement)
        {
            string eventPlacementName = placement.GetName();
            string ownPlacementName = this.placement.GetName();
            LogInternal("ADManager TJ Content dismiss check " + eventPlacementName + " == " + ownPlacementName);
            if (eventPlacementName != ownPlacementName)
            {
                return;
            }
            status = "Content shown";
            Instance.ResumeGame();
            if (autoRefillContent)
            {
                RefillContent();
            }
            if (currentClosingAction != null)
            {
                currentClosingAction();
                currentClosingAction = null;
            }
            LogInternal("ADManager TJ Content dismissed " + eventPlacementName);
            Instance.Invoke("TJGetCurrencyBalance", 1f);
            Instance.Invoke("TJGetCurrencyBalance", 3.5f);
            Instance.Invoke("TJGetCurrencyBalance", 5f);
        }

        /// <summary>
        /// Suspends the game only for this object's own placement.
        /// </summary>
        private void TjPlacementOnOnContentShow(TJPlacement placement)
        {
            string eventPlacementName = placement.GetName();
            string ownPlacementName = this.placement.GetName();
            LogInternal("ADManager TJ Content show check " + eventPlacementName + " == " + ownPlacementName);
            if (eventPlacementName != ownPlacementName)
            {
                return;
            }
            status = "Showing";
            Instance.SuspendGame();
            LogInternal("ADManager TJ Content showing " + eventPlacementName);
        }

        /// <summary>
        /// Returns false without storing anything when the switch is off or no content is ready;
        /// otherwise it stores both callbacks, replacing earlier ones, and shows. The results come
        /// later through the dismiss and balance handlers.
        /// </summary>
        public bool Show(Action<int> rewardingAction, Action closingAction)
        {
            if (!IsEnabledBySWRVE)
            {
                return false;
            }
            if (!IsContentAvailableToShow())
            {
                return false;
            }
            currentRewardingAction = rewardingAction;
            currentClosingAction = closingAction;
            status = "Begin to show";
            placement.ShowContent();
            return true;
        }

        /// <summary>
        /// Readiness after this request is reported through OnContentReady and IsContentReady.
        /// </summary>
        public void RefillContent()
        {
            if (!IsEnabledBySWRVE)
            {
                return;
            }
            status = "Refill requested";
            placement.RequestContent();
        }

        /// <summary>
        /// Ready only when the switch is on, Tapjoy is connected and the placement reports content.
        /// </summary>
        public bool IsContentAvailableToShow()
        {
            if (!IsEnabledBySWRVE)
            {
                return false;
            }
            if (!Instance.IsTapJoyConnected())
            {
                return false;
            }
            return placement.IsContentReady();
        }

        public string PlacementID => placementID;

        public string Status => status;

        /// <summary>
        /// Read on each access, so a change in the SWRVE resources takes effect on the next call.
        /// </summary>
        private bool IsEnabledBySWRVE => SWRVE.GetPlatformSpecificResourceAttribute("AdsOfferwall", "MenuActive", true);
    }

    /// <summary>
    /// In the scene named MainMenu, SuspendGame and ResumeGame leave Time.timeScale alone; in every
    /// other scene they freeze and restore it.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "MainMenu")
        {
            DontManipulateTimeScale = true;

        }
        else
        {
            DontManipulateTimeScale = false;
        }

    }

    /// <summary>
    /// Start runs after OnEnable, so the first rewarded load happens here only if OnEnable could
    /// enable; otherwise the connectivity handler starts it later.
    /// </summary>
    void Start()
    {
        if (!WasEnabled)
        {
            return;
        }

        InternalStart();
    }

    /// <summary>
    /// Clears any pending forced load before loading so Update does not send a second request;
    /// debug mode loads nothing.
    /// </summary>
    private void InternalStart()
    {
        LogInternal("ADManager Start");

        if (DebugAdMode) return;
        forceLoadRewardedVideo = false;
        GetAndLoadRewardedVideo();
    }

    /// <summary>
    /// Enabling needs network reachability; without it the work waits for the connectivity handler.
    /// </summary>
    void OnEnable()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            InternalEnable();
        }
        else
        {
            NeedInternalEnableWhenOnline = true;
        }
    }

    /// <summary>
    /// Set only on a duplicate being destroyed, so its OnDisable leaves the shared enable state
    /// alone.
    /// </summary>
    private bool dontCallDisable = false;
    private const int oneMegabyte = 1024 * 1024;
    /// <summary>
    /// Ad loads stop at 220 * 1024 * 1024 = 230,686,720 bytes of allocated memory.
    /// </summary>
    private const int maxMemoryThresholdToLoadAds = 220 * oneMegabyte;
    /// <summary>
    /// Limits the low memory warning to one log each time the threshold is crossed.
    /// </summary>
    private static bool isMemoryWarningOn = false;
    /// <summary>
    /// Makes the SWRVE settings block in Update run once per instance.
    /// </summary>
    private bool wasResourcesLoaded = false;
    /// <summary>
    /// The reward video object is a shared SDK singleton, so handlers are attached once for the
    /// life of this static flag, even when enabling repeats after OnDisable.
    /// </summary>
    private static bool rewardedVideoHandlersWereSet;

    /// <summary>
    /// Returns at once if already enabled.
    /// </summary>
    private void InternalEnable()
    {

        if (WasEnabled)
        {
            return;
        }

        LogInternal("ADManager OnEnable " + gameObject.GetInstanceID());

        rewardBasedVideo = RewardBasedVideoAd.Instance;

        if (rewardedVideoHandlersWereSet == false)
        {
            // Called when an ad request has successfully loaded.
            RewardBasedVideoAd.Instance.OnAdLoaded += HandleRewardBasedVideoLoaded;

            // Called when an ad request failed to load.
            RewardBasedVideoAd.Instance.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            // Called when an ad is shown.
            RewardBasedVideoAd.Instance.OnAdOpening += HandleRewardBasedVideoOpened;
            // Called when the ad starts to play.
            RewardBasedVideoAd.Instance.OnAdStarted += HandleRewardBasedVideoStarted;
            // Called when the user should be rewarded for watching a video.
            RewardBasedVideoAd.Instance.OnAdRewarded += HandleRewardBasedVideoRewarded;
            // Called when the ad is closed.
            RewardBasedVideoAd.Instance.OnAdClosed += HandleRewardBasedVideoClosed;
            // Called when the ad click caused the user to leave the application.
            RewardBasedVideoAd.Instance.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

            rewardedVideoHandlersWereSet = true;
        }

        WasEnabled = true;
    }

    /// <summary>
    /// Clears WasEnabled so a later OnEnable runs InternalEnable again; handlers stay attached,
    /// which matches the one-time attach in InternalEnable.
    /// </summary>
    void OnDisable()
    {
        if (!WasEnabled || dontCallDisable)
        {
            return;
        }

        LogInternal("ADManager OnDisable " + gameObject.GetInstanceID());
        WasEnabled = false;
    }

    // This is only used for debug ad and does not correspond with actual google mobile ads api.
    private void GenerateDebugAd()
    {
    }

    private void HandleRewardBasedVideoLeftApplication(object sender, EventArgs e)
    {
        // Crash here on some devices, provide logs
        LogInternal("ADManager HandleRewardBasedVideoLeftApplication");
    }

    private void HandleRewardBasedVideoStarted(object sender, EventArgs e)
    {
        LogInternal("ADManager HandleRewardBasedVideoStarted");
    }

    private void HandleRewardBasedVideoOpened(object sender, EventArgs e)
    {
        // Crash here on some devices, provide logs
        LogInternal("ADManager HandleRewardBasedVideoOpened");

        // Reports a rewarded view to the analytics integration when the video opens.
        AppsFlyerIntegration.TrackEvent("ad_view_reward");
    }

    private void HandleRewardBasedVideoLoaded(object sender, EventArgs e)
    {
        LogInternal("ADManager HandleRewardBasedVideoLoaded");
    }

    /// <summary>
    /// Queues a resume and marks the close for Update. If no reward arrived first the result
    /// becomes false, and a reward event after the close no longer changes it. A reload is forced
    /// for the next video.
    /// </summary>
    private void HandleRewardBasedVideoClosed(object sender, EventArgs e)
    {
        resumeActionQueued = true;

        // Crash here on some devices, provide logs. Suspicious trace: O_ADEnumerator , Enabled -- we should try to avoid any callback not corresponding with lifecycle of game object.
        LogInternal("ADManager HandleRewardBasedVideoClosed");

        if (rewardVideoResultToPass == null)
        {
            rewardVideoResultToPass = false;
        }
        adWasClosed = true;
        forceLoadRewardedVideo = true;
    }

    /// <summary>
    /// Counts toward the session cap only when the reward is the first outcome recorded for this
    /// video.
    /// </summary>
    private void HandleRewardBasedVideoRewarded(object sender, Reward e)
    {
        LogInternal("ADManager HandleRewardBasedVideoRewarded");
        if (rewardVideoResultToPass == null)
        {

            rewardVideoResultToPass = true;
            NumberOfRewardedVideosShownThisSession++;
        }
    }

    /// <summary>
    /// Runs the work the SDK callbacks defer, in order: connectivity change, queued resume and
    /// delayed rewarded retry, then, outside debug mode, interstitial close and failure handling,
    /// new loads, rewarded result delivery, Tapjoy offerwall creation and the one-time SWRVE
    /// settings.
    /// </summary>
    void Update()
    {
        // A missing delegate counts as offline, which also stops interstitial loading below.
        bool onlineNow = ConnectionCheckDelegate == null ? false : ConnectionCheckDelegate.Invoke();
        if (lastOnlineState != onlineNow)
        {
            LogInternal("ADManager Connection state changed: " + onlineNow);
            NetworkNotifierOnOnConnectivityChanged(onlineNow);
        }
        lastOnlineState = onlineNow;

        if (resumeActionQueued)
        {
            resumeActionQueued = false;
            ResumeGame();
            LogInternal("AdManager resumed game " + gameObject.GetInstanceID());
        }

        if (loadRewardedAfterTwoSeconds)
        {
            LogInternal("AdManager load rewared video delayed 2s invocation " + gameObject.GetInstanceID());
            loadRewardedAfterTwoSeconds = false;
            // A pending forced load will load anyway, so no timed retry is added.
            if (!forceLoadRewardedVideo)
            {
                // Uses an unscaled delay so the retry still happens while an ad holds
                // Time.timeScale at 0; the method is named by string.
                InvokeAtUnscaledTime(Instance, "GetAndLoadRewardedVideo", 2);
            }
        }

        if (debugAdTexture == null && DebugAdMode)
        {
            debugAdTexture = Resources.Load<Texture2D>("debug_ad");
        }

        // Debug mode stops here, so no real ad is closed, loaded or delivered, and neither Tapjoy
        // nor the SWRVE settings are handled in that mode.
        if (DebugAdMode)
        {
            return;
        }

        if (interstitialJustClosed)
        {
            LogInternal("AdManager interstitial closed");
            interstitialJustClosed = false;
            // The close handler is detached before destroying; a destroy error is only logged and
            // the reference is cleared anyway, so a new ad is loaded later.
            if (interstitialAd != null)
            {
                interstitialAd.OnAdClosed -= InterstitialAdOnOnAdClosed;
                try
                {
                    LogInternal("ADManager destroying interstitial");
                    interstitialAd.Destroy();
                }
                catch (Exception)
                {
                    LogInternal("ADManager interstitial destroying error");
                }
            }
            interstitialAd = null;
            // The stored callback receives true for the closed interstitial.
            if (showInterstitialResult != null)
            {
                showInterstitialResult(true);
            }
        }

        // A failed load is released two real seconds later, which clears the field and lets the
        // load step below request again, so failures retry about every two seconds plus load time.
        if (interstitialFailedToLoad)
        {
            interstitialFailedToLoad = false;
            InvokeAtUnscaledTime(Instance, "ReleaseFailedInterstitial", 2);
        }

        // Temporary low memory guard
        // Cause of ad loading coupling with unity time instead of unscaled it may cause explosive growth of messages - DoS style
        if (interstitialAd == null && requestInterstitial && onlineNow && !isSuspended && IsMemoryAvailableGuard())
        {
            // Loads only while nothing is held, the inspector allows interstitials, the device is
            // online, no ad is showing and memory is below the threshold; a null return from a
            // failed request leaves the field null for a later frame.
            LogInternal("AdManager update - begin of loading interstitial " + gameObject.GetInstanceID());
            interstitialAd = GetAndLoadInterstitial();
        }
        // The flag stays set while memory is short, so the load happens on the first frame the
        // guard passes.
        if (forceLoadRewardedVideo && IsMemoryAvailableGuard())
        {
            // Normally we would simply call GetAndLoadRewardedVideo() but ...
            // Unity has issue with calling methods with unscaled time, we have to use Invoke and this method is called also when Android is not able to serve ads, 
            // and it results for example in reward watching resulting in 1 thousand rewarded videos shown.
            LogInternal("AdManager Force load rewarded video. " + gameObject.GetInstanceID());
            forceLoadRewardedVideo = false;
            GetAndLoadRewardedVideo();
        }

        if (showDebugAd)
        {
            showDebugAd = false;
            GenerateDebugAd();
        }
        // Results are delivered only after the close, whichever of reward and close came first;
        // the callback is cleared so it runs once.
        if (rewardVideoResultToPass != null && adWasClosed)
        {
            LogInternal("AdManager rewarded just closed");
            adWasClosed = false;
         
            if (showRewardVideoResult != null)
            {
                LogInternal("AdManager invoking showRewardVideoResult");
                showRewardVideoResult(rewardVideoResultToPass.Value);
                showRewardVideoResult = null;
            }

            // The cancelled analytics hook fires for a false result even when no callback was
            // waiting.
            if (!rewardVideoResultToPass.Value && SendVideoCancelledAnalyticsEvent != null)
            {
                SendVideoCancelledAnalyticsEvent();
            }

            rewardVideoResultToPass = null;
        }

        // Creates the offerwall object on the first connected frame; later frames reuse it.
        if (IsTapJoyConnected())
        {
            GetTapJoyOfferWall(true);
        }

        // Runs once, when SWRVE resources are ready; switching the IDs only affects loads made
        // after it.
        if (!wasResourcesLoaded && Utils.isSwrveInitializedAndDownloadedResources())
        {
            RewardedFreqCapOverall = SWRVE.GetPlatformSpecificResourceAttribute("AdsRewardedVideos", "FreqCapOverall", 20);
            useTestAdsEnviro = SWRVE.GetResourceAttribute<bool>("Debug", "UseTestAdsEnviro", false);
            if (useTestAdsEnviro)
            {
                AndroidAppId = TestAndAppId;
                AndroidRewardedUnitID = TestAndRewardedUnitID;
                AndroidInterstitialUnitID = TestAndInterstitialUnitID;

            }
            else
            {
                AndroidAppId = ProdAndAppId;
                AndroidRewardedUnitID = ProdAndRewardedUnitID;
                AndroidInterstitialUnitID = ProdAndInterstitialUnitID;

            }
            wasResourcesLoaded = true;
            return;
        }

    }

    /// <summary>
    /// Returns ready to load interstitial add or null if can not be load.
    /// </summary>
    /// <returns></returns>
    private InterstitialAd GetAndLoadInterstitial()
    {
        LogInternal("ADManager: Interstitial video load called when game suspended " + isSuspended + " " + gameObject.GetInstanceID() + ": " + StackTraceUtility.ExtractStackTrace());
        // Creates an ad for the current Android interstitial unit ID and starts its load; only the
        // failure handler is attached here, while ShowInterstitial attaches the close handler. Any
        // exception returns null, leaving Update to try again later.
        string adUnit = AndroidInterstitialUnitID;
        try
        {
            if (interstitialAd != null)
            {
                LogInternal("ADManager Destroying InterstitialAd to get ready for next one");
                interstitialAd.OnAdClosed -= InterstitialAdOnOnAdClosed;

                interstitialAd.Destroy();
                interstitialAd = null;
            }
            var ad = new InterstitialAd(adUnit);
            ad.OnAdFailedToLoad += InterstitialAdOnOnAdFailedToLoad;
            AdRequest request = CreateAdRequest();
            ad.LoadAd(request);

            return ad;
        }
        catch (Exception)
        {
            LogInternal("ADManager Error Interstitial.LoadAd()");
            // Swallow - google ad provider tend to throw on network unreachable, we want to prevent it because it is part of SDK design
        }

        return null;
    }

    /// <summary>
    /// Sends a load on the shared reward video object with the current Android unit ID; success and
    /// failure come back through the handlers from InternalEnable. Also called by name through
    /// Invoke.
    /// </summary>
    private void GetAndLoadRewardedVideo()
    {
        LogInternal("ADManager: Rewarded video load called when game suspended " + isSuspended + " " + gameObject.GetInstanceID() + ": " + StackTraceUtility.ExtractStackTrace());

        string adUnit = AndroidRewardedUnitID;
        LogInternal("ADManager LoadRewardedVideo " + gameObject.GetInstanceID());

        try
        {
            AdRequest request = CreateAdRequest();
            rewardBasedVideo.LoadAd(request, adUnit);

        }
        catch (Exception)
        {
            LogInternal("ADManager Error RewardBasedVideo.LoadAd()");
            // Swallow - google ad provider tend to throw on network unreachable, we want to prevent it because it is part of SDK design
        }            
    }

    /// <summary>
    /// Builds a request with the builder's defaults; both load methods use it.
    /// </summary>
    private AdRequest CreateAdRequest()
    {
        var request = new AdRequest.Builder();

        return request.Build();
    }

    /// <summary>
    /// UNUSED but let it be here for reference
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="adFailedToLoadEventArgs"></param>
    private void RewardBasedVideoOnOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs adFailedToLoadEventArgs)
    {
        if (adFailedToLoadEventArgs == null)
        {
            LogInternal("AdManager: VIDEO ERROR");

        }
        else
        {
            LogInternal("AdManager: VIDEO: " + (adFailedToLoadEventArgs.Message ?? "Error unknown reason"));
        }
    }

    /// <summary>
    /// Checks if memory is bellow given threshold and for that fast allows to load ads.
    /// </summary>
    private bool IsMemoryAvailableGuard()
    {
        // Checked on each frame that Update tries a load; below the threshold it also resets the
        // warning so the next crossing logs again.
        var totalAllocatedMemory = Profiler.GetTotalAllocatedMemory();
        if (totalAllocatedMemory < maxMemoryThresholdToLoadAds)
        {
            isMemoryWarningOn = false;
            return true;
        }
        else
        {
            if (isMemoryWarningOn == false)
            {
                LogInternal("ADManager WARNING! LOW MEMORY, AD LOADING ABORTED");
                isMemoryWarningOn = true;
            }
            return false;
        }
    }

    /// <summary>
    /// Set by OnSceneLoaded on each scene load and read by SuspendGame and ResumeGame.
    /// </summary>
    public static bool DontManipulateTimeScale;

    /// <summary>
    /// Checks in order: the system switch, the removal flag, debug mode with a connection, then a
    /// loaded ad with a connection. E.g. with RemoveInterstitials true it returns false even when
    /// an ad is loaded.
    /// </summary>
    public bool HasInterstitial()
    {
        if (!InterstitialSystemActive)
        {
            return false;
        }
        if (RemoveInterstitials == true)
        {
            return false;
        }
        if (DebugAdMode && ConnectionCheckDelegate.Invoke())
        {
            return true;
        }
        return interstitialAd != null && interstitialAd.IsLoaded() && ConnectionCheckDelegate.Invoke();
    }

    /// <summary>
    /// The session cap comes first: with the cap at 20 and 20 rewarded videos counted, it returns
    /// false even in debug mode.
    /// </summary>
    public bool HasRewardedVideo()
    {
        int startFreqCapOverall = RewardedFreqCapOverall;
        if (NumberOfRewardedVideosShownThisSession >= startFreqCapOverall)
        {
            return false;
        }

        if (DebugAdMode && ConnectionCheckDelegate.Invoke())
        {
            return true;
        }
        return rewardBasedVideo != null && rewardBasedVideo.IsLoaded() && ConnectionCheckDelegate.Invoke();
    }

    public bool IsTapJoyConnected()
    {
        return TapjoyUnity.Tapjoy.IsConnected;
    }

    /// <summary>
    /// Only the first call creates the object, so the autoRefill value of later calls is ignored.
    /// </summary>
    public TapJoyObject GetTapJoyOfferWall(bool autoRefill)
    {
        if (offerwallTJObject == null)
        {

            offerwallTJObject = new TapJoyObject(TapJoyOfferwall, autoRefill);
        }

        return offerwallTJObject;
    }

    /// <summary>
    /// Tapjoy is not involved; the result callback gets false at once when nothing is loaded or
    /// Show throws, otherwise true later from Update after the close.
    /// </summary>
    public void ShowInterstitial(Action<bool> result = null)
    {
        // Debug mode suspends the game and counts the view without checking HasInterstitial.
        if (DebugAdMode)
        {
            SuspendGame();
            debugAdText = "THIS IS INTERSTITIAL";
            debugAdResult = result;
            NumberOfInterstitialsShownThisSession++;
            ShowDebugAd();
            return;
        }

        if (interstitialAd != null && interstitialAd.IsLoaded())
        {
            LogInternal("ADManager starting to show interstitial " + gameObject.GetInstanceID());
            // Clears any close flag left over before this ad's close handler is attached.
            interstitialJustClosed = false;
            showInterstitialResult = result;
            // Attached just before showing so this ad's close is seen; Update detaches it when
            // disposing the ad.
            interstitialAd.OnAdClosed += InterstitialAdOnOnAdClosed;


            SuspendGame();

            try
            {
                interstitialAd.Show();
                // Counted only after Show returns without throwing.
                NumberOfInterstitialsShownThisSession++;
            }
            catch (Exception)
            {
                // Undoes the show setup: detaches the close handler, drops the stored callback,
                // resumes the game and reports false at once.
                LogInternal("ADManager Error InterstitialAd.Show()");
                // Swallow - google ad provider tend to throw on network unreachable, we want to prevent it because it is part of SDK design
                interstitialAd.OnAdClosed -= InterstitialAdOnOnAdClosed;
                showInterstitialResult = null;
                ResumeGame();
                if (result != null)
                {
                    result(false);
                }
            }

        }
        else
        {
            if (result != null)
            {
                result(false);
            }
            LogInternal("AD: Interstitial not loaded.");
        }

    }

    /// <summary>
    /// Disables the current EventSystem so UI input does not reach the game behind the debug ad;
    /// nothing here enables it again.
    /// </summary>
    private void ShowDebugAd()
    {
        showDebugAd = true;
        var oldEventSystem = FindObjectOfType<EventSystem>();
        if (oldEventSystem != null)
            oldEventSystem.enabled = false;
    }

    /// <summary>
    /// Only queues work for Update: the resume, and the close handling that destroys the ad and
    /// reports true.
    /// </summary>
    private void InterstitialAdOnOnAdClosed(object sender, EventArgs eventArgs)
    {
        resumeActionQueued = true;
        interstitialJustClosed = true;
        AppsFlyerIntegration.TrackEvent("ad_view_interstitial");
    }

    /// <summary>
    /// Static, so it can be attached without an instance; Update turns the flag into a delayed
    /// release.
    /// </summary>
    private static void InterstitialAdOnOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        LogInternal("ADManager interstitial failed to load");
        interstitialFailedToLoad = true;
    }

    /// <summary>
    /// Called by name after a real-time delay; it releases only an ad that is still not loaded, so
    /// an ad that finished loading during the delay is kept.
    /// </summary>
    private void ReleaseFailedInterstitial()
    {
        if (interstitialAd != null && !interstitialAd.IsLoaded())
        {
            interstitialAd.OnAdFailedToLoad -= InterstitialAdOnOnAdFailedToLoad;
            try
            {
                interstitialAd.Destroy();
            }
            catch (Exception)
            {
                LogInternal("ADManager interstitial destroying error");
            }
            interstitialAd = null;
        }
    }

    /// <summary>
    /// Builds two status lines joined by CRLF, e.g. "Interstitial: Has:False NOTNull:True
    /// Loaded:False Internet:Connected", and logs each one when asked.
    /// </summary>
    public string LogAdvertisementSystemState(bool toOutputLog = false)
    {
        if (toOutputLog)
        {
            LogInternal("============== AD SYSTEM STATUS ==========");
        }

        string adResult = "Interstitial: Has:" + HasInterstitial() + " NOTNull:" + (interstitialAd != null);
        adResult += " Loaded:" + (interstitialAd != null && interstitialAd.IsLoaded()) + " Internet:" + (ConnectionCheckDelegate.Invoke() ? "Connected" : "Offline");
        if (toOutputLog)
        {
            LogInternal(adResult);
        }

        string videoResult = "Rewarded: Has:" + HasRewardedVideo() + " NOTNull:" + (rewardBasedVideo != null);
        videoResult += " Loaded:" + (rewardBasedVideo != null && rewardBasedVideo.IsLoaded()) + " Internet:" + (ConnectionCheckDelegate.Invoke() ? "Connected" : "Offline");

        if (toOutputLog)
        {
            LogInternal(videoResult);
        }

        return adResult + "\r\n" + videoResult;
    }

    public void ShowRewardedVideo(Action<bool> result = null)
    {
        // Debug mode counts the view toward the session cap at once and shows the debug ad.
        if (DebugAdMode)
        {
            SuspendGame();
            debugAdText = "THIS IS REWARDED VIDEO";
            debugAdResult = result;
            NumberOfRewardedVideosShownThisSession++;
            ShowDebugAd();
            return;
        }

        // The callback is stored; it fires from Update when the close arrives, or at once with
        // false when no video is loaded or Show throws.
        if (rewardBasedVideo != null && rewardBasedVideo.IsLoaded())
        {
            LogInternal("ADManager ShowRewardedVideo() " + gameObject.GetInstanceID());
            // Cleared so Update does not start a reload while this video is showing.
            forceLoadRewardedVideo = false;
            showRewardVideoResult = result;

            SuspendGame();

            try
            {
                rewardBasedVideo.Show();
            }
            catch (Exception)
            {
                LogInternal("ADManager Error RewardBasedVideo.Show()");
                // Swallow - google ad provider tend to throw on network unreachable, we want to prevent it because it is part of SDK design
                showRewardVideoResult = null;
                ResumeGame();
                if (result != null)
                {
                    result(false);
                }
            }
        }
        else
        {
            if (result != null)
            {
                result(false);
            }
            LogInternal("AD: Rewarded video not loaded.");
        }
    }

    /// <summary>
    /// Static handler; Update schedules the retry two real seconds later.
    /// </summary>
    private static void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        LogInternal("ADManager HandleRewardBasedVideoFailedToLoad");
        loadRewardedAfterTwoSeconds = true;
    }

    /// <summary>
    /// The coroutine runs on the given behaviour, here always the singleton, so the delay ends if
    /// that object is destroyed or its GameObject deactivated.
    /// </summary>
    private static void InvokeAtUnscaledTime(MonoBehaviour coroutineHolder, string methodName, float delay)
    {
        coroutineHolder.StartCoroutine(UnscaledTimeRoutine(coroutineHolder, methodName, delay));
    }

    /// <summary>
    /// WaitForSecondsRealtime ignores Time.timeScale, so the delay elapses while the game is
    /// suspended; the method is then called by name through Invoke.
    /// </summary>
    private static IEnumerator UnscaledTimeRoutine(MonoBehaviour methodOwner, string methodToInvoke, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        methodOwner.Invoke(methodToInvoke, 0f);
    }

    /// <summary>
    /// True only when the SWRVE flag is on and the session count is 0.
    /// </summary>
    public bool InterstitialsDisabledForFirstSession()
    {
        if (SWRVE.GetPlatformSpecificResourceAttribute("AdsInterstitial", "DisableForFirstSession", false))
        {
            return GameData.Instance.getSessionCount() == 0;
        }
        return false;
    }
}
