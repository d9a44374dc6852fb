/*
 * Holds mission configuration: a Mission asset lists its objectives, dependencies and custom level
 * pieces, and each Objective pairs an editor-set prefab with the runtime objects that
 * CreateObjective fills in.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class Objective {
    public GameObject MainPrefab;
    public bool IsOptional;

    public IObjectiveHandler Handler;
    // Runtime objects
    [HideInInspector] public GameObject ObjectiveGameObject;
    [HideInInspector] public List<int> ParentObjectives;

    public GameObject CreateObjective() {
        // Clears any parents from an earlier run, then instantiates the prefab under
        // MissionController.Instance. It takes the first IObjectiveHandler found, enlarges the
        // object's mesh bounds and renames it after the handler.
        ParentObjectives = new List<int>();
        ObjectiveGameObject = GameObject.Instantiate<GameObject>(MainPrefab, MissionController.Instance.transform);

        Handler = ObjectiveGameObject.GetComponentInChildren<IObjectiveHandler>();
        LevelController.increaseMeshBounds(ObjectiveGameObject, 1f);
        ObjectiveGameObject.name = Handler.GetName();
        return ObjectiveGameObject;
    }
}

[System.Serializable]
public class CustomLevelPiece {
    public LevelPiece levelPiece;
    public Vector2 position;
    public float angle;
}


[CreateAssetMenu(fileName ="NewMission", menuName ="Config/Mission")]
public class Mission : ScriptableObject {
    [Tooltip("sets to [0,0] to use level generator defaults")] public Vector2 mapSize;
    public bool isMultiplayerMission;

    public List<Objective> Objectives = new List<Objective>();
    public List<ObjectiveDependency> ObjectivesDependencies = new List<ObjectiveDependency>();
    public List<CustomLevelPiece> levelPieces = new List<CustomLevelPiece>();
}
