/*
 * Supplies missions and boss fights by level index, using the authored lists where they reach and
 * generated content beyond them. GetMission clones or generates a mission, then strips objectives
 * whose handler refuses creation. IsBossMission treats authored missions as boss levels when they
 * contain the boss objective. For later indices it builds a seeded table of planet counts for 200
 * systems and marks the last planet of each system as the boss, cycling through the table. Boss
 * fight lookups resolve an absolute system through GalaxyConfig, and authored fights may get
 * remote star-condition overrides.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewCampaign", menuName = "Config/Campaign")]
public class Campaign : ScriptableObject
{
	public List<Mission> Missions;
	public List<GameObject> RandomMandatoryObjectives;
	public List<GameObject> RandomOptionalObjectives;
	public List<GameObject> MandatoryOptionalObjectives;
	public GameObject EndMissionObjective;
	public GameObject BossObjective;
	[Space(8)]
	public List<BossFightConfig> BossFights;
    public List<BossActionContainer> BossActionsGoupA;
    public List<BossActionContainer> BossActionsGoupB;
    public List<BossActionContainer> BossActionsGoupC;

    public BossFightConfig EndlessUltraBossFight;

    [System.NonSerialized, HideInInspector]
    private List<int> randomPlanetCountsInSystems;
    [System.NonSerialized, HideInInspector]
    private int totalPlanetCount = 0;

    /// <summary>
    /// Authored missions are cloned with Instantiate, so removing objectives below leaves the asset
    /// untouched.
    /// </summary>
    public Mission GetMission(int missionIndex)
    {
        Mission mission;
        if (Missions.Count > missionIndex)
        {
            mission = Instantiate(Missions[missionIndex]);
        }
        else if (IsBossMission(missionIndex))
        {
            mission = MissionsGenerator.GenerateBossMission(missionIndex, BossObjective, EndMissionObjective);
        }
        else
        {
            mission = MissionsGenerator.GenerateRandomMission(missionIndex, RandomMandatoryObjectives, RandomOptionalObjectives, MandatoryOptionalObjectives, EndMissionObjective);
        }

        // Iterates backwards so RemoveAt does not shift unvisited entries; each MainPrefab is
        // expected to carry an IObjectiveHandler.
        for (int i = mission.Objectives.Count - 1; i >= 0; i--)
        {
            if (!mission.Objectives[i].MainPrefab.GetComponent<IObjectiveHandler>().CanBeCreated())
            {
                mission.Objectives.RemoveAt(i);
            }
        }

        return mission;
    }

    /// <summary>
    /// One shared generator, reseeded for every system so the table does not depend on earlier
    /// calls.
    /// </summary>
    static RandomWrapper random = new RandomWrapper();
    public BossFightConfig GetBossFightConfigForMission(int missionIndex)
    {
        GalaxyConfig galaxyConfig = GameData.Instance.GalaxyConfigPrefab;
        int relSysIndex = galaxyConfig.GetSystemOfLevel(missionIndex);
        int sectorIndex = galaxyConfig.GetSectorOfLevel(missionIndex);
        int absSysIndex = galaxyConfig.RelativeSystemToAbsolute(sectorIndex, relSysIndex);

        if (BossFights.Count > absSysIndex)
        {
            // Returns the authored asset itself, not a clone as GetBossFightConfigForSystem does.
            return BossFights[absSysIndex];
        }
        else
        {
            bool isUltraBoss = GameData.Instance.GalaxyConfigPrefab.HasSystemAUltraBoss(absSysIndex);
            if (isUltraBoss)
            {
                return EndlessUltraBossFight;
            }
            else
            {
                return BossFightsGenerator.GenerateRandomBossFight(missionIndex, BossActionsGoupA, BossActionsGoupB, BossActionsGoupC);
            }
        }
    }

    public BossFightConfig GetBossFightConfigForSystem(int systemIndex)
    {
        if (BossFights.Count > systemIndex)
        {
            BossFightConfig lToReturn = Instantiate(BossFights[systemIndex]);
            string lBossName = BossFights[systemIndex].name;
            // The attributes are looked up by the boss asset's name. Each default is a one-element
            // array, so the override below applies only when both remote arrays hold exactly three
            // entries.
            string[] starConditionNames = SWRVE.GetResourceAttributeArray<string>(lBossName, "StarConditions", new string[] { string.Empty });
            float[] starConditionValues = SWRVE.GetResourceAttributeArray<float>(lBossName, "StarConditionValues", new float[] { 0.0f });
            if (starConditionNames.Length == 3 && starConditionValues.Length == 3)
            {
                for (int i = 0; i < starConditionNames.Length; ++i)
                {
                    // Each condition is loaded from Config/StarConditions/, cloned, given its
                    // remote value, and placed in slot i of the cloned fight's starConditions,
                    // which must have three slots.
                    StarConditionScript lSC = Instantiate(Resources.Load("Config/StarConditions/" + starConditionNames[i])) as StarConditionScript;
                    lSC.overrideValue(starConditionValues[i]);
                    lToReturn.starConditions[i] = lSC;
                }
            }
            return lToReturn;
        }
        else
        {
            GalaxyConfig galaxyConfig = GameData.Instance.GalaxyConfigPrefab;
            int level = galaxyConfig.GetBossMissionIndexForAbsoluteSystemIndex(systemIndex);
            return BossFightsGenerator.GenerateRandomBossFight(level, BossActionsGoupA, BossActionsGoupB, BossActionsGoupC);
        }
    }

    public bool IsBossMission(int missionIndex)
    {
        if (missionIndex < Missions.Count)
        {
            // An authored mission counts as a boss mission if any objective's MainPrefab is the
            // BossObjective reference.
            for (int objectiveIndex = 0; objectiveIndex < Missions[missionIndex].Objectives.Count; objectiveIndex++)
            {
                if (Missions[missionIndex].Objectives[objectiveIndex].MainPrefab == BossObjective)
                {
                    return true;
                }
            }
        }
        else
        {
            if (randomPlanetCountsInSystems == null || randomPlanetCountsInSystems.Count == 0)
            {
                randomPlanetCountsInSystems = new List<int>();
                for (int i = 0; i < 200; i++)
                {
                    // A fixed seed per system index makes the table identical every time it is
                    // rebuilt.
                    random.InitState(i ^ 2889);
                    int randomPlanetsInCurrentSystem = random.Range(3, 7);
                    randomPlanetCountsInSystems.Add(randomPlanetsInCurrentSystem);
                    totalPlanetCount += randomPlanetsInCurrentSystem;
                }
            }

            // The modulo wraps back to the first system once every planet of all 200 systems has
            // been used.
            int missionIndexRelativeToRandomMissions = (missionIndex - Missions.Count) % totalPlanetCount;

            int counter = 0;
            for (int systemIndex = 0; systemIndex < randomPlanetCountsInSystems.Count; systemIndex++)
            {
                int currentSystemPlanetsCount = randomPlanetCountsInSystems[systemIndex];
                counter += currentSystemPlanetsCount;

                if (counter > missionIndexRelativeToRandomMissions)
                {
                    // With counts [4,5] and relative index 3, counter reaches 4 > 3, so
                    // planetIndex = 4-(4-3) = 3, the last planet, giving a boss. For index 4, the
                    // first system fails (4 > 4 is false), then counter 9 gives 5-(9-4) = 0,
                    // giving a normal mission.
                    int planetIndexInSystem = currentSystemPlanetsCount - (counter - missionIndexRelativeToRandomMissions);
                    if (planetIndexInSystem == currentSystemPlanetsCount - 1)
                    {
                        return true;
                    }
                    else 
                    {
                        return false;
                    }
                }
            }
        }

        // Reached only by an authored mission without the boss objective.
        return false;
   }
}
