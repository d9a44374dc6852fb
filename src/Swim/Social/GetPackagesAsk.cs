// Stand-in for the Swim social SDK's GetPackagesAsk (the SDK's managed part, in the style of the
// vendored asks): fetches the packages stored for the given accounts.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Swim.Social.Internal;

namespace Swim.Social
{
    public class GetPackagesAsk : Ask
    {
        public GetPackagesAsk()
        {
            AccountIDs = new List<int>();
            Result_Packages = new DataArray<SCPackageData>(IntPtr.Zero);
        }

        public List<int> AccountIDs { get; private set; }

        public bool Result_Succeded { get; private set; }

        public DataArray<SCPackageData> Result_Packages { get; private set; }

        protected override void OnExecutionStart()
        {
            // ToArray copies the list, so accounts added to AccountIDs after the ask starts are
            // not part of this request; the length goes along because the native side gets a bare
            // array.
            int[] accountIDs = AccountIDs.ToArray();
            NativePackageFunctions.GetPackages(AskID, accountIDs, accountIDs.Length, Callback_OnGetPackagesComplete);
        }

        /// <summary>
        /// The callback is static, so it reaches its ask only through the AskID kept in SocialSDK's
        /// AskManager.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativePackageFunctions.GetPackagesCompleteDelegate))]
        private static void Callback_OnGetPackagesComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, IntPtr PackagesPtr, bool Succeded)
        {
            DataArray<SCPackageData> packages = new DataArray<SCPackageData>(PackagesPtr);

            // The lookup also removes the ask, so a second callback with the same AskID only logs
            // this error and leaves the results alone.
            GetPackagesAsk ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<GetPackagesAsk>(AskID);
            if (ask == null)
            {
                Debug.LogError("Callback_OnGetPackagesComplete: Ask not found with id: " + AskID);
                return;
            }

            ask.Result_Label = Label;
            ask.Result_Packages = packages;
            ask.Result_Succeded = Succeded;
            // All results are set before the ask is marked finished.
            ask.MarkAsFinished();
        }
    }
}
