// Stand-in for the Swim social SDK's GetMessagesAsk (the SDK's managed part, in the style of the
// vendored asks): fetches the durable messages waiting for the checked-in account.
using System;
using System.Runtime.InteropServices;
using Swim.Social.Internal;

namespace Swim.Social
{
    public class GetMessagesAsk : Ask
    {
        public GetMessagesAsk()
        {
            Result_Messages = new DataArray<SCMessage>(IntPtr.Zero);
        }

        /// <summary>
        /// Never null: an empty array until the answer arrives, and when the ask fails.
        /// </summary>
        public DataArray<SCMessage> Result_Messages { get; private set; }

        protected override void OnExecutionStart()
        {
            NativeMessageFunctions.GetMessages(AskID, Callback_OnGetMessagesComplete);
        }

        [MonoPInvokeCallback(typeof(NativeMessageFunctions.GetMessagesCompleteDelegate))]
        private static void Callback_OnGetMessagesComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, IntPtr MessagesPtr, bool Succeded)
        {
            DataArray<SCMessage> messages = new DataArray<SCMessage>(MessagesPtr);

            GetMessagesAsk ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<GetMessagesAsk>(AskID);
            if (ask == null)
            {
                Debug.LogError("Callback_OnGetMessagesComplete: Ask not found with id: " + AskID);
                return;
            }

            ask.Result_Label = Label;
            ask.Result_Messages = messages;
            ask.MarkAsFinished();
        }
    }
}
