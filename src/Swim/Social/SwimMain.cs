using System;
using System.Runtime.InteropServices;
using UnityEngine;
using Swim.Social.Internal;

namespace Swim.Social
{
	/// <summary>
	/// Singleton bridge to the native social library. The native side calls the static Callback_
	/// methods, and they reach the live object only through Instance.
	/// </summary>
	public class SocialSDK : MonoBehaviour
	{
		public const string DLLNAME = "SocialSDKWrapper";

		public static SocialSDK Instance { get; private set; }
		internal AskManager Asks { get; private set; }

		bool NetWasReachable = false;
		bool IsInitialized = false;

		void Awake()
		{
			// The first SocialSDK to wake wins. Later copies destroy themselves so native
			// callbacks have exactly one target.
			if (Instance != null)
			{
				Destroy(gameObject);
				return;
			}

			Instance = this;
		}

		/// <summary>
		/// The native core is told about background and resume so it can react before the app is
		/// suspended or after it returns.
		/// </summary>
		void OnApplicationPause(bool PauseStatus)
		{
			if (PauseStatus)
				NativeCoreFunctions.OnApplicationWillEnterBackground();
			else
				NativeCoreFunctions.OnApplicationResume();
		}

		void Update()
		{
			// Nothing is ticked or polled until Initialize has registered every delegate.
			if (!IsInitialized) return;

			// Unscaled delta keeps native timers running at real speed when Time.timeScale is zero
			// or altered.
			NativeCoreFunctions.Tick(Time.unscaledDeltaTime);
			NativeLogFunctions.CheckLogs();

			bool Reachable = InternetConnectionManager.Instance.isConnected();
			// Only the reachable-to-unreachable edge is reported, once per loss. NetWasReachable
			// starts false, so starting offline fires nothing, and regaining the network is not
			// signalled here.
			if (NetWasReachable && !Reachable)
			{
				NativeCoreFunctions.OnInternetConnectionLost();
			}
			NetWasReachable = Reachable;
		}

		void OnDestroy()
		{
			// A duplicate destroyed in Awake also reaches OnDestroy. It must skip CleanUp, or it
			// would shut down the native core that the live instance still uses.
			if (Instance != this)
			{
				Debug.LogWarning("Destroying SocialSDK which is no the current instance.");
			}
			else
			{
				// CleanUp runs before Instance is cleared. Callbacks dereference Instance, so they
				// must not fire after this point.
				NativeCoreFunctions.CleanUp();
				Instance = null;
			}
		}

		#region Module management
		public ISwimConnectionService ConnectionService
		{
			get;
			private set;
		}

		public ISwimLoginService LoginService
		{
			get;
			private set;
		}

	    /// <summary>
	    /// Initializes the SocialSDK.
	    /// </summary>
	    /// <param name="LogLevel">The default log level.</param>
	    /// <param name="DontDestroyOnLoad">If true, this object won't be destroyed when loading new scenes.</param>
		public void Initialize(ESCLogLevel LogLevel, bool DontDestroyOnLoad)
		{
			// Delegates and the Java activity are handed to native code once. A second call would
			// register them again.
			if (IsInitialized)
			{
				Debug.LogError("Trying to initialize SocialSDK twice. If you need to reinitialize destroy the old instance and create a new one.");
				return;
			}
			
			if(DontDestroyOnLoad)
			{
				UnityEngine.Object.DontDestroyOnLoad(gameObject);
			}

			// Asks stays null until here, so CreateAsk and RunAsk require Initialize first.
			Asks = new AskManager();
			NativeLogFunctions.SetLogDelegate((int)LogLevel, new NativeLogFunctions.LogDelegate(Callback_OnLog));
			// The level is cached so the LogLevel getter never has to query native code.
			CurrentLogLevel = LogLevel;

			NativeFriendsFunctions.RegisterFriendBecameOnline("unused", Callback_OnFriendBecameOnline);
			NativeFriendsFunctions.RegisterFriendBecameOffline("unused", Callback_OnFriendBecameOffline);
			NativeFriendsFunctions.RegisterFriendStateModified("unused", Callback_OnFriendStateModifiedComplete);
			NativeMessageFunctions.RegisterGetMessagesListener("unused", Callback_OnReceivedMessage);

			// Android-specific: the current Unity activity is passed to native code as a raw JNI
			// object pointer.
			if (Application.platform == RuntimePlatform.Android)
			{
				AndroidJavaClass wrapper = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject activity = wrapper.GetStatic<AndroidJavaObject>("currentActivity");
				NativeCoreFunctions.SetJavaActivity(activity.GetRawObject());
			}

            // Set last so Update starts ticking only once all registration is done.
            IsInitialized = true;
		}

		/// <summary>
		/// Attaches a service (module) to the sdk.
		/// </summary>
		public T AttachService<T>() where T : ISwimService, new()
		{
			T ret = new T();
			ret.Initialize(this);

			if (typeof(ISwimConnectionService).IsAssignableFrom(typeof(T)))
			{
				if (ConnectionService != null)
					Debug.LogError("Adding connection service but there is already a connection service registered.");

				ConnectionService = ret as ISwimConnectionService;
			}

			if (typeof(ISwimLoginService).IsAssignableFrom(typeof(T)))
			{
				if (LoginService != null)
					Debug.LogError("Adding login service but there is already a login service registered.");

				LoginService = ret as ISwimLoginService;
			}

			return ret;
		}
		#endregion

		public void Setup(SDKSettingsData Settings)
		{
            // The certificate path is adjusted before the settings cross into native code, both
            // here and in ChangeSDKSettings.
            Settings.AdjustCertificatePath();
            // Connection and social events can only arrive after Setup has supplied these
            // callbacks.
            NativeCoreFunctions.Setup(Settings, Callback_OnConnectionChanged, Callback_OnSocialEvent);

			NativeCoreFunctions.SetCriticalErrorsDelegates(Callback_OnErrorVersionTooOld, Callback_OnErrorMaintenanceMode, Callback_OnCheckInFromAnotherDevice);
		}	

	    public bool ChangeSDKSettings(SDKSettingsData Settings)
	    {
            Settings.AdjustCertificatePath();
	        return NativeCoreFunctions.ChangeSDKSettings(Settings);
	    }

		public event Action<EConnectionState> OnConnectionStateChanged;
		public event Action<ESocialEvent> OnSocialEvent;

		/// <summary>
		/// MonoPInvokeCallback lets ahead-of-time compiled builds call this static method from
		/// native code.
		/// </summary>
		[AOT.MonoPInvokeCallback(typeof(NativeCoreFunctions.ConnectionStateChangedDelegate))]
		static void Callback_OnConnectionChanged(int ConnectionState, string Message, int Code)
		{
			// Only the state reaches subscribers; Message and Code are dropped.
			if (Instance.OnConnectionStateChanged != null)
			{
				Instance.OnConnectionStateChanged((EConnectionState)ConnectionState);
			}
		}

		[AOT.MonoPInvokeCallback(typeof(NativeCoreFunctions.SocialEventDelegate))]
		static void Callback_OnSocialEvent(int SocialEvent)
		{
			if (Instance.OnSocialEvent != null)
			{
				Instance.OnSocialEvent((ESocialEvent)SocialEvent);
			}
		}

		public void SwimStart(bool CheckInAfterConnection)
		{
			NativeCoreFunctions.Start(CheckInAfterConnection);
		}

		public void SwimStop()
		{
			NativeCoreFunctions.Stop();
		}

        public void ManuallyReconnect()
        {
            NativeCoreFunctions.ManuallyReconnect();
        }

		public void ResetCriticalErrorState()
		{
			NativeCoreFunctions.ResetCriticalErrorState();
		}

		public event Action<string, long, long> OnMaintananceModeError;
		public event Action<string> OnVersionTooOldError;
		public event Action<int> OnCheckInFromAnotherDeviceError;

		[AOT.MonoPInvokeCallback(typeof(NativeCoreFunctions.ErrorVersionTooOldDelegate))]
		static void Callback_OnErrorVersionTooOld(string RequiredVersion)
		{
			Debug.LogError("Version too old. Required version: " + RequiredVersion);

			if (Instance.OnVersionTooOldError != null)
			{
				Instance.OnVersionTooOldError(RequiredVersion);
			}
		}

		[AOT.MonoPInvokeCallback(typeof(NativeCoreFunctions.ErrorMaintenanceModeDelegate))]
		static void Callback_OnErrorMaintenanceMode(string Message, long EndTime, long ActualTime)
		{
			Debug.LogError("Maintannce mode!:  " + Message);

			if (Instance.OnMaintananceModeError != null)
			{
				Instance.OnMaintananceModeError(Message, EndTime, ActualTime);
			}
		}

		[AOT.MonoPInvokeCallback(typeof(NativeCoreFunctions.ErrorCheckInFromAnotherDeviceDelegate))]
		static void Callback_OnCheckInFromAnotherDevice(int DeviceID)
		{
			if (Instance.OnCheckInFromAnotherDeviceError != null)
			{
				Instance.OnCheckInFromAnotherDeviceError(DeviceID);
			}
		}

		public event Action<int> OnFriendBecameOnline;
		public event Action<int> OnFriendBecameOffline;
		public event Action<int, string> OnFriendStateModified;

		[AOT.MonoPInvokeCallback(typeof(NativeFriendsFunctions.OnFriendBecameOnlineCompleteDelegate))]
		static void Callback_OnFriendBecameOnline(string Label, int AccountID, bool Succeded)
		{
			// Notifications with Succeded false are dropped without any event.
			if (Succeded && Instance.OnFriendBecameOnline != null)
			{
				Instance.OnFriendBecameOnline(AccountID);
			}
		}

		[AOT.MonoPInvokeCallback(typeof(NativeFriendsFunctions.OnFriendBecameOfflineCompleteDelegate))]
		static void Callback_OnFriendBecameOffline(string Label, int AccountID, bool Succeded)
		{
			if (Succeded && Instance.OnFriendBecameOffline != null)
			{
				Instance.OnFriendBecameOffline(AccountID);
			}
		}

		[AOT.MonoPInvokeCallback(typeof(NativeFriendsFunctions.OnFriendStateModifiedCompleteDelegate))]
		static void Callback_OnFriendStateModifiedComplete(string Label, int AccountID, string NewState, bool Succeded)
		{
			if (Succeded && Instance.OnFriendStateModified != null)
			{
				Instance.OnFriendStateModified(AccountID, NewState);
			}
		}
	
		public event Action<SCMessage> OnMessageReceived;
		public bool AutomaticallyDisposeReceivedMessages { get; set; }

		[AOT.MonoPInvokeCallback(typeof(NativeMessageFunctions.OnGetMessagesListenerCompleteDelegate))]
		static void Callback_OnReceivedMessage(string Label, IntPtr MessagePtr, bool Succeded)
		{
			SCMessage Message = new SCMessage(MessagePtr);
			bool Propagated = false;

			if (Succeded && Instance.OnMessageReceived != null)
			{
				Instance.OnMessageReceived(Message);
				Propagated = true;
			}

			if (Instance.AutomaticallyDisposeReceivedMessages || !Propagated)
				Message.Dispose();
		}

		/// <summary>
		/// Each property below queries native code on every read, and nothing is cached.
		/// </summary>
		public EConnectionState ConnectionState
		{
			get { return (EConnectionState)NativeCoreFunctions.GetCurrentConnectionState(); }
		}

		public bool IsSDKSetup
		{
			get { return NativeCoreFunctions.IsSDKSetup(); }
		}

		public int DeviceID
		{
			get { return NativeCoreFunctions.GetDeviceId(); }
		}

		public int AccountID
		{
			get { return NativeCoreFunctions.GetAccountId(); }
		}

		public string UserName
		{
			// PtrToStringAnsi returns null for a null pointer.
			get { return Marshal.PtrToStringAnsi(NativeCoreFunctions.GetUserName()); }
		}

		public string CountryCode
		{
			get { return Marshal.PtrToStringAnsi(NativeCoreFunctions.GetCountryCode()); }
		}

		public float TimeToNextReconnect
		{
			get { return NativeCoreFunctions.GetTimeToNextReconnect(); }
		}

		public float CurrentConnectingTime
		{
			get { return NativeCoreFunctions.GetCurrentConnectingTime(); }
		}

        public float GlobalTimeLockLeft
        {
            get { return NativeCoreFunctions.GetGlobalTimeLockLeft(); }
        }

        public int QuickReconnectionsLeft
        {
            get { return NativeCoreFunctions.GetQuickReconnectionsLeft(); }
        }

        public bool HasCriticalError
        {
            get { return NativeCoreFunctions.GetHasCriticalError(); }
        }

		public EErrorType CurrentCriticalError
		{
			get { return (EErrorType)NativeCoreFunctions.GetCurrentCriticalError(); }
		}

		public string SDKVersion
		{
			get { return Marshal.PtrToStringAnsi(NativeCoreFunctions.GetSDKVersion()); }
		}

		public void ClearPendingAsks()
		{
			NativeCoreFunctions.ClearPendingAsks();
		}

		public void ClearListeners()
		{
			NativeCoreFunctions.ClearListeners();
		}

		ESCLogLevel CurrentLogLevel;
		public ESCLogLevel LogLevel
		{
			get
			{
				return CurrentLogLevel;
			}
			set
			{
				// Native code is updated before the cached value, so the getter reflects the level
				// that was sent.
				NativeLogFunctions.ChangeLogLevel((int)value);
				CurrentLogLevel = value;
			}
		}

		public event Action<string> OnLog;

		[AOT.MonoPInvokeCallback(typeof(NativeLogFunctions.LogDelegate))]
		static void Callback_OnLog(string Line)
		{
			if (Instance.OnLog != null)
			{
                Instance.OnLog(Line);
			}
		}

		#region Time Exchange
		/// <summary>
		/// Gets whether the server time acquired by the SDK is actual or not.
		/// </summary>
		public bool IsTimeActual()
		{
			return NativeTimeFunctions.IsTimeActual();
		}

		/// <summary>
		/// Gets the server time known by the SDK in unix format.
		/// </summary>
		/// <param name="EnsureTimeIsActual">If true, it will throw an exception if the time is not actual.</param>
		public ulong GetServerTime(bool EnsureTimeIsActual)
		{
			return NativeTimeFunctions.GetServerTime(EnsureTimeIsActual);
		}

		/// <summary>
		/// Gets the local time used by the SDK in unix format.
		/// </summary>
		public ulong GetLocalTime()
		{
			return NativeTimeFunctions.GetLocalTime();
		}
		#endregion

		#region CheckIn Extra
		/// <summary>
		/// Device checks in, declaring itself online.
		/// Calling this method requires that the SDK is already in the ready for checkin state. Use or create a login service in case you do not have any network being used that the SDK supports, or use GeoLocation.
		/// If a username is provided when calling CheckIn, it will be validated and set.
		/// </summary>
		/// <param name="WithUserName">An optional username to set when checking in.</param>
		public void CheckIn(string WithUserName = "")
		{
			// Null is turned into a non-null string before marshalling.
			NativeCheckInFunctions.CheckIn(Utils.NotNullString(WithUserName));
		}

		/// <summary>
		/// Device checks in with network, declaring itself online.
		/// If a username is provided when calling CheckIn, it will be validated and set.
		/// </summary>
		/// <param name="WithUserName">An optional username to set when checking in.</param>
		public void CheckInWithNetwork(byte NetworkTypeForCheckin = 0, string NetworkIdForCheckin = "", string WithUserName = "")
		{
			NativeCheckInFunctions.CheckInWithNetwork(NetworkTypeForCheckin, NetworkIdForCheckin, Utils.NotNullString(WithUserName));
		}

		/// <summary>
		/// Register for auto reconnect
		/// </summary>
		public void SetupAutoCheckIn(byte NetworkTypeForCheckin, string NetworkIdForCheckin)
		{
			NativeCheckInFunctions.SetupAutoCheckIn(NetworkTypeForCheckin, NetworkIdForCheckin);
		}

		/// <summary>
		/// Unregister from auto reconnect
		/// </summary>
		public void DisableAutoCheckIn()
		{
			NativeCheckInFunctions.DisableAutoCheckIn();
		}		

		/// <summary>
		/// The counterpart of CheckIn.
		/// Queued messages won't be lost.
		/// </summary>
		public void CheckOut()
		{
			NativeCheckInFunctions.CheckOut();
		}

        public bool IsCheckedIn
        {
            // Relies on the declaration order of EConnectionState. Every state at or after
            // CheckedIn counts as checked in.
            get { return ConnectionState >= EConnectionState.CheckedIn; }
        }
		
		/// <summary>
		/// Returns all the network info
		/// </summary>
		public DataArray<SCNetworkData> GetNetworks()
		{
			IntPtr Ptr = NativeCheckInFunctions.GetNetworks();
			return new DataArray<SCNetworkData>(Ptr);
		}
		#endregion
		
		#region PlayerProfile Extra
		/// <summary>
		/// Gets the player's profile custom data as a string
		/// </summary>
		public string GetCustomDataString()
		{
			IntPtr Ptr = NativePlayerProfileFunctions.GetCustomData();
			return Marshal.PtrToStringAnsi(Ptr);
		}
		
		/// <summary>
		/// Gets the player's profile custom data as an object using JSON deserialization
		/// </summary>
		public T GetCustomDataObject<T>() where T : class
		{
			IntPtr Ptr = NativePlayerProfileFunctions.GetCustomData();
			string Data = Marshal.PtrToStringAnsi(Ptr);
			// The same native custom data as GetCustomDataString, deserialized into T.
			return Utils.DeserializeData<T>(Data);
		}
		#endregion

		#region Ask Helpers
		/// <summary>
		/// Creates an ask of type T.
		/// </summary>
		/// <typeparam name="T">The type of the Ask to create.</typeparam>
		public T CreateAsk<T>() where T : Ask, new()
		{
			return Asks.CreateAsk<T>();
		}

		/// <summary>
		/// Steps run in order: create, configure, subscribe, start. Subscribing before
		/// StartExecution means a synchronous finish is not missed. Requires Instance to be
		/// initialized.
		/// </summary>
		public static void RunAsk<T>(Action<T> ConfigurationCallback, Action<T> OnFinishedCallback) where T : Ask, new()
		{
			T ask = Instance.CreateAsk<T>();
			ConfigurationCallback(ask);
			ask.OnFinished += delegate(Ask FinishedAsk)
				{
					// "as T" yields null if the finished ask is not a T.
					OnFinishedCallback(FinishedAsk as T);
				};
			ask.StartExecution();
		}
		#endregion
	}

	#region EventsHandler
	/// <summary>
	/// Serializable UnityEvent wrappers so these events can be assigned in the Unity inspector.
	/// </summary>
	[Serializable]
	public class LogEvent : UnityEngine.Events.UnityEvent<string>
	{

	}

	[Serializable]
	public class ConnectionStateChangedEvent : UnityEngine.Events.UnityEvent<EConnectionState>
	{

	}

	[Serializable]
	public class SocialEvent : UnityEngine.Events.UnityEvent<ESocialEvent>
	{

	}

	[Serializable]
	public class ErrorVersionTooOldEvent : UnityEngine.Events.UnityEvent<string>
	{

	}


	[Serializable]
	public class ErrorMaintenanceModeDelegateEvent : UnityEngine.Events.UnityEvent<string, long, long>
	{

	}

	[Serializable]
	public class CheckInFromAnotherDeviceEvent : UnityEngine.Events.UnityEvent<int, bool>
	{

	}
	#endregion
}
