// Stand-in for the Swim social SDK's P/Invoke layer (Swim.Social.Internal.Native*Functions, which in
// the SDK are [DllImport("SocialSDKWrapper")] externs) with their callback delegates. Each function is
// a plain C# method handing on to the in-process server stand-in (SwimStandIn.cs).
using System;
using System.Linq;

namespace Swim.Social.Internal
{
    /// <summary>
    /// Static classes whose methods forward each call to SwimStandIn in the same process, passing
    /// id arrays on after trimming them to their given counts with Take. Setup stores the
    /// connection and social-event delegates on SwimStandIn, which invokes them later from Tick,
    /// and Tick ignores DeltaTime. ManuallyReconnect is Start with check-in on.
    /// RegisterGetMessagesListener replaces the one stored message listener and ignores Label. Many
    /// members have empty bodies or return fixed values: zero, false, IntPtr.Zero, EErrorType.None,
    /// or true from IsTimeActual. The critical-error, log and friend-listener registrations keep
    /// nothing, so those delegates are never invoked.
    /// </summary>
    public static class NativeCoreFunctions
    {
        public delegate void ConnectionStateChangedDelegate(int ConnectionState, string Message, int Code);
        public delegate void SocialEventDelegate(int SocialEvent);
        public delegate void ErrorVersionTooOldDelegate(string RequiredVersion);
        public delegate void ErrorMaintenanceModeDelegate(string Message, long EndTime, long ActualTime);
        public delegate void ErrorCheckInFromAnotherDeviceDelegate(int DeviceID);

        public static void Setup(SDKSettingsData Settings, ConnectionStateChangedDelegate OnConnectionChanged, SocialEventDelegate OnSocialEvent)
        {
            SwimStandIn.Setup(Settings);
            SwimStandIn.OnConnection = OnConnectionChanged;
            SwimStandIn.OnSocial = OnSocialEvent;
        }
        // The stand-in server has no critical errors (old version, maintenance, other device), so these are never called.
        public static void SetCriticalErrorsDelegates(ErrorVersionTooOldDelegate VersionTooOld, ErrorMaintenanceModeDelegate MaintenanceMode, ErrorCheckInFromAnotherDeviceDelegate CheckInFromAnotherDevice) { }
        public static bool ChangeSDKSettings(SDKSettingsData Settings) { return SwimStandIn.ChangeSettings(Settings); }
        public static void SetJavaActivity(IntPtr Activity) { }

        public static void Tick(float DeltaTime) { SwimStandIn.Tick(); }
        public static void Start(bool CheckInAfterConnection) { SwimStandIn.Start(CheckInAfterConnection); }
        public static void Stop() { SwimStandIn.Stop(); }
        public static void ManuallyReconnect() { SwimStandIn.Start(true); }
        public static void ResetCriticalErrorState() { }
        public static void OnApplicationWillEnterBackground() { }
        public static void OnApplicationResume() { }
        public static void OnInternetConnectionLost() { SwimStandIn.ConnectionLost(); }
        public static void CleanUp() { SwimStandIn.CleanUp(); }
        public static void ClearPendingAsks() { SwimStandIn.ClearPendingAsks(); }
        public static void ClearListeners() { SwimStandIn.ClearListeners(); }

        public static int GetCurrentConnectionState() { return (int)SwimStandIn.State; }
        public static bool IsSDKSetup() { return SwimStandIn.IsSetup; }
        public static int GetDeviceId() { return SwimStandIn.DeviceId; }
        public static int GetAccountId() { return SwimStandIn.AccountId; }
        public static IntPtr GetUserName() { return SwimStandIn.UserName(); }
        public static IntPtr GetCountryCode() { return IntPtr.Zero; }
        public static IntPtr GetSDKVersion() { return SwimStandIn.AnsiString("version", "standin"); }
        public static float GetTimeToNextReconnect() { return 0f; }
        public static float GetCurrentConnectingTime() { return 0f; }
        public static float GetGlobalTimeLockLeft() { return 0f; }
        public static int GetQuickReconnectionsLeft() { return 0; }
        public static bool GetHasCriticalError() { return false; }
        public static int GetCurrentCriticalError() { return (int)EErrorType.None; }
    }

    public static class NativeLogFunctions
    {
        public delegate void LogDelegate(string Line);

        // The game keeps the log level at None, so the stand-in writes no log lines.
        public static void SetLogDelegate(int LogLevel, LogDelegate Delegate) { }
        public static void ChangeLogLevel(int LogLevel) { }
        public static void CheckLogs() { }
    }

    public static class NativeCheckInFunctions
    {
        public delegate void OnAddNetworkCompleteDelegate(uint AskID, string Label, bool Succeded);
        public delegate void OnAddNetworkFailedDuplicateDelegate(uint AskID, string Label, byte NetworkType, bool Succeded);
        public delegate void OnAddNetworkFailedConflictDelegate(uint AskID, string Label, IntPtr ConflictedPlayer, bool Succeded);

        public static void AddNetwork(uint AskID, byte NetworkType, string NetworkID, bool ForceAdd, bool ForceReplace,
            OnAddNetworkCompleteDelegate OnComplete, OnAddNetworkFailedDuplicateDelegate OnDuplicate, OnAddNetworkFailedConflictDelegate OnConflict)
        {
            SwimStandIn.AddNetwork(AskID, NetworkType, NetworkID, ForceAdd, ForceReplace, OnComplete, OnDuplicate, OnConflict);
        }
        public static void CheckIn(string WithUserName) { SwimStandIn.CheckIn(0, null, WithUserName); }
        public static void CheckInWithNetwork(byte NetworkType, string NetworkId, string WithUserName) { SwimStandIn.CheckIn(NetworkType, NetworkId, WithUserName); }
        public static void SetupAutoCheckIn(byte NetworkType, string NetworkId) { SwimStandIn.SetupAutoCheckIn(NetworkType, NetworkId); }
        public static void DisableAutoCheckIn() { SwimStandIn.DisableAutoCheckIn(); }
        public static void CheckOut() { SwimStandIn.CheckOut(); }
        public static IntPtr GetNetworks() { return SwimStandIn.Networks(); }
    }

    public static class NativeFriendsFunctions
    {
        public delegate void OnFriendBecameOnlineCompleteDelegate(string Label, int AccountID, bool Succeded);
        public delegate void OnFriendBecameOfflineCompleteDelegate(string Label, int AccountID, bool Succeded);
        public delegate void OnFriendStateModifiedCompleteDelegate(string Label, int AccountID, string NewState, bool Succeded);
        public delegate void OnAddFriendsCompleteDelegate(uint AskID, string Label, IntPtr FriendsArray, bool Succeded);

        // No other player is ever online here, so these listeners are kept by nobody and never called.
        public static void RegisterFriendBecameOnline(string Label, OnFriendBecameOnlineCompleteDelegate Callback) { }
        public static void RegisterFriendBecameOffline(string Label, OnFriendBecameOfflineCompleteDelegate Callback) { }
        public static void RegisterFriendStateModified(string Label, OnFriendStateModifiedCompleteDelegate Callback) { }

        public static void AddFriends(uint AskID, string Label, OnAddFriendsCompleteDelegate Callback, int[] AccountIDs, int AccountIDsCount, DataArray<SCNetworkData> Networks)
        {
            SwimStandIn.AddFriends(AskID, Label, Callback, AccountIDs.Take(AccountIDsCount).ToArray());
        }
    }

    public static class NativeMessageFunctions
    {
        public delegate void OnGetMessagesListenerCompleteDelegate(string Label, IntPtr Message, bool Succeded);
        public delegate void GetMessagesCompleteDelegate(uint AskID, string Label, IntPtr Messages, bool Succeded);
        public delegate void DeleteMessagesCompleteDelegate(uint AskID, string Label, bool Succeded);
        public delegate void SendMessagesCompleteDelegate(uint AskID, string Label, bool Succeded);

        public static void RegisterGetMessagesListener(string Label, OnGetMessagesListenerCompleteDelegate Callback) { SwimStandIn.OnMessage = Callback; }
        public static void GetMessages(uint AskID, GetMessagesCompleteDelegate Callback) { SwimStandIn.GetMessages(AskID, Callback); }
        public static void DeleteMessages(uint AskID, uint[] MessageIDs, int MessageIDsCount, DeleteMessagesCompleteDelegate Callback)
        {
            SwimStandIn.DeleteMessages(AskID, MessageIDs == null ? null : MessageIDs.Take(MessageIDsCount).ToArray(), Callback);
        }
        public static void SendMessagesToMany(uint AskID, int[] AccountIDs, int AccountIDsCount, DataArray<SCMessage> Messages, SendMessagesCompleteDelegate Callback)
        {
            SwimStandIn.SendMessages(AskID, AccountIDs.Take(AccountIDsCount).ToArray(), Messages.Items.ToList(), Callback);
        }
    }

    public static class NativeScoreAndTournamentFunctions
    {
        public delegate void AddScoreCompleteDelegate(uint AskID, string Label, IntPtr ScoreDataArray, bool Succeded);

        public static void AddScores(uint AskID, string Label, AddScoreCompleteDelegate Callback, DataArray<SCAddScoreData> Scores)
        {
            SwimStandIn.AddScores(AskID, Label, Callback, Scores);
        }
    }

    public static class NativePlayerProfileFunctions
    {
        public delegate void SetNameCompleteDelegate(uint AskID, string Label, bool Succeded);

        public static IntPtr GetCustomData() { return SwimStandIn.CustomData(); }
        public static void SetName(uint AskID, string NewName, SetNameCompleteDelegate Callback) { SwimStandIn.SetName(AskID, NewName, Callback); }
    }

    public static class NativePackageFunctions
    {
        public delegate void SendPackageCompleteDelegate(uint AskID, string Label, bool Succeded);
        public delegate void GetPackagesCompleteDelegate(uint AskID, string Label, IntPtr Packages, bool Succeded);

        public static void SendPackageString(uint AskID, string Contents, SendPackageCompleteDelegate Callback) { SwimStandIn.SendPackage(AskID, Contents, Callback); }
        public static void GetPackages(uint AskID, int[] AccountIDs, int AccountIDsCount, GetPackagesCompleteDelegate Callback)
        {
            SwimStandIn.GetPackages(AskID, AccountIDs.Take(AccountIDsCount).ToArray(), Callback);
        }
    }

    public static class NativeTimeFunctions
    {
        // Server time is this machine's clock, always up to date.
        public static bool IsTimeActual() { return true; }
        public static ulong GetServerTime(bool EnsureTimeIsActual) { return SwimStandIn.Now(); }
        public static ulong GetLocalTime() { return SwimStandIn.Now(); }
    }
}
