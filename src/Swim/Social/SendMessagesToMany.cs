// Stand-in for the Swim social SDK's SendMessagesToMany ask (the SDK's managed part, in the style of
// the vendored asks): sends the added messages to every listed account.
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Swim.Social.Internal;

namespace Swim.Social
{
    public class SendMessagesToMany : Ask
    {
        private readonly List<SCMessage> Messages = new List<SCMessage>();

        public SendMessagesToMany()
        {
            AccountIDs = new List<int>();
        }

        public List<int> AccountIDs { get; private set; }

        /// <summary>
        /// A durable message waits on the server until fetched; a non-durable one reaches only a
        /// device that is online now.
        /// </summary>
        public void AddMesage(string Label, string Body, bool IsDurable)
        {
            Messages.Add(new SCMessage { Label = Label, Body = Body, IsDurable = IsDurable });
        }

        protected override void OnExecutionStart()
        {
            int[] accountIDs = AccountIDs.ToArray();
            NativeMessageFunctions.SendMessagesToMany(AskID, accountIDs, accountIDs.Length, new DataArray<SCMessage>(Messages.ToArray()), Callback_OnSendMessagesComplete);
        }

        [MonoPInvokeCallback(typeof(NativeMessageFunctions.SendMessagesCompleteDelegate))]
        private static void Callback_OnSendMessagesComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, bool Succeded)
        {
            SendMessagesToMany ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<SendMessagesToMany>(AskID);
            if (ask == null)
            {
                Debug.LogError("Callback_OnSendMessagesComplete: Ask not found with id: " + AskID);
                return;
            }

            ask.Result_Label = Label;
            ask.MarkAsFinished();
        }
    }
}
