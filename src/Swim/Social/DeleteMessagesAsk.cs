// Stand-in for the Swim social SDK's DeleteMessagesAsk (the SDK's managed part, in the style of the
// vendored asks): deletes the listed messages of the checked-in account, or all of them when none is listed.
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Swim.Social.Internal;

namespace Swim.Social
{
    public class DeleteMessagesAsk : Ask
    {
        public DeleteMessagesAsk()
        {
            MessageIDs = new List<uint>();
        }

        public List<uint> MessageIDs { get; private set; }

        public bool Result_Succeded { get; private set; }

        protected override void OnExecutionStart()
        {
            uint[] messageIDs = MessageIDs.ToArray();
            NativeMessageFunctions.DeleteMessages(AskID, messageIDs, messageIDs.Length, Callback_OnDeleteMessagesComplete);
        }

        [MonoPInvokeCallback(typeof(NativeMessageFunctions.DeleteMessagesCompleteDelegate))]
        private static void Callback_OnDeleteMessagesComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, bool Succeded)
        {
            DeleteMessagesAsk ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<DeleteMessagesAsk>(AskID);
            if (ask == null)
            {
                Debug.LogError("Callback_OnDeleteMessagesComplete: Ask not found with id: " + AskID);
                return;
            }

            ask.Result_Label = Label;
            ask.Result_Succeded = Succeded;
            ask.MarkAsFinished();
        }
    }
}
