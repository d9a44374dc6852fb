// Stand-in for the Swim social SDK's SetNameAsk (the SDK's managed part, in the style of the vendored
// asks): sets the checked-in account's user name.
using System.Runtime.InteropServices;
using Swim.Social.Internal;

namespace Swim.Social
{
    public class SetNameAsk : Ask
    {
        public string NewName { get; set; }

        protected override void OnExecutionStart()
        {
            NativePlayerProfileFunctions.SetName(AskID, Utils.NotNullString(NewName), Callback_OnSetNameComplete);
        }

        [MonoPInvokeCallback(typeof(NativePlayerProfileFunctions.SetNameCompleteDelegate))]
        private static void Callback_OnSetNameComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, bool Succeded)
        {
            SetNameAsk ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<SetNameAsk>(AskID);
            if (ask == null)
            {
                Debug.LogError("Callback_OnSetNameComplete: Ask not found with id: " + AskID);
                return;
            }

            ask.Result_Label = Label;
            ask.MarkAsFinished();
        }
    }
}
