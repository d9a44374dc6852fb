/*
 * Hooks a SocialSDK's device-conflict, version, connection-state and message events to two public
 * callbacks and to automatic reconnection, and builds the settings that start the SDK. Initialize
 * stores the SDK instance that the ConfigurableSDKSettings overload of Connect and the reconnect
 * coroutine rely on. Both Connect overloads fill an SDKSettingsData, pass it to Setup inside a
 * using block, then call SwimStart(true).
 */
using Newtonsoft.Json;
using Swim.EventArchetype;
using Swim.GameScreen;
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Swim.Updater;

namespace Swim.Social
{
    public class DefaultConnectionService : ISwimService, ISwimConnectionService
    {
        private const string CertPath = "ca.pem";

        private const string blowfishIV = "BLOWFISH_KEY_PLACEHOLDER";
        private const string blowfishPWD = "BLOWFISH_PASSWORD_PLACEHOLDER";
        public const string SWIMEnvironmentType = "PRODUCTION";

        private SocialSDK SDKInstance;

        /// <summary>
        /// Both callbacks start as empty lambdas, so the handlers can invoke them without a null
        /// check unless a caller assigns null.
        /// </summary>
        public Action LoginFromAnotherDevice = () => { 	};
        public Action IncorrectGameVersion = () => { };

        /// <summary>
        /// Used only when DefaultNetworkIdToCheckin is non-empty; Connect casts it to byte, so 260
        /// would become 4.
        /// </summary>
        public int DefaultNetworkTypeToCheckin = 4;
        public string DefaultNetworkIdToCheckin = string.Empty;

        public void Initialize(SocialSDK SDK)
        {
            SDKInstance = SDK;

            SDK.OnCheckInFromAnotherDeviceError += SDK_OnCheckInFromAnotherDeviceError;
            SDK.OnMaintananceModeError += SDK_OnMaintananceModeError;
            SDK.OnVersionTooOldError += SDK_OnVersionTooOldError;
            SDK.OnConnectionStateChanged += SDK_OnConnectionStateChanged;
            SDK.OnMessageReceived += SdkOnOnMessageReceived;
        }
        private static void EmptyAction()
        {

        }

        /// <summary>
        /// Durable messages are ignored; for the login-elsewhere message the SDK checks out before
        /// the callback runs.
        /// </summary>
        private void SdkOnOnMessageReceived(SCMessage scMessage)
        {
            if (scMessage.IsDurable == false)
            {
                if (scMessage.Body == "LoginFromAnotherDevice")
                {
                    SocialSDK.Instance.CheckOut();

                    LoginFromAnotherDevice();
                }
            }
        }

        private void SDK_OnVersionTooOldError(string RequiredVersion)
        {
            IncorrectGameVersion();
        }

        private void SDK_OnMaintananceModeError(string Message, long EndTime, long ActualTime)
        {

        }

        private void SDK_OnConnectionStateChanged(EConnectionState NewConnectionState)
        {
            if(NewConnectionState.Equals(EConnectionState.WaitingForManualReconnect))
            {
                // The coroutine runs on the stored SDK instance, so Initialize must have been
                // called first.
                SDKInstance.StartCoroutine(ReconnectWhenReady());
            }
        }

        private void SDK_OnCheckInFromAnotherDeviceError(int AccountID)
        {
            LoginFromAnotherDevice();
        }



        private IEnumerator ReconnectWhenReady()
        {
            // Checks once per frame and keeps waiting for as long as the device stays offline.
            while (InternetConnectionManager.Instance.isConnected() == false)
            {
                yield return null;
            }

            SocialSDK.Instance.ManuallyReconnect();
        }

        public void Connect(int appId, string swimServerAddres, int swimServerPort)
        {
            // Setup runs before the using block disposes the settings, and SwimStart runs only
            // after that.
            using (SDKSettingsData SettingsData = SDKSettingsData.Construct())
            {
                SettingsData.UDID = string.Empty;
                SettingsData.ServerAddress = swimServerAddres;
                SettingsData.AppId = appId;
                SettingsData.GameVersion = Application.version;
                SettingsData.ServerPort = swimServerPort;
                SettingsData.BlowFishKey = blowfishIV;
                SettingsData.BlowFishPassword = blowfishPWD;
                SettingsData.ServerCAPath = CertPath;


                // With an empty id the auto check-in fields keep whatever
                // SDKSettingsData.Construct gave them.
                if (!string.IsNullOrEmpty(DefaultNetworkIdToCheckin))
                {
                    SettingsData.NetworkIdUsedForAutoCheckin = DefaultNetworkIdToCheckin;
                    SettingsData.NetworkTypeUsedForAutoCheckin = (byte)DefaultNetworkTypeToCheckin;
                }

                SocialSDK.Instance.Setup(SettingsData);

            }

            SocialSDK.Instance.SwimStart(true);
        }

        /// <summary>
        /// Uses SDKInstance rather than SocialSDK.Instance, so calling it before Initialize throws
        /// a NullReferenceException.
        /// </summary>
        public void Connect(ConfigurableSDKSettings Settings)
        {
            using (SDKSettingsData SettingsData = SDKSettingsData.Construct())
            {
                Settings.FillSDKSettingsData(SettingsData);

                SDKInstance.Setup(SettingsData);
            }


            SDKInstance.SwimStart(true);
        }
    }
}
