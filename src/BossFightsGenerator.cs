/*
 * Builds a boss fight config for a mission from three parts: an enemy type drawn from the
 * mission's planet, one action container from each of three groups, and three star conditions. The
 * enemy pick reseeds Unity's shared random generator with the mission index before anything else
 * is drawn. So the same index and the same input lists give the same fight.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossFightsGenerator
{
	public static BossFightConfig GenerateRandomBossFight(int missionIndex, List<BossActionContainer> bossActionsGoupA, List<BossActionContainer> bossActionsGoupB, List<BossActionContainer> bossActionsGoupC)
	{
		EnemyIds randomEnemyType = getRandomEnemyType(missionIndex);
		BossFightConfig bossFightConfig = (BossFightConfig)ScriptableObject.CreateInstance(typeof(BossFightConfig));
		bossFightConfig.ActionContainers.Add(getRandomActionContainer(bossActionsGoupA));
		bossFightConfig.ActionContainers.Add(getRandomActionContainer(bossActionsGoupB));
		bossFightConfig.ActionContainers.Add(getRandomActionContainer(bossActionsGoupC));
		bossFightConfig.EnemyType = randomEnemyType;
		bossFightConfig.starConditions = getRandomStarConditions();
		return bossFightConfig;
	}

	private static StarConditionScript[] getRandomStarConditions()
	{
		// Copied so that removing picks leaves the shared list intact. It needs at least three
		// entries, and the three picks come from distinct positions.
		List<StarConditionScript> list = new List<StarConditionScript>(GameData.Instance.randomStarConditions);
		StarConditionScript[] array = new StarConditionScript[3];
		for (int i = 0; i < 3; i++)
		{
			int index = Random.Range(0, list.Count);
			array[i] = list[index];
			list.RemoveAt(index);
		}
		return array;
	}

	private static BossActionContainer getRandomActionContainer(List<BossActionContainer> bossActions)
	{
		return bossActions[Random.Range(0, bossActions.Count)];
	}

	private static EnemyIds getRandomEnemyType(int missionIndex)
	{
		// Also leaves the global random state reseeded for any later Random call.
		Random.InitState(missionIndex);
		PlanetIds missionPlanetType = getMissionPlanetType(missionIndex);
		EnemyIds[] enemyIdsOnPlanet = EnemyConfig.getEnemyIdsOnPlanet(missionPlanetType, int.MaxValue);
		int num = Random.Range(0, enemyIdsOnPlanet.Length);
		EnemyIds result = enemyIdsOnPlanet[num];
		return result;
	}

	private static PlanetIds getMissionPlanetType(int missionIndex)
	{
		GalaxyConfig galaxyConfigPrefab = GameData.Instance.GalaxyConfigPrefab;
		// Converts the global mission index into sector, system and position within the system,
		// and uses them to look up the mission's planet.
		int systemOfLevel = galaxyConfigPrefab.GetSystemOfLevel(missionIndex);
		int sectorOfLevel = galaxyConfigPrefab.GetSectorOfLevel(missionIndex);
		int missionIndexRelativeToSystem = galaxyConfigPrefab.GetMissionIndexRelativeToSystem(missionIndex);
		PlanetInfo planetInfo = galaxyConfigPrefab.GetPlanetInfo(sectorOfLevel, systemOfLevel, missionIndexRelativeToSystem);
		return planetInfo.PlanetType;
	}
}
