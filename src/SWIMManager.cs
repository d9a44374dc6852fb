/*
 * Connects the game to a social backend for profile sync, server time and remote commands, with
 * one persistent MonoBehaviour acting as the singleton. Awake keeps a single instance alive across
 * scenes and waits for the Facebook SDK; then DeferredInitialization polls Swrve for the feature
 * flag and server endpoint before InitializeSDK creates and connects the SocialSDK. After
 * check-in, Update and GetMessages fetch queued server messages, delete them, and only then pass
 * each one to ProcessMessage, which turns it into a Deeplink command or a popup. Profile upload
 * and download go through SDK asks, and every SWIMLog call refreshes an optional registered debug
 * view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Swim.Social;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SWIMManager : MonoBehaviour
{
    /// <summary>
    /// Application id passed to ConnectionService.Connect when the SDK connects.
    /// </summary>
    public const int SpacePioneerAppID = 8;

    /// <summary>
    /// Set together with SWIMSeverAddress from the Swrve resource "SWIM" before InitializeSDK runs;
    /// it stays 0 when the Swrve config is missing or invalid.
    /// </summary>
    private int Port = 0;

    public const string SWIMEnvironmentType  = "PRODUCTION";

    private System.Action onCheckinCompleteAction;

    private System.Action onCheckinFailedAction;

    private static SWIMManager instance;

    /// <summary>
    /// Static and initially true, so the first Update after SocialSDK and Deeplink both exist
    /// fetches messages; check-in completion and app resume set it again.
    /// </summary>
    private static bool needGetMessages = true;

    private string SWIMSeverAddress = string.Empty;

    /// <summary>
    /// Throttle for SyncProfile: an upload starts only when more than this much time has passed
    /// since the last one started.
    /// </summary>
    private static readonly TimeSpan minTimeBetweenProfileSend = TimeSpan.FromMinutes(1);

    private static DateTime lastProfileSentDateTime = DateTime.MinValue;

    /// <summary>
    /// Seconds elapsed since this instance spawned, refreshed on each poll in
    /// DeferredInitialization.
    /// </summary>
    private static double currentTimeActualityTimout = 0;

    public delegate void ConflictDelegate(bool isConflicted, bool withMyself);

    /// <summary>
    /// The message DTOs carry [Serializable] and public fields so that JsonUtility can fill them in
    /// ProcessMessage.
    /// </summary>
    [Serializable]
    public class CmdMessage
    {
        public string cmd;
    }

    [Serializable]
    public class StdParam
    {
        public int v;

        public string text;
    }

    [Serializable]
    public class StdMessage
    {
        public string op;

        public StdParam prms;
    }

    public bool ShouldUserLogoutFromFacebook;

    private static DateTime swimManagerLoadingSceneLeftTime;

    /// <summary>
    /// Holds DateTime.MaxValue until the persistent instance records its spawn time in Awake.
    /// </summary>
    private static DateTime SWIMManagerSpawnTime = DateTime.MaxValue;

    private static readonly TimeSpan swimManagerMaxWaitForFB = TimeSpan.FromSeconds(3);

    /// <summary>
    /// Minimum gap between message fetches triggered by resuming the app in OnApplicationPause.
    /// </summary>
    private static readonly TimeSpan minTimeBetweenGetMessages = TimeSpan.FromMinutes(1);

    private static DateTime lastGetMessages = DateTime.MinValue;
    private List<string> tempLog = new List<string>();
    public string UDID { get; private set; }

    public static bool IsInitialized { get; private set; }

    public static SWIMManager Instance
    {
        get { return instance; }
    }

    public DefaultConnectionService ConnectionService { get; private set; }

    public DefaultLoginService LoginService { get; private set; }

    public bool IsProfileSyncFeaturesEnabled { get; private set; }

    private void Awake()
    {
        SWIMLog("SWIMManager instance " + GetInstanceID() + " is spawning");

        // A second copy, such as one placed in a later scene, destroys itself and returns before
        // subscribing, so only the persistent instance reacts to Facebook SDK initialization.
        if (instance != null && instance != this)
        {
            SWIMLog("SWIMManager instance " + GetInstanceID() + " is considered as redundant on scene " + SceneManager.GetActiveScene().name + " so it's going to be deleted");
            Destroy(gameObject);
            return;
        }

        instance = this;

        DontDestroyOnLoad(gameObject);

        SWIMManagerSpawnTime = DateTime.Now;

        FBManager.OnFBSDKInitialized += FBSDKInitializedHandler;

        SWIMLog("SWIMManager instance " + GetInstanceID() + " is going to be persistent one and singleton (DontDestroyOnLoad)");
    }


    private void FBSDKInitializedHandler()
    {
        StartCoroutine(DeferredInitialization());
    }

    /// <summary>
    /// Polls every 0.05 s of real time, which ignores Time.timeScale, until Swrve has downloaded
    /// its resources, then reads the config once and exits; whether the features end up enabled or
    /// not, it never polls again.
    /// </summary>
    private IEnumerator DeferredInitialization()
    {
        while (true)
        {
            currentTimeActualityTimout = (DateTime.Now - SWIMManagerSpawnTime).TotalSeconds;

            if (Utils.isSwrveInitializedAndDownloadedResources())
            {
                var swimFeaturesEnabled = SWRVE.GetResourceAttribute<bool>("SWIM", "ProfileSyncEnabled", false);
                if (swimFeaturesEnabled)
                {
                    var serverAddress = SWRVE.GetResourceAttribute<string>("SWIM", "ServerAddress", string.Empty);
                    var serverPort = SWRVE.GetResourceAttribute<int> ("SWIM", "ServerPort", 0);


                    // An empty address or a port of 0 or less leaves the features disabled, and
                    // IsProfileSyncFeaturesEnabled is not set.
                    if (!string.IsNullOrEmpty(serverAddress) && serverPort > 0)
                    {
                        SWIMSeverAddress = serverAddress;
                        Port = serverPort;

                        SWIMLog("Profile Sync Features Enabled by SWRVE");
                        SWIMLog("SWIMManager target of connect will be " + serverAddress + ":" + serverPort + ", the SDK now will be initialized");

                        InitializeSDK();

                        // Set only after InitializeSDK returns; every public sync method checks
                        // this flag and does nothing or falls back until it is true.
                        IsProfileSyncFeaturesEnabled = true;
                    }
                    else
                    {
                        SWIMLog("SWIM Not configured properly in SWRVE");
                    }
                }
                else
                {
                    SWIMLog("Profile Sync Features Disabled by SWRVE");
                    IsProfileSyncFeaturesEnabled = false;
                }

                break;
            }

            yield return new WaitForSecondsRealtime(0.05f);
        }
    }

    private void InitializeSDK()
    {
        // IsInitialized is static, so a repeated call is a no-op and the SDK prefab is created at
        // most once.
        if (IsInitialized)
        {
            return;
        }

        //Load SocialSDK gameobject
        GameObject sdkGameObject = Instantiate(Resources.Load<GameObject>("Prefabs/Managers/SocialSDK"));
        SWIMLog("SocialSDK gameobject was instantiated with id " + sdkGameObject.GetInstanceID());
        SWIMLog("Currently we have " + FindObjectsOfType<SWIMManager>().Length + " SwimManager(s) and " + FindObjectsOfType<SocialSDK>().Length + " SocialSDK(s)");
        // Parenting the SDK under this DontDestroyOnLoad object keeps it alive across scene loads
        // along with the manager.
        sdkGameObject.transform.SetParent(base.transform);

        //SWIMManager will listen to the events generated by the SDK
        SocialSDK.Instance.OnSocialEvent += InstanceOnOnSocialEvent;
        //initialize Swim SDK
        SocialSDK.Instance.Initialize(ESCLogLevel.None, true);
        ConnectionService = SocialSDK.Instance.AttachService<DefaultConnectionService>();
        LoginService = SocialSDK.Instance.AttachService<DefaultLoginService>();

        // The Facebook network defaults must be set before Connect, because Connect starts the
        // check-in that uses them.
        if (FBManager.IsLoggedIn)
        {
            ConnectionService.DefaultNetworkTypeToCheckin = ENetworkType.Facebook;
            ConnectionService.DefaultNetworkIdToCheckin = GameData.Instance.GetPlayerFaceBookID();
        }

        ConnectionService.Connect(SpacePioneerAppID, SWIMSeverAddress, Port);
        IsInitialized = true;
        SWIMManager.Instance.GetCurrentServerTime();
    }

    //receiving events from SDK
    private void InstanceOnOnSocialEvent(ESocialEvent eSocialEvent)
    {
        if (eSocialEvent == ESocialEvent.CheckInComplete)
        {
            string userName = SocialSDK.Instance.UserName;
            string gameDataUserName = GameData.Instance.getPlayerName();

            // After check-in the local name in GameData wins: if the server has no name or a
            // different one, it is overwritten with a SetNameAsk whose completion callback does
            // nothing.
            if (string.IsNullOrEmpty(userName) || !gameDataUserName.Equals(userName))
            {
                SWIMLog("Changing user name after checkin to " + gameDataUserName);
                SocialSDK.RunAsk<SetNameAsk>(
                    (ask) =>
                {
                    ask.NewName = gameDataUserName;
                },
                    (ask) =>
                {
                }
                    );
            }

            // Messages are fetched by Update on the next frame, once the account is checked in.
            needGetMessages = true;
        }
        if (debugInfo != null)
        {
            debugInfo.LastSWIMSocialEvent = eSocialEvent.ToString();
            UpdateDebugInfo();
        }
    }

    public void ChangeName(string newPlayerName)
    {
        if (!this.IsProfileSyncFeaturesEnabled)
        {
            return;
        }


        // string.Equals also treats two nulls as equal, so an unchanged name sends no request.
        if (string.Equals(SocialSDK.Instance.UserName, newPlayerName))
        {
            SWIMLogger.Log("User name did not change. " + newPlayerName);
            return;
        }

        SWIMLogger.Log("Performing ChangeName from " + UnityEngine.StackTraceUtility.ExtractStackTrace());

        //perform ask
        var changeNameTask = SocialSDK.Instance.CreateAsk<SetNameAsk>();
        changeNameTask.NewName = newPlayerName;
        changeNameTask.StartExecution();
    }

    public string GetFacebookID()
    {
        if (!FBManager.IsLoggedIn)
        {
            return null;
        }

        return GameData.Instance.GetPlayerFaceBookID();
    }

    /// <summary>
    /// Scans every network linked to the SDK account and reports whether one is Facebook with the
    /// given id; each element copy is disposed inside the loop.
    /// </summary>
    private static bool IsFacebookPresent(string fbUserId)
    {
        bool containsFacebook = false;

        using (DataArray<SCNetworkData> networks = SocialSDK.Instance.GetNetworks())
        {
            for (int i = 0; i < networks.Length; i++)
            {
                using (var network = networks.GetArrayElementCopy(i))
                {
                    if (network.NetworkType == ENetworkType.Facebook && network.NetworkId == fbUserId)
                    {
                        containsFacebook = true;
                        Instance.SWIMLog("SWIM RegisterWithFBComplex() network exist on account");
                    }
                }
            }
        }

        Instance.SWIMLog("SWIM: Facebook network is present? " + containsFacebook);
        return containsFacebook;
    }


    public int GetAccountId()
    {
        return GameData.Instance.GetLastValidSWIMAccountID();
    }

    /// <summary>
    /// When the features are off, failAction runs synchronously; otherwise the callbacks run when
    /// the GetPackagesAsk finishes.
    /// </summary>
    public void DownloadRemoteProfile(Action<string> profileDownloadSucces, Action failAction)
    {
        if (!IsProfileSyncFeaturesEnabled)
        {
            failAction();
            return;
        }

        SWIMLogger.Log("Download profile called by " + UnityEngine.StackTraceUtility.ExtractStackTrace());

        GetPackagesAsk ask = SocialSDK.Instance.CreateAsk<GetPackagesAsk>();
        // Only this account's packages are requested, and the loop below still filters by
        // AccountId.
        ask.AccountIDs.Add(SocialSDK.Instance.AccountID);
        ask.OnFinished += (finished) =>
        {
            GetPackagesAsk getPackagesAsk = finished as GetPackagesAsk;
            if (getPackagesAsk.Result_Succeded)
            {
                bool match = false;

                using (DataArray<SCPackageData> data = getPackagesAsk.Result_Packages)
                {
                    for (int i = 0; i < data.Length; ++i)
                    {
                        using (var package = data.GetArrayElementCopy(i))
                        {
                            // Every matching package calls the success callback and queues one
                            // more auto-restore for the next scene load, so multiple matches
                            // trigger multiple calls.
                            if ((long)package.AccountId == SocialSDK.Instance.AccountID)
                            {
                                SWIMLogger.Log("Download profile success");
                                profileDownloadSucces(package.Package);
                                match = true;

                                TransitionManager.Instance.ActionsToPerformAfterNextSceneLoad += () => Utils.repeatAutoRestore();
                            }
                        }
                    }
                }

                // A successful request that returns no package for this account counts as failure.
                if (!match)
                {
                    SWIMLogger.Log("Download profile failed #1");
                    failAction();
                }
            }
            else
            {
                SWIMLogger.Log("Download profile failed #2");
                failAction();
            }
        };

        ask.StartExecution();
    }

    public void UploadProfileToRemote(string profileData, Action success, Action fail)
    {
        if (!IsProfileSyncFeaturesEnabled)
        {
            fail();
            return;
        }

        SWIMLogger.Log("Upload profile to remote");

        var ask = SocialSDK.Instance.CreateAsk<SendPackageStringAsk>();
        ask.PackageContents = profileData;
        ask.OnFinished += (finished) =>
        {
            SendPackageStringAsk sendPackageAsk = finished as SendPackageStringAsk;
            if (sendPackageAsk.Result_Succeded)
            {
                SWIMLogger.Log("Upload profile success");
                success();
            }
            else
            {
                SWIMLogger.Log("Upload profile fail");
                fail();
            }
        };

        ask.StartExecution();
    }

    public DateTime GetCurrentServerTime()
    {
        // Without the SDK, local time is returned as the fallback.
        if (!IsProfileSyncFeaturesEnabled)
        {
            return DateTime.Now;
        }

        ulong serverTimeSecs = SocialSDK.Instance.GetServerTime(false);

        // Convert seconds into DateTime
        var dt = new DateTime(1970, 1, 1) + TimeSpan.FromSeconds((double)serverTimeSecs);

        return dt;
    }

    public long GetCurrentServerTimestamp()
    {
        if (!IsProfileSyncFeaturesEnabled)
        {
            // The fallback is computed from the local clock by the Facebook SDK helper instead of
            // asking the server.
            return Facebook.Unity.Utilities.TotalSeconds(DateTime.Now);
        }

        long serverTimeSecs = (long)SocialSDK.Instance.GetServerTime(true);

        return serverTimeSecs;
    }

    public bool IsCurrentServerTimeActual()
    {
        // This check does not look at the feature flag; it depends only on whether the SDK object
        // exists.
        if (SocialSDK.Instance == null)
        {
            return false;
        }

        return SocialSDK.Instance.IsTimeActual();
    }

    public void SyncProfile()
    {
        if (!IsProfileSyncFeaturesEnabled)
        {
            return;
        }

        SWIMLogger.Log("Sync profile called by " + UnityEngine.StackTraceUtility.ExtractStackTrace());

        // upload & sync profile only if we have FaceBook ID connected

        if (IsFacebookPresent(GetFacebookID()))
        {
            // Example: with the last upload started at 10:00:00, a call at 10:00:30 is skipped (30
            // s is not more than 1 min), and a call at 10:01:05 uploads.
            if (DateTime.Now - lastProfileSentDateTime > minTimeBetweenProfileSend)
            {
                SWIMLog("SWIM: Synchronising profile ...");
                string profileData = GameData.Instance.getPlayerDataAsBase64();
                UploadProfileToRemote(profileData, () => SWIMLog("SWIM: Profile uploaded succesfully"), () => SWIMLog("SWIM: Profile upload failure"));
                // The timestamp is stamped when the upload starts, not when it succeeds, so a
                // failed upload also blocks the next one for a minute.
                lastProfileSentDateTime = DateTime.Now;
            }
            else
            {
                SWIMLog("SWIM: Profile send request too often. No profile is uploaded now.");
            }
        }
    }

    void OnApplicationPause(bool paused)
    {
        // Only a resume (paused == false) counts. It requires a check-in and at least a minute
        // since the last resume-triggered fetch; fetches caused by check-in do not update
        // lastGetMessages.
        if (!paused && DateTime.Now - lastGetMessages > minTimeBetweenGetMessages && SocialSDK.Instance != null && SocialSDK.Instance.IsCheckedIn)
        {
            lastGetMessages = DateTime.Now;
            needGetMessages = true;
        }
    }

    void Update()
    {
        // GetMessages clears the flag only when SocialSDK and Deeplink both exist, so until then
        // this retries on every frame.
        if (needGetMessages)
        {
            GetMessages();
        }
    }

    void GetMessages()
    {
        if (SocialSDK.Instance != null && Deeplink.Instance != null)
        {
            needGetMessages = false;
            var ask = SocialSDK.Instance.CreateAsk<GetMessagesAsk>();
            ask.OnFinished += (finished) =>
            {
                GetMessagesAsk getMessagesAsk = finished as GetMessagesAsk;
                string[] messages = new string[getMessagesAsk.Result_Messages.Length];

                SWIMLog("Received " + messages.Length + " messages from SWIM");

                using (DataArray<SCMessage> result_messages = getMessagesAsk.Result_Messages)
                {
                    for (int m = 0; m < result_messages.Length; ++m)
                    {
                        using (var message = getMessagesAsk.Result_Messages.GetArrayElementCopy(m))
                        {
                            messages[m] = message.Body;
                        }
                    }
                }

                // Messages are deleted on the server first, and they are executed only if the
                // deletion succeeds; when deletion fails, none of them is processed in this round.
                if (messages.Length > 0)
                {
                    var deleteTask = SocialSDK.Instance.CreateAsk<DeleteMessagesAsk>();
                    deleteTask.OnFinished += (askFinished) =>
                    {
                        DeleteMessagesAsk dmask = askFinished as DeleteMessagesAsk;
                        if (dmask.Result_Succeded)
                        {
                            SWIMLog("Message deletion succeeded");
                            for (int m = 0; m < messages.Length; ++m)
                            {
                                ProcessMessage(messages[m]);
                            }
                        }
                        else
                        {
                            SWIMLog("Failed to delete messages");
                        }
                    };

                    deleteTask.StartExecution();
                }
            };
            ask.StartExecution();
        }
    }

    /// <summary>
    /// A JSON body with a non-empty "cmd" is run as a Deeplink command. Otherwise "op" selects the
    /// action, e.g. {"op":"add-gold","prms":{"v":50}} runs "addcoins 50". Unknown ops are ignored.
    /// </summary>
    void ProcessMessage(string message)
    {
        SWIMLog("Processing message: " + message);

        CmdMessage standard = JsonUtility.FromJson<CmdMessage>(message);

        string cmd = standard.cmd;

        if (string.IsNullOrEmpty(cmd))
        {
            StdMessage nestandard = JsonUtility.FromJson<StdMessage>(message);

            if (nestandard.op == "add-gold")
            {
                int gold = nestandard.prms.v;

                Deeplink.Instance.execute("addcoins " + gold, false);
            }
            else if (nestandard.op == "add-diamonds")
            {
                int diamonds = nestandard.prms.v;

                Deeplink.Instance.execute("addgems " + diamonds, false);
            }
            else if (nestandard.op == "popup")
            {
                //show popup with text and close it
                var menuStateManager = FindObjectOfType<MenuStateManager>();
                // Popups are shown only when a MenuStateManager exists in the current scene;
                // otherwise the message is dropped.
                if (menuStateManager != null)
                {
                    menuStateManager.PopupScreen.ShowPopup("INFO", nestandard.prms.text, "SWIMPOPUP", Localizer.text("OK"), null, null, null, true, false, false, null, null, null);
                }
            }

            return;
        }

        Deeplink.Instance.execute(cmd, false);
    }

    /// <summary>
    /// Each log line also refreshes the debug view, if one is registered.
    /// </summary>
    private void SWIMLog(string message)
    {
        if (message == null)
        {
            return;
        }
        SWIMLogger.Log(message);
        UpdateDebugInfo();
    }

    /// <summary>
    /// Moves the buffered lines into the debug log in their original order. After each one it trims
    /// the oldest entries to MaxLogMessageCount, with a negative value treated as 0; e.g. with a
    /// limit of 3 and a full log, adding one line removes the oldest.
    /// </summary>
    private void DumpTempLogs()
    {
        var templogcount = tempLog.Count;
        for (int i = 0; i < templogcount; i++)
        {
            debugInfo.SWIMLog.Add(tempLog.First());
            tempLog.RemoveAt(0);
            
            while (debugInfo.SWIMLog.Count > System.Math.Max(0, debugInfo.MaxLogMessageCount))
            {
                debugInfo.SWIMLog.RemoveAt(0);
            }
        }
    }


    private SWIMDebugInfo debugInfo;

    /// <summary>
    /// The debug view gets updated from SWIMLog and the social event handler until
    /// UnregisterDebugInfo clears it.
    /// </summary>
    public void RegisterDebugInfo(SWIMDebugInfo info)
    {
        debugInfo = info;
    }

    public void UnregisterDebugInfo()
    {
        debugInfo = null;
    }

    public void UpdateDebugInfo()
    {
        if (debugInfo != null)
        {
            debugInfo.AccountID = SocialSDK.Instance.AccountID;
            debugInfo.DeviceID = SocialSDK.Instance.DeviceID.ToString();
            // This goes through GetCurrentServerTime, so it shows local time while the sync
            // features are disabled.
            debugInfo.ServerTime = GetCurrentServerTime();
            debugInfo.EnvironmentType = SWIMEnvironmentType;
            debugInfo.SWIMConnectionState = SocialSDK.Instance.ConnectionState.ToString();
            debugInfo.ServerAddress = this.SWIMSeverAddress;
            debugInfo.ServerPort = Port;

            debugInfo.UDID = SystemInfo.deviceUniqueIdentifier;

            DumpTempLogs();
        }
    }
}
