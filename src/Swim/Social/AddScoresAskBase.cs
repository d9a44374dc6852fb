/*
 * Shared base for score submissions, holding the Label that subclasses send and one static
 * completion callback that they pass to native code. The callback wraps the returned score array
 * and looks up the pending ask by AskID as AddScoresAskBase, so any subclass matches. It then
 * stores the label, scores and success flag and marks the ask finished. An unknown AskID is logged
 * and dropped.
 */
using System;
using System.Runtime.InteropServices;
using Swim.Social.Internal;

namespace Swim.Social
{
    public abstract class AddScoresAskBase : Ask
    {
        protected AddScoresAskBase()
        {
        }


        public string Label
        {
            get;
            set;
        }


        
        #region Implementation Internals

        internal void OnAddScoreComplete(string Label, DataArray<SCAddScoreData> ScoresAdded, bool Succeded)
        {
            Result_Label = Label;
            Result_Scores = ScoresAdded;
            Result_Succeded = Succeded;
            
            MarkAsFinished();
        }


        /// <summary>
        /// Protected so that each subclass can pass it to its own native call.
        /// </summary>
        [MonoPInvokeCallback(typeof(NativeScoreAndTournamentFunctions.AddScoreCompleteDelegate))]
        protected static void Callback_OnAddScoreComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)]string Label, IntPtr ScoreDataArrayPtr, bool Succeded)
        {
            DataArray<SCAddScoreData> scoresArray = new DataArray<SCAddScoreData>(ScoreDataArrayPtr);

            AddScoresAskBase ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<AddScoresAskBase>(AskID);

            if(ask == null)
            {
                Debug.LogError("Callback_OnAddScoreComplete: Ask not found with id: " + AskID);
                return;
            }

            ask.OnAddScoreComplete(Label, scoresArray, Succeded);
        }
        #endregion Implementation Internals


        public bool Result_Succeded
        {
            get;
            private set;
        }

        public DataArray<SCAddScoreData> Result_Scores
        {
            get;
            set;
        }
    }
}
