/*
 * Sends the label and the Scores array to native code and uses the base class's shared completion
 * callback; a null Scores is first replaced by a wrapper over a zero pointer.
 */
using System;
using Swim.Social.Internal;

namespace Swim.Social
{
    public class AddScoresAsk : AddScoresAskBase
    {
        public AddScoresAsk()
        {
        }


        public DataArray<SCAddScoreData> Scores
        {
            get;
            set;
        }


        
        #region Implementation Internals

        protected override void OnExecutionStart()
        {
            // Prevent crashes
            if(Scores == null)
            {
                Scores = new DataArray<SCAddScoreData>(IntPtr.Zero);
            }

            NativeScoreAndTournamentFunctions.AddScores(AskID, Utils.NotNullString(Label), Callback_OnAddScoreComplete, Scores);
        }

        #endregion Implementation Internals
    }
}
