/*
 * Extends the info panel for horde events. It fills a reward progress bar from the event's rewards
 * and the tile's progress, then checkmarks the rewards already gained.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class LiveEventsHordeInfoPanelHandler : LiveEventsInfoPanelHandler
{
	[Header( "Horde Info Panel Specifics" )]
	public RewardProgressBar RewardProgressBarHandler;

	protected LiveEventsHordeTileHandler LiveEventsHordeTileHandlerReference;

	protected override void SetUpInfo()
	{
		base.SetUpInfo();

		// This cast throws InvalidCastException unless the base assigned a horde tile handler or
		// null.
		LiveEventsHordeTileHandlerReference = ( LiveEventsHordeTileHandler )LiveEventsTileHandlerReference;

		RewardProgressBarHandler.clearRewards();

		for( int i = 0; i < _liveEvent.rewards.Count; i++ )
		{
			// Rewards with a non-empty chestName pass RewardChest; currency rewards pass null.
			RewardProgressBarHandler.addReward( _liveEvent.rewards[ i ].rewardType, _liveEvent.rewards[ i ].amount, _liveEvent.rewards[ i ].chestName == string.Empty ? null : RewardChest );
		}

		float Progress = LiveEventsHordeTileHandlerReference.GetProgress();

		RewardProgressBarHandler.setProgress( Progress );

		// The gained count is read after setProgress, and rewards are checked from the first
		// onward.
		for( int i = 0; i < RewardProgressBarHandler.getNumberOfGainedRewards(); i++ )
		{
			RewardProgressBarHandler.checkmarkReward( i );
		}
	}
}
