/*
 * Sends an add-network request to native code with a network type byte, an ID string and two
 * flags. It registers three static callbacks, one each for completion, a duplicate and a conflict.
 * Whichever callback native code calls finds the pending ask by AskID. It records which outcome
 * fired in Result_CalledDelegateType, stores the label, the success flag and that outcome's extra
 * data, and marks the ask finished. An AskID with no matching ask is logged and ignored.
 */
using System;
using System.Runtime.InteropServices;
using Swim.Social.Internal;

namespace Swim.Social
{
    public class AddNetworkAsk : Ask
    {
        public AddNetworkAsk()
        {
        }

        public byte NetworkType
        {
            get;
            set;
        }

        public string NetworkID
        {
            get;
            set;
        }

        public bool ForceAdd
        {
            get;
            set;
        }

        public bool ForceReplace
        {
            get;
            set;
        }


        
        #region Implementation Internals
        
        protected override void OnExecutionStart()
        {
            // A null NetworkID reaches native code through Utils.NotNullString, and all three
            // callbacks are handed over together.
            NativeCheckInFunctions.AddNetwork(AskID, NetworkType, Utils.NotNullString(NetworkID), ForceAdd, ForceReplace, Callback_OnAddNetworkComplete, Callback_OnAddNetworkFailedDuplicate, Callback_OnAddNetworkFailedConflict);
        }

        internal void OnAddNetworkComplete(string Label, bool Succeded)
        {
            Result_CalledDelegateType = CalledDelegateType.Complete;
            Result_Label = Label;
            Result_Succeded = Succeded;
            
            MarkAsFinished();
        }

        /// <summary>
        /// Only this outcome fills Result_DuplicateNetworkType; after the others it keeps its
        /// default of 0, so callers should check Result_CalledDelegateType first.
        /// </summary>
        internal void OnAddNetworkFailedDuplicate(string Label, byte NetworkType, bool Succeded)
        {
            Result_CalledDelegateType = CalledDelegateType.FailedDuplicate;
            Result_Label = Label;
            Result_DuplicateNetworkType = NetworkType;
            Result_Succeded = Succeded;

            MarkAsFinished();
        }

        /// <summary>
        /// Only this outcome fills Result_ConflictedPlayer; after the other outcomes it keeps its
        /// default.
        /// </summary>
        internal void OnAddNetworkFailedConflict(string Label, SCPlayerData ConflictedPlayer, bool Succeded)
        {
            Result_CalledDelegateType = CalledDelegateType.FailedConflict;
            Result_Label = Label;
            Result_ConflictedPlayer = ConflictedPlayer;
            Result_Succeded = Succeded;

            MarkAsFinished();
        }


        [MonoPInvokeCallback(typeof(NativeCheckInFunctions.OnAddNetworkCompleteDelegate))]
        private static void Callback_OnAddNetworkComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, bool Succeded)
        {
            AddNetworkAsk ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<AddNetworkAsk>(AskID);
            
            if(ask == null)
            {
                Debug.LogError("Callback_OnAddNetworkComplete: Ask not found with id: " + AskID);
                return;
            }

            ask.OnAddNetworkComplete(Label, Succeded);
        }

        [MonoPInvokeCallback(typeof(NativeCheckInFunctions.OnAddNetworkFailedDuplicateDelegate))]
        private static void Callback_OnAddNetworkFailedDuplicate(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, byte NetworkType, bool Succeded)
        {
            AddNetworkAsk ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<AddNetworkAsk>(AskID);
            
            if(ask == null)
            {
                Debug.LogError("Callback_OnAddNetworkFailedDuplicate: Ask not found with id: " + AskID);
                return;
            }

            ask.OnAddNetworkFailedDuplicate(Label, NetworkType, Succeded);
        }

        [MonoPInvokeCallback(typeof(NativeCheckInFunctions.OnAddNetworkFailedConflictDelegate))]
        private static void Callback_OnAddNetworkFailedConflict(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, IntPtr ConflictedPlayerPointer, bool Succeded)
        {
            // The native pointer is wrapped before the lookup, so this happens even when no ask
            // matches.
            SCPlayerData ConflictedPlayer = new SCPlayerData(ConflictedPlayerPointer);
            
            AddNetworkAsk ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<AddNetworkAsk>(AskID);
            
            if(ask == null)
            {
                Debug.LogError("Callback_OnAddNetworkFailedConflict: Ask not found with id: " + AskID);
                return;
            }

            ask.OnAddNetworkFailedConflict(Label, ConflictedPlayer, Succeded);
        }
        #endregion Implementation Internals


        /// <summary>
        /// Tells which native callback ended the ask and so which result fields hold data:
        /// FailedDuplicate fills Result_DuplicateNetworkType, and FailedConflict fills
        /// Result_ConflictedPlayer.
        /// </summary>
        public enum CalledDelegateType
        {
            Complete,
            FailedDuplicate,
            FailedConflict
        }


        public bool Result_Succeded
        {
            get;
            private set;
        }

        public byte Result_DuplicateNetworkType
        {
            get;
            private set;
        }

        public SCPlayerData Result_ConflictedPlayer
        {
            get;
            private set;
        }

        public AddNetworkAsk.CalledDelegateType Result_CalledDelegateType
        {
            get;
            private set;
        }
    }
}
