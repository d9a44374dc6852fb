/*
 * Holds the mutable state of one played level session: the active level and planet, boss and horde
 * flags, timing and health tracking, reward and kill counters, button usage, collectibles and
 * player ghosts, plus two small serializable records. reset returns a session to its starting
 * values and calls clearCounts, which zeros only the counters so they can also be cleared on their
 * own.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs an id of any type with an integer value.
/// </summary>
[System.Serializable]
public class SavedLevel<T>
{
    public T id;

    public int value;
}

[System.Serializable]
public class SessionPlayerGhostData
{
    public string name;
    public int level;

    public SessionPlayerGhostData(string name, int level)
    {
        this.name = name;
        this.level = level;
    }
}

public class SessionData
{
	public int activeLevel;
	public bool isBossLevel;
    public bool isHordeSession;
    public float hordeTimelimit;
	public PlanetIds activePlanet;
	public Mission mission;
    public LiveEvent liveEvent;
    public HordeLevelConfig hordeLevelConfig;

	public float startTimestamp;
	public float lowestPlayerHealthPercentage;
	public float finalPlayerHealthPercentage;

	public int mandatoryObjectivesXpAmount;
	public int mandatoryObjectivesCoinsAmount;

	public int optionalObjectivesXpAmount;
	public int optionalObjectivesCoinsAmount;

	public int enemySpawnCount;
	public int enemyKillCount;
	public int enemyXpAmount;
	public int enemyCoinsAmount;

	public int attackButtonUse;
	public int skillIndex0ButtomUse;
	public int skillIndex1ButtomUse;
	public int skillIndex2ButtomUse;

	public int collectedGemCount;
	public int collectedCoinCount;
	public int collectedCrystalCount;

	public Vector2 mapSize;

    public int failureCountInCurrentMission;

    public bool optionsPanelVisited;

    public bool shouldUltraBossDropAnimationPlay;
	public bool shouldSkipAfterAnimation;
    public bool isPlayingPreviousCompletedLevel;

    public List<SessionPlayerGhostData> playerGhosts;
    public string goblinStatus;

    public LevelEndState levelReturnState;

	/// <summary>
	/// Leaves every field at its type default, with playerGhosts null, until reset is called.
	/// </summary>
	public SessionData()
	{
		
	}

	/// <summary>
	/// Fields it does not assign, such as mission, hordeTimelimit, finalPlayerHealthPercentage and
	/// attackButtonUse, keep their previous values.
	/// </summary>
	public void reset()
	{
        optionsPanelVisited = false;
		failureCountInCurrentMission = 0;

		activeLevel = 0;
		levelReturnState = LevelEndState.STATE_NONE;
		activePlanet = PlanetIds.PLANET_JUNGLE;
		startTimestamp = -1;
		clearCounts();
		mapSize = new Vector2(20, 30);
		skillIndex0ButtomUse = 0;
		skillIndex1ButtomUse = 0;
		skillIndex2ButtomUse = 0;
	    playerGhosts = new List<SessionPlayerGhostData>();
        lowestPlayerHealthPercentage = 1;

		shouldSkipAfterAnimation = false;

		isBossLevel = false;
        liveEvent = null;

	    isHordeSession = false;
	    hordeLevelConfig = null;

	    goblinStatus = "empty";
	}

	/// <summary>
	/// Also zeroes failureCountInCurrentMission, so clearing counts mid-mission resets the failure
	/// tally too.
	/// </summary>
	public void clearCounts()
	{
		collectedGemCount = 0;
		collectedCoinCount = 0;
		collectedCrystalCount = 0;

		enemyKillCount = 0;
		enemySpawnCount = 0;

		mandatoryObjectivesXpAmount = 0;
		mandatoryObjectivesCoinsAmount = 0;

		optionalObjectivesXpAmount = 0;
		optionalObjectivesCoinsAmount = 0;

		enemyXpAmount = 0;
		enemyCoinsAmount = 0;

		failureCountInCurrentMission = 0;
	}
}
