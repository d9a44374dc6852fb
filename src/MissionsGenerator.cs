/*
 * Builds Mission assets from prefab lists. It seeds UnityEngine.Random with the level, so the same
 * level and inputs give the same mission. Prefabs are drawn without replacement into Objectives in
 * a fixed order: mandatory, optional, the end objective, then mandatory-optional. Dependencies are
 * pairs of list indices. Random dependencies link later mandatory objectives to earlier ones, and
 * the end objective depends on every mandatory objective.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionsGenerator
{
    public static Mission GenerateRandomMission(int level, List<GameObject> mandatoryObjectives, List<GameObject> optionalObjectives, List<GameObject> mandatoryOptionalObjectives, GameObject endObjective)
    {
        // Reseeding changes the shared UnityEngine.Random state for every other caller as well.
        UnityEngine.Random.InitState(level);
        Mission result = (Mission)ScriptableObject.CreateInstance(typeof(Mission));
        // Integer Range excludes its upper bound, so this picks 2 or 3 mandatory objectives, and
        // objectivesCount comes out 0 or 1.
        int mandatoryObjectivesCount = UnityEngine.Random.Range(2, 4);
        int objectivesCount = UnityEngine.Random.Range(0, 2);
        result.Objectives = generateRandomObjectives(mandatoryObjectives, mandatoryObjectivesCount);
        List<Objective> optionalObjectivesPicked = generateRandomObjectives(optionalObjectives, objectivesCount);
        for (int i = 0; i < optionalObjectivesPicked.Count; i++)
        {
            optionalObjectivesPicked[i].IsOptional = true;
        }
        // Every mandatory-optional prefab is used, only shuffled, and each one is flagged
        // optional.
        List<Objective> mandatoryOptionalObjectivesPicked = generateRandomObjectives(mandatoryOptionalObjectives, mandatoryOptionalObjectives.Count);
        for (int j = 0; j < mandatoryOptionalObjectivesPicked.Count; j++)
        {
            mandatoryOptionalObjectivesPicked[j].IsOptional = true;
        }
        result.Objectives.AddRange(optionalObjectivesPicked);
        // Dependency indices 0..mandatoryObjectivesCount-1 refer to the mandatory objectives, which is why they are
        // added to the list first.
        result.ObjectivesDependencies = generateDependencies(mandatoryObjectivesCount);
        // The end objective is appended after the optional ones, so its child index is whatever
        // the last index is at that moment.
        addEndObjective(result, endObjective, mandatoryObjectivesCount);
        // Added after the end objective, so these objectives get no dependency entries.
        result.Objectives.AddRange(mandatoryOptionalObjectivesPicked);
        return result;
    }

    public static Mission GenerateBossMission(int level, GameObject bossObjective, GameObject endObjective)
    {
        UnityEngine.Random.InitState(level);
        Mission mission = (Mission)ScriptableObject.CreateInstance(typeof(Mission));
        mission.Objectives = generateRandomObjectives(new List<GameObject> { bossObjective }, 1);
        addEndObjective(mission, endObjective, 1);
        return mission;
    }

    /// <summary>
    /// Appends endObjective and adds one dependency for each mandatory index, with the new last
    /// index as child. For example, with 3 mandatory objectives and 1 optional one, the end
    /// objective sits at index 4 with parents 0, 1 and 2.
    /// </summary>
    private static void addEndObjective(Mission mission, GameObject endObjective, int mandatoryObjectivesCount)
    {
        Objective objective = new Objective();
        objective.MainPrefab = endObjective;
        mission.Objectives.Add(objective);
        List<ObjectiveDependency> dependencies = new List<ObjectiveDependency>();
        for (int i = 0; i < mandatoryObjectivesCount; i++)
        {
            dependencies.Add(new ObjectiveDependency
            {
                ChildIndex = mission.Objectives.Count - 1,
                ParentIndex = i
            });
        }
        // Appends rather than replaces, so dependencies generated earlier are kept.
        mission.ObjectivesDependencies.AddRange(dependencies);
    }

    /// <summary>
    /// Draws objectivesCount prefabs without replacement from a copy of the list. The caller's list
    /// is untouched, and no prefab repeats unless it is listed twice.
    /// </summary>
    private static List<Objective> generateRandomObjectives(List<GameObject> randomObjectives, int objectivesCount)
    {
        List<GameObject> remainingPrefabs = new List<GameObject>(randomObjectives);
        List<Objective> objectives = new List<Objective>();
        for (int i = 0; i < objectivesCount; i++)
        {
            Objective item = new Objective();
            int index = UnityEngine.Random.Range(0, remainingPrefabs.Count);
            item.MainPrefab = remainingPrefabs[index];
            remainingPrefabs.RemoveAt(index);
            objectives.Add(item);
        }
        return objectives;
    }

    /// <summary>
    /// Lists every pair in which a later mandatory index depends on an earlier one, so no cycle can
    /// form. For 3 objectives the candidates are 1←0, 2←0 and 2←1.
    /// </summary>
    private static List<ObjectiveDependency> generateDependencies(int mandatoryObjectivesCount)
    {
        List<ObjectiveDependency> candidates = new List<ObjectiveDependency>();
        List<ObjectiveDependency> dependencies = new List<ObjectiveDependency>();
        for (int i = 1; i < mandatoryObjectivesCount; i++)
        {
            for (int j = 0; j < i; j++)
            {
                candidates.Add(new ObjectiveDependency
                {
                    ChildIndex = i,
                    ParentIndex = j
                });
            }
        }
        // Keeps between 0 and candidates.Count - 1 random pairs, so the full set is never kept.
        // With 2 mandatory objectives there is one candidate, and keptCount is always 0.
        int keptCount = UnityEngine.Random.Range(0, candidates.Count);
        for (int k = 0; k < keptCount; k++)
        {
            int index = UnityEngine.Random.Range(0, candidates.Count);
            dependencies.Add(candidates[index]);
            candidates.RemoveAt(index);
        }
        return dependencies;
    }
}
