using UnityEngine;

/// <summary>
/// Tile of a horde event; its progress is the share of the event's horde level already cleared.
/// </summary>
public class LiveEventsHordeTileHandler : LiveEventsTileHandler
{
	/// <summary>
	/// 1 for a horde level finished before, the completed waves over the waves (one reward each)
	/// for the level being played, 0 for a level not reached yet.
	/// </summary>
	public float GetProgress()
	{
		int highestCompletedLevel = GameData.Instance.getHordeHighestCompletedLevel();
		if (_liveEvent.hordeLevel < highestCompletedLevel)
			return 1f;
		if (_liveEvent.hordeLevel > highestCompletedLevel || _liveEvent.rewards.Count == 0)
			return 0f;
		return Mathf.Clamp01((float)GameData.Instance.getHordeCompletedWaves() / _liveEvent.rewards.Count);
	}
}
