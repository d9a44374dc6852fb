// Stand-in for the Swim social SDK's SendPackageStringAsk (the SDK's managed part, in the style of the
// vendored asks): stores a string package (the game's profile) for the checked-in account.
using System.Runtime.InteropServices;
using Swim.Social.Internal;

namespace Swim.Social
{
    public class SendPackageStringAsk : Ask
    {
        public string PackageContents { get; set; }

        public bool Result_Succeded { get; private set; }

        protected override void OnExecutionStart()
        {
            NativePackageFunctions.SendPackageString(AskID, Utils.NotNullString(PackageContents), Callback_OnSendPackageComplete);
        }

        [MonoPInvokeCallback(typeof(NativePackageFunctions.SendPackageCompleteDelegate))]
        private static void Callback_OnSendPackageComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, bool Succeded)
        {
            SendPackageStringAsk ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<SendPackageStringAsk>(AskID);
            if (ask == null)
            {
                Debug.LogError("Callback_OnSendPackageComplete: Ask not found with id: " + AskID);
                return;
            }

            ask.Result_Label = Label;
            ask.Result_Succeded = Succeded;
            ask.MarkAsFinished();
        }
    }
}
