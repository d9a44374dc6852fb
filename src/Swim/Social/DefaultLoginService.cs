/*
 * Drives the social SDK login for a Facebook id. LoginWithFacebook stores the network, id and
 * login type together with a deferred action. That action runs at once if the SDK is checked in,
 * or otherwise when it next reports CheckedIn. Depending on the login type it adds the network,
 * force-adds it, or checks in with it, and it reports through ConflictOccured, LoginErrorOccured
 * and LoginSuccessfull. Each of those callbacks fires once and is then replaced with an empty
 * action, so callers must assign them again before each attempt.
 */
using System;
using Raven.Execute;

namespace Swim.Social
{
    public class DefaultLoginService : ISwimService, ISwimLoginService
    {
        /// <summary>
        /// Account that held the network in the last conflict. 0 means none, and it is cleared once
        /// that account has been messaged.
        /// </summary>
        private uint lastConflictAccountId = 0;
        /// <summary>
        /// Set only by the remote-profile path, so check-in events raise callbacks only for
        /// check-ins started here.
        /// </summary>
        private bool isCheckinInProgress = false;
        private int deferredNetworkType = 0;
        private string deferredNetworkId = null;
        private LoginType deferredLoginType = LoginType.Initial;
        private bool deferredLock = false;
        
        private SocialSDK SDKInstance = null;

        public DefaultLoginService()
        {
        }

        /// <summary>
        /// These start as empty delegates so they can be invoked without a null check.
        /// </summary>
        public Action ConflictOccured = delegate { };
        public Action LoginErrorOccured = delegate { };
        public Action LoginSuccessfull = delegate { };

        /// <summary>
        /// Must run before any other method, since the rest use SDKInstance.
        /// </summary>
        public void Initialize(SocialSDK SDK)
        {
            SDKInstance = SDK;
            SDKInstance.OnSocialEvent += SdkInstanceOnOnSocialEvent;
            SDKInstance.OnConnectionStateChanged += SdkInstanceOnOnConnectionStateChanged;
        }

        private void SdkInstanceOnOnConnectionStateChanged(EConnectionState eConnectionState)
        {
            if (eConnectionState == EConnectionState.CheckedIn)
            {
                // The account id is stored before the deferred login runs.
                GameData.Instance.SetLastSWIMAccountID(SDKInstance.AccountID);
                ExecuteDeferredLogin();
            }
        }

        private void SdkInstanceOnOnSocialEvent(ESocialEvent eSocialEvent)
        {
            if (eSocialEvent == ESocialEvent.CheckInComplete)
            {
                if (isCheckinInProgress)
                {
                    LoginSuccessfull();
                    LoginSuccessfull = EmptyAction;
                }
                
                // Unlike the failure branch, completion clears the flag even when no check-in was
                // pending.
                isCheckinInProgress = false;
            }
            else if (eSocialEvent == ESocialEvent.CheckInFailed)
            {
                if (isCheckinInProgress)
                {
                    LoginErrorOccured();
                    LoginErrorOccured = EmptyAction;
                    isCheckinInProgress = false;
                }
            }
        }

        static void EmptyAction()
        {
            
        }

        public void LoginWithFacebook(LoginType LoginType, string FacebookId)
        {
            // Restart may fill the deferred fields, but the lines below overwrite them. Once the
            // SDK reports CheckedIn, it is the Facebook login that runs.
            Restart();
            
            deferredNetworkType = 1;
            deferredNetworkId = FacebookId;
            deferredLoginType = LoginType;
            deferredLogin = DeferredFacebookLogin;

            // Otherwise the login waits for the CheckedIn state change.
            if(SDKInstance.ConnectionState == EConnectionState.CheckedIn)
                ExecuteDeferredLogin();
        }

        public void Restart(Action afterAction = null)
        {
            if(afterAction == null)
                afterAction = EmptyAction;

            // Does nothing, and drops afterAction, unless the SDK has a critical error and is
            // disconnected.
            if (SDKInstance.HasCriticalError && SDKInstance.ConnectionState == EConnectionState.Disconnected)
            {
                SocialSDK.Instance.ResetCriticalErrorState();

                // Restarts with the stored Facebook id if the Facebook manager reports a login,
                // and otherwise with network type 4 and no id.
                if (FBManager.IsLoggedIn)
                {
                    deferredNetworkType = 1;
                    deferredNetworkId = GameData.Instance.GetPlayerFaceBookID();
                }
                else
                {
                    deferredNetworkType = 4;
                    deferredNetworkId = null;
                }
                
                deferredLoginType = LoginType.Initial;
                deferredLogin = afterAction;
                
                SocialSDK.Instance.SwimStart(true);
            }
        }

        private System.Action deferredLogin = EmptyAction;
        /// <summary>
        /// Resets to the empty action after running, so each stored login runs at most once.
        /// </summary>
        private void ExecuteDeferredLogin()
        {
            deferredLogin();
            deferredLogin = EmptyAction;
        }
        
        private void DeferredFacebookLogin()
        {
            switch (deferredLoginType)
            {
                case LoginType.Initial:
                    FacebookInitialLogin(deferredNetworkId);
                    break;
                case LoginType.ContinueWithLocalProfile:
                    FacebookContinueWithLocalLogin(deferredNetworkId);
                    break;
                case LoginType.ContinueWithRemoteProfile:
                    FacebookContinueWithRemoteLogin(deferredNetworkId);
                    break;
            }
        }

        private void FacebookInitialLogin(string facebookId)
        {
            var networks = SocialSDK.Instance.GetNetworks();
            // A type 1 network already on this account counts as a conflict at once, without a
            // server request. Each element copy is disposed by the using block.
            for (int i = 0; i < networks.Length; i++)
            {
                using (var network = networks.GetArrayElementCopy(i))
                {
                    if (network.NetworkType == 1)
                    {
                        ConflictOccured();
                        ConflictOccured = EmptyAction;
                        return;
                    }
                }
            }
            
            SocialSDK.RunAsk<AddNetworkAsk>(
                ask =>
                {
                    ask.NetworkType = 1;
                    ask.NetworkID = facebookId;
                },
                finished =>
                {
                    // Only failures are reported here. A server conflict also records the other
                    // account's id for the local-profile path.
                    if (!finished.Result_Succeded)
                        switch (finished.Result_CalledDelegateType)
                        {
                            case AddNetworkAsk.CalledDelegateType.FailedConflict:
                                lastConflictAccountId = finished.Result_ConflictedPlayer.AccountId;
                                ConflictOccured();
                                ConflictOccured = EmptyAction;
                                break;
                            default:
                                LoginErrorOccured();
                                LoginErrorOccured = EmptyAction;
                                break;
                        }
                }
            );
        }

        private void FacebookContinueWithLocalLogin(string facebookId)
        {
            SocialSDK.RunAsk<AddNetworkAsk>(
                ask =>
                {
                    ask.NetworkType = 1;
                    ask.NetworkID = facebookId;
                    // Same request as the initial path, with both force flags set.
                    ask.ForceAdd = true;
                    ask.ForceReplace = true;
                },
                finished =>
                {
                    if (!finished.Result_Succeded)
                    {
                        LoginErrorOccured();
                        LoginErrorOccured = EmptyAction;
                    }
                    else
                    {
                        // A recorded conflict means another account had this network, so that
                        // account is sent a message.
                        if (lastConflictAccountId > 0)
                            SendMessageAboutAddNetworkSteal();
                        
                        LoginSuccessfull();
                        LoginSuccessfull = EmptyAction;
                    }
                }
            );
        }

        private void SendMessageAboutAddNetworkSteal()
        {
            SocialSDK.RunAsk<SendMessagesToMany>(
                ask =>
                {
                    ask.AccountIDs.Add((int)lastConflictAccountId);
                    ask.AddMesage("Internal", "LoginFromAnotherDevice", false);
                },
                finished =>
                {
                    // Cleared whatever the result of the send.
                    lastConflictAccountId = 0;
                }
            );
        }

        private void FacebookContinueWithRemoteLogin(string facebookId)
        {
            // Set before the check-in so that its CheckInComplete or CheckInFailed event reaches
            // the callbacks.
            isCheckinInProgress = true;
            SDKInstance.CheckInWithNetwork(1, facebookId, string.Empty);
        }
    }
}
