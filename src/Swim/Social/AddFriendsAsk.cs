/*
 * Asks native code to add friends by the listed account IDs and the given networks, and receives
 * the answer through a static callback. OnExecutionStart copies the IDs into an array and passes
 * it with its count, AskID and the callback. When native code calls back with that AskID, the
 * callback finds the pending ask through SocialSDK, stores the label, success flag and friend
 * array, and marks the ask finished.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Swim.Social.Internal;

namespace Swim.Social
{
    public class AddFriendsAsk : Ask
    {
        public AddFriendsAsk()
        {
            AccountIDs = new List<int>();
        }

        public string Label
        {
            get;
            set;
        }

        public List<int> AccountIDs
        {
            get;
            private set;
        }

        public DataArray<SCNetworkData> Networks
        {
            get;
            set;
        }


        
        #region Implementation Internals
        
        protected override void OnExecutionStart()
        {
            int[] accountIDs = AccountIDs.ToArray();

            if(Networks == null)
            {
                // A null Networks is replaced by a wrapper over a zero pointer, so the native call
                // always receives a DataArray.
                Networks = new DataArray<SCNetworkData>(IntPtr.Zero);
            }

            NativeFriendsFunctions.AddFriends(AskID, Utils.NotNullString(Label), Callback_OnAddFriendsComplete, accountIDs, AccountIDs.Count, Networks);
        }

        internal void OnAddFriendsComplete(string Label, DataArray<SCPlayerData> FriendsArray, bool Succeded)
        {
            Result_Label = Label;
            Result_Succeded = Succeded;
            Result_Friends = FriendsArray;
            
            MarkAsFinished();
        }


        /// <summary>
        /// The callback is static and tagged MonoPInvokeCallback so native code can call it; the
        /// instance is found again from AskID, and an unknown ID is logged and dropped.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativeFriendsFunctions.OnAddFriendsCompleteDelegate))]
        private static void Callback_OnAddFriendsComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, IntPtr FriendsArrayPtr, bool Succeded)
        {
            DataArray<SCPlayerData> friendsArray = new DataArray<SCPlayerData>(FriendsArrayPtr);

            AddFriendsAsk ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<AddFriendsAsk>(AskID);

            if(ask == null)
            {
                Debug.LogError("Callback_OnAddFriendsComplete: Ask not found with id: " + AskID);
                return;
            }

            ask.OnAddFriendsComplete(Label, friendsArray, Succeded);
        }
        #endregion Implementation Internals


        public DataArray<SCPlayerData> Result_Friends
        {
            get;
            private set;
        }

        public bool Result_Succeded
        {
            get;
            private set;
        }
    }
}
