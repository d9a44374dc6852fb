/*
 * Runs a base-building attack as a generated one-objective mission. StartBaseMission builds the
 * mission, registers it with GameData, refills the colour pool, places each objective and calls
 * updateMissionsStatus to activate it. When a handler reports completion through
 * ObjectiveCompleted, its colour returns to the pool, its dependencies are cleared and
 * updateMissionsStatus runs again, ending the attack once every mandatory objective is done. The
 * objectives tracker is hidden at Start and by EndBaseMission, and is shown only by
 * StartBaseMission.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseBuildingMissionController : MissionController
{
    /// <summary>
    /// Only used to give each generated Mission a distinct name, starting at "Base Mission Custom
    /// 1".
    /// </summary>
    private int MissionCount;
    private static BaseBuildingMissionController _instance;
    public static BaseBuildingMissionController Instance {
        get {
            // Looks the controller up in the scene on first access and caches it; it stays null
            // while no such component exists.
            if (_instance == null) {
                _instance = FindObjectOfType<BaseBuildingMissionController>();
            }

            return _instance;
        }
    }

    public void EndBaseMission() {
        this.ObjectivesTracker.SetActive(false);
    }


    private Mission CreateMission(int NumberOfEnemiesToKill)
    {
        // The Mission exists only in memory and has no dependencies. Its single objective is built
        // here instead of through Objective.CreateObjective, so it is not parented under the
        // mission controller.
        Mission result = ScriptableObject.CreateInstance<Mission>();
        result.name = "Base Mission Custom " + (++MissionCount);
        result.mapSize = GameData.Instance.getSessionMapSize();
        GameObject KillNumObj = Instantiate(Resources.Load("Prefabs/Objectives/ObjectiveBaseKillCount")) as GameObject;
        KillNumObj.GetComponentInChildren<ObjectiveBaseKillCount>().killCount = NumberOfEnemiesToKill;
        KillNumObj.GetComponentInChildren<ObjectiveBaseKillCount>().Reset();
        Objective obj1 = new Objective();
        obj1.MainPrefab = KillNumObj;
        obj1.IsOptional = false;
        obj1.Handler = KillNumObj.GetComponentInChildren<IObjectiveHandler>();
        obj1.ObjectiveGameObject = KillNumObj;
        // An empty parent list lets updateMissionsStatus activate this objective on its first
        // pass.
        obj1.ParentObjectives = new List<int>();
        result.Objectives.Add(obj1);
        return result;
    }

    public void StartBaseMission(int NumberOfEnemiesToKill)
    {
        _currentMission = CreateMission(NumberOfEnemiesToKill);
        GameData.Instance.SetCustomMission(_currentMission);

        // The pool must be rebuilt before updateMissionsStatus, which marks each colour it hands
        // out as false. A colour listed twice in MandatoryObjectivesColors makes Add throw.
        availableObjectiveColors = new Dictionary<Color, bool>();

        for (int i = 0; i < MandatoryObjectivesColors.Count; ++i)
        {
            availableObjectiveColors.Add(MandatoryObjectivesColors[i], true);
        }

        Vector3 playerBeaconPos = LevelController.Instance.playerBeacon.transform.position;
        // Flattened to ground level so that objectives without their own spawn point sit at the
        // beacon's ground position.
        playerBeaconPos.y = 0;
        for (int i = 0; i < _currentMission.Objectives.Count; ++i)
        {
            GameObject objective = _currentMission.Objectives[i].ObjectiveGameObject;
            if (_currentMission.Objectives[i].Handler.HasSpawnPosition()) {

                objective.transform.position = LevelController.Instance.FindSpawnPosition(SpawnType.SPAWN_OBJECTIVE);
            }
            else {
                objective.transform.position = playerBeaconPos;
            }
        }
        updateMissionsStatus();
        this.ObjectivesTracker.GetComponent<BaseBuildingObjectivesTracker>().Restart();
        this.ObjectivesTracker.SetActive(true);
    }

    protected override void Start() {
        this.ObjectivesTracker.SetActive(false);
    }


    public override void ObjectiveCompleted(IObjectiveHandler objectiveHandler, bool spawnCoins = false)
    {
        // Frees the finished objective's colour for reuse; colours outside the pool are ignored.
        if (availableObjectiveColors.ContainsKey(objectiveHandler.GetColor()))
        {
            availableObjectiveColors[objectiveHandler.GetColor()] = true;
        }

        int index = getObjectiveSettingsIndex(objectiveHandler);

        removeCompletedDependencies(index);

        // Runs after dependencies are removed so that children unlocked by this completion are
        // activated. It may end the attack if this was the last mandatory objective.
        updateMissionsStatus();

        bool optional = _currentMission.Objectives[index].IsOptional;

        SWRVE.EventBuilder eb = new SWRVE.EventBuilder();
        eb.AddParam("playerLevel", GameData.Instance.getPlayerLevel());
        eb.AddParam("objective name", _currentMission.Objectives[index].Handler.GetName());
        eb.AddParam("missionId", GameData.Instance.getTotalMissionNo());

        if (spawnCoins)
        {
            // The handler is cast to MonoBehaviour, so coins can only be requested for handlers
            // that are components.
            MissionController.spawnCoins(((MonoBehaviour)objectiveHandler).gameObject, CoinsSources.SOURCE_MANDATORY_OBJECTIVE); 
        }

        StartCoroutine(SendDataToSWRVE(eb));
        AudioManager.Instance.playSound(SoundIds.SOUND_VOICE_OBJECTIVE_COMPLETE);
    }

    public void ResetMissionStatus() {
        
        for (int i = 0; i < _currentMission.Objectives.Count; ++i)
        {
        }
    }

    protected override void updateMissionsStatus()
    {
        for (int i = 0; i < _currentMission.Objectives.Count; ++i)
        {
            // Activates each objective that is neither finished nor active and has no parents
            // left, giving it a free colour. Only mandatory objectives send the
            // mission.objMainStart event.
            if (!_currentMission.Objectives[i].Handler.IsFinished() &&
                !_currentMission.Objectives[i].Handler.IsActive() &&
                _currentMission.Objectives[i].ParentObjectives.Count == 0)
            {
                int levelCount = GameData.Instance.getSessionLevel();

                Color color = getObjectiveColor();
                availableObjectiveColors[color] = false;
                _currentMission.Objectives[i].Handler.SetColor(color);
                _currentMission.Objectives[i].Handler.SetActive();


                if (!_currentMission.Objectives[i].IsOptional)
                {
                    SWRVE.EventBuilder eb = new SWRVE.EventBuilder();
                    eb.AddParam("objName", _currentMission.Objectives[i].Handler.GetName());
                    eb.AddParam("missionId", GameData.Instance.getTotalMissionNo());

                    SWRVE.SendEvent("mission.objMainStart", eb);
                }
            }
        }

        // Ending the attack resets the session kill count and calls FinishAttack on the object
        // named BaseController before reporting the result to the level controller.
        if (AreAllMandatoryObjectivesCompleted())
        {
            GameData.Instance.resetSessionKillCount();
            GameObject.Find("BaseController").GetComponent<BaseController>().FinishAttack();
            BaseBuildingLevelController.Instance.BaseAttackResult(2);
        }

        if (IsGetObjectivesStatusChangedNotNull())
        {
            OnObjectivesStatusChanged();
        }
    }
}
