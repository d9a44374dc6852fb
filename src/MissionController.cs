/*
 * Runs the objectives of the current mission and ends the level when they are done. Start places
 * each objective, builds the parent-to-child dependency lists and activates every objective with
 * no open parents. Each completion goes through ObjectiveCompleted, which frees the objective's
 * colour, clears its dependencies and calls updateMissionsStatus again. That can activate the next
 * objectives or end the game. Listeners learn of changes through ObjectivesStatusChanged. The boss
 * health bar and the objectives tracker are switched for boss levels, and SWRVE analytics events
 * are sent along the way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MissionController : MonoBehaviour {
    protected Mission _currentMission;
    /// <summary>
    /// Cached by the Instance getter after the first successful scene lookup.
    /// </summary>
    private static MissionController _instance;

    public event Action ObjectivesStatusChanged;

    /// <summary>
    /// Maps each mandatory colour to whether it is free to hand out. It is filled with true in
    /// Start, set to false when a colour is given to an objective, and set back to true when that
    /// objective completes.
    /// </summary>
    protected Dictionary<Color, bool> availableObjectiveColors;
    public List<Color> MandatoryObjectivesColors;
    public Color OptionalObjectivesColor;
    public Color BossObjectiveColor;

    public GameObject ObjectivesTracker;
    public GameObject BossHealthUI;
    public Image BossHealthBar;

    public static MissionController Instance {
        get {
            // Unity's overloaded equality also treats a destroyed controller as null, so the scene
            // is searched again; the result stays null if no controller exists.
            if (_instance == null)
                _instance = (MissionController)FindObjectOfType(typeof(MissionController));
            return _instance;
        }
    }
    protected bool IsGetObjectivesStatusChangedNotNull() {
        return ObjectivesStatusChanged != null;
    }
    protected virtual void OnObjectivesStatusChanged() {
        if(ObjectivesStatusChanged != null)
            ObjectivesStatusChanged();

    }


    protected virtual void Start() {
        // The dictionary must be built before updateMissionsStatus runs, because that method takes
        // colours from it.
        _currentMission = GameData.Instance.GetCurrentMission();
        availableObjectiveColors = new Dictionary<Color, bool>();
        for(int i = 0; i < MandatoryObjectivesColors.Count; i++)
            availableObjectiveColors.Add(MandatoryObjectivesColors[i], true);

        Vector3 playerBeaconPosition = LevelController.Instance.playerBeacon.transform.position;
        // Dropping the height keeps objectives without their own spawn point on the ground plane
        // under the beacon.
        playerBeaconPosition.y = 0;

        for(int i = 0; i < _currentMission.Objectives.Count; i++) {
            GameObject go = _currentMission.Objectives[i].ObjectiveGameObject;
            if(_currentMission.Objectives[i].Handler.HasSpawnPosition())
                go.transform.position = LevelController.Instance.FindSpawnPosition(SpawnType.SPAWN_OBJECTIVE);
            else
                go.transform.position = playerBeaconPosition;
        }

        // Each dependency adds the parent's index to the child's ParentObjectives. For example, a
        // dependency with parent 0 and child 2 keeps objective 2 inactive until objective 0
        // completes. This has to happen before updateMissionsStatus, or children would be
        // activated at once.
        for(int i = 0; i < _currentMission.ObjectivesDependencies.Count; i++) {
            int parentIndex = _currentMission.ObjectivesDependencies[i].ParentIndex;
            int childIndex = _currentMission.ObjectivesDependencies[i].ChildIndex;
            _currentMission.Objectives[childIndex].ParentObjectives.Add(parentIndex);
        }

        updateMissionsStatus();

        Pathfinder.Instance.init();

        int level = GameData.Instance.getSessionLevel();
        bool isBossLevel = GameData.Instance.isBossLevel(level);
        if(isBossLevel) {
            BossHealthUI.SetActive(true);

            // Randomly combine dictionaries to create a boss name.
            BossHealthUI.GetComponentInChildren<Text>().text = GetBossName(level+1);
            this.ObjectivesTracker.SetActive(false);
        }
        else {
            // Only the non-boss branch checks BossHealthUI for null; the boss branch assumes it is
            // assigned.
            if(BossHealthUI != null) {
                BossHealthUI.SetActive(false);
            }
            this.ObjectivesTracker.SetActive(true);
        }
    }

    protected int getObjectiveSettingsIndex(IObjectiveHandler objectiveHandler) {
        for(int i = 0; i < _currentMission.Objectives.Count; i++)
            if(_currentMission.Objectives[i].Handler == objectiveHandler)
                return i;
        // Returns -1 when the handler is not one of this mission's objectives.
        return -1;
    }

    public static string GetBossName(int level) {
        int max_dictionary_index = 29;
        // Seeding Unity's shared random generator with the level makes the same level always give
        // the same name. It also resets the random sequence for any other code that uses it.
        UnityEngine.Random.InitState(level);
        // The integer Range excludes its upper bound, so both picks fall in 0 to 29 inclusive.
        int boss_nouns = UnityEngine.Random.Range(0, max_dictionary_index+1);
        int boss_adjectives = UnityEngine.Random.Range(0, max_dictionary_index+1);
        string boss_characteristic = Localizer.text("BOSS_NAME_CHARACTERISTIC_" + boss_adjectives);
        string noun =Localizer.text("BOSS_NAME_NICK_" + boss_nouns);

        if(GameData.Instance.GalaxyConfigPrefab.IsMissionWithUltraBoss(level)) {
            boss_characteristic = Localizer.text("BOSS_NAME_CHARACTERISTIC_XELDAR");
            noun = Localizer.text("BOSS_NAME_NICK_XELDAR");
        }

        // The characteristic text is used as the format string, and the noun is inserted at its
        // {0} placeholder.
        return string.Format(boss_characteristic,noun);
    }

    /// <summary>
    /// Returns the first objective in list order that is active and unfinished, or null if there is
    /// none.
    /// </summary>
    public GameObject getCurrentObjectiveGameObject() {
        for(int i = 0; i < _currentMission.Objectives.Count; i++)
            if(_currentMission.Objectives[i].Handler.IsActive() && !_currentMission.Objectives[i].Handler.IsFinished())
                return _currentMission.Objectives[i].ObjectiveGameObject;

        return null;
    }

    public GameObject getCurrentObjectiveGameObjectIncludeOptionals() {
        // The list is copied so that removing the return-to-beacon entry leaves the mission's own
        // list untouched.
        List<Objective> objectives =new List<Objective>( _currentMission.Objectives);
        Objective objective = null;
        for(int i = 0; i < objectives.Count; i++) {
            if(objectives[i].Handler.GetName().Equals("OBJECTIVE_RETURN_TO_BEACON")) {
                objective = objectives[i];
                objectives.RemoveAt(i);
                break;
            }
        }

        // Only objectives that have a spawn position qualify. If none is found, the fallback is
        // the return-to-beacon objective, whatever its state, or null if the mission has none.
        for(int i = 0; i < objectives.Count; i++)
            if(objectives[i].Handler.IsActive() && !objectives[i].Handler.IsFinished() && objectives[i].Handler.HasSpawnPosition())
                return objectives[i].ObjectiveGameObject;
        return objective != null ? objective.ObjectiveGameObject : null;
    }

    public float getCurrentObjectiveProgress() {
        float progress = 0;
        int n = 0;
        for(int i = 0; i < _currentMission.Objectives.Count; i++) {
            if(_currentMission.Objectives[i].Handler.IsActive() && !_currentMission.Objectives[i].Handler.IsFinished()) {
                progress += _currentMission.Objectives[i].Handler.GetProgress();
                n++;
            }
        }

        // Gives the average over active, unfinished objectives. For example, progress values of
        // 0.5 and 1.0 return 0.75; with no such objectives the result is 0.
        if(n > 0)
            return progress / n;

        return 0;
    }

    public string getCurrentObjectiveName() {
        for(int i = 0; i < _currentMission.Objectives.Count; i++)
            if(_currentMission.Objectives[i].Handler.IsActive() && !_currentMission.Objectives[i].Handler.IsFinished())
                return _currentMission.Objectives[i].Handler.GetName();
        return string.Empty;
    }

    protected void removeCompletedDependencies(int completedObjectiveIndex) {
        for(int i = 0; i < _currentMission.Objectives.Count; i++) {
            List<int> parents = _currentMission.Objectives[i].ParentObjectives;
            // List.Remove drops only the first match, so a parent index listed twice would still
            // block its child once.
            if(parents.Contains(completedObjectiveIndex))
                parents.Remove(completedObjectiveIndex);
        }
    }

    public virtual void ObjectiveCompleted(IObjectiveHandler objectiveHandler, bool spawnCoins = false) {
        int objectiveIndex = getObjectiveSettingsIndex(objectiveHandler);
        // Handlers that do not belong to the current mission are ignored.
        if(objectiveIndex < 0)
            return;

        if(availableObjectiveColors.ContainsKey(objectiveHandler.GetColor()))
            availableObjectiveColors[objectiveHandler.GetColor()] = true;

        // Dependencies are cleared before the status update, so children of this objective are
        // activated in the same call. That call may also end the game if no mandatory objectives
        // remain.
        removeCompletedDependencies(objectiveIndex);
        updateMissionsStatus();

        bool isOptional = _currentMission.Objectives[objectiveIndex].IsOptional;

        SWRVE.EventBuilder eventParams = new SWRVE.EventBuilder();
        eventParams.AddParam("playerLevel", GameData.Instance.getPlayerLevel());
        eventParams.AddParam("objective name", _currentMission.Objectives[objectiveIndex].Handler.GetName());
        eventParams.AddParam("missionId", GameData.Instance.getTotalMissionNo());

        if(_currentMission.Objectives[objectiveIndex].Handler.GetName().Contains("OBJECTIVE_KILL_BOSS")) {
            GameData.Instance.TotalKillsBosses++;

            // The first achievement unlocks at exactly one boss kill and the second at exactly
            // three.
            if(!GameData.Instance.AchievementRookieUnlocked && GameData.Instance.TotalKillsBosses == 1) {
                GameData.Instance.AchievementRookieUnlocked = true;
                SocialManager.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID_KILL_BOSS_FIRST");
            }
            else if(!GameData.Instance.AchievementHunterUnlocked && GameData.Instance.TotalKillsBosses == 3) {
                GameData.Instance.AchievementHunterUnlocked = true;
                SocialManager.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID_KILL_BOSS_HUNTER");
            }
        }

        if(spawnCoins) {
            CoinsSources coinsSource = isOptional ? 
                                             CoinsSources.SOURCE_BONUS_OBJECTIVE :
                                             CoinsSources.SOURCE_MANDATORY_OBJECTIVE;
            // The cast requires every handler that asks for coins to be a MonoBehaviour.
            MissionController.spawnCoins(((MonoBehaviour)objectiveHandler).gameObject, coinsSource);
        }

        int objectiveExp = objectiveHandler.GetObjectiveExp();
        // Optional completions send their event at once and pass their 1-based position among the
        // optional objectives. Mandatory completions send theirs through a coroutine after a short
        // delay and always pass 1.
        if(isOptional) {
            SWRVE.SendEvent("mission.objSecondary", eventParams);
            SWRVE.SendUserAttributes(false);
            int optionalObjectiveNum = getOptionalNum(objectiveHandler);
            GameData.Instance.recordObjectiveComplete(true, objectiveExp, optionalObjectiveNum);
        }
        else {
            StartCoroutine(SendDataToSWRVE(eventParams));
            GameData.Instance.recordObjectiveComplete(false, objectiveExp, 1);
        }
        AudioManager.Instance.playSound(SoundIds.SOUND_VOICE_OBJECTIVE_COMPLETE);
        // The popup is skipped for the last mandatory objective.
        if(!AreAllMandatoryObjectivesCompleted())
            SpawnObjectivePopupComplete(objectiveHandler);

        EnemySpawner enemySpawner = LevelController.Instance.GetComponent<EnemySpawner>();
        if(enemySpawner) {
            // When no level has been completed yet and only the return to the beacon is left,
            // enemy spawning is switched off.
            if(GameData.Instance.getHighestCompletedLevel() == 0 && Instance.getCurrentObjectiveName() == "OBJECTIVE_RETURN_TO_BEACON")
                enemySpawner.enabled = false;

            int currLevel = GameData.Instance.getSessionLevel();
            // The pause length comes from the curve evaluated at the session level.
            enemySpawner.pauseSpawner(GameData.Instance.spawnerPauseDurationCurve.Evaluate(currLevel));
        }
    }

    private int getOptionalNum(IObjectiveHandler objectiveHandler) {
        int optinalNum = 0;
        // Counts optional objectives up to and including the given handler. For example, in
        // [mandatory, optional A, mandatory, optional B], optional B gives 2.
        for(int i = 0; i < _currentMission.Objectives.Count; i++) if(_currentMission.Objectives[i].IsOptional) { optinalNum++;
            if(_currentMission.Objectives[i].Handler == objectiveHandler) break;
        };
        return optinalNum;
    }

    private void SpawnObjectivePopupComplete(IObjectiveHandler objectiveHandler) {
        try {
            // An existing popup found by its tag is reused; otherwise the prefab is loaded and
            // instantiated.
            GameObject PopupObjectiveComplete = GameObject.FindGameObjectWithTag("ObjectivePopup");
            int objectiveIndex = getObjectiveSettingsIndex(objectiveHandler);            
            if(PopupObjectiveComplete==null)
            PopupObjectiveComplete = Instantiate(Resources.Load("Prefabs/UI/PopupObjectiveComplete", typeof(GameObject))) as GameObject;

            // If the boss retreats in Xeldar missions then print a different message
            bool isUltraBoss = GameData.Instance.GalaxyConfigPrefab.IsMissionWithUltraBoss(GameData.Instance.getSessionLevel()+1);
            string message;
            if (isUltraBoss) {
                    message = Localizer.text("ENEMY_RETREATS");
            }
            else {
                message = _currentMission.Objectives[objectiveIndex].Handler.GetLocalizedName();
            }
            PopupObjectiveComplete.GetComponent<ObjectivePopup>().objectiveName.text = message;
        }
        catch(Exception e) {
            // Errors are logged and not rethrown, so a popup failure does not stop the completion
            // flow.
            Debug.LogError("Spawn ObjectivePopup ERROR: " + e.ToString());
        }
    }

    protected IEnumerator SendDataToSWRVE(SWRVE.EventBuilder eventParams) {
        // Realtime waiting keeps the delay the same even when the game's time scale is changed or
        // paused.
        yield return new WaitForSecondsRealtime(0.5f);
        SWRVE.SendEvent("mission.objMainEnd", eventParams);
        SWRVE.SendUserAttributes(false);
    }
    /// <summary>
    /// Ends the game, disables the player and then notifies listeners.
    /// </summary>
    public void ObjectiveFailed(IObjectiveHandler objectiveHandler) {
        AudioManager.Instance.playSound(SoundIds.SOUND_VOICE_OBJECTIVE_FAILED);
        LevelController.Instance.player.GetComponent<IngameTextHandler>().showText(Localizer.text("PLAYER_OBJ_FAILED"), 3);
        LevelController.Instance.player.GetComponent<PlayerController>().disablePlayer();
        LevelController.Instance.endGame(2);

        if(ObjectivesStatusChanged != null)
            ObjectivesStatusChanged();
    }

    /// <summary>
    /// Optional objectives are ignored. A mission with no mandatory objectives counts as complete.
    /// </summary>
    public bool AreAllMandatoryObjectivesCompleted() {
        for(int i = 0; i < _currentMission.Objectives.Count; i++)
            if(!_currentMission.Objectives[i].IsOptional && !_currentMission.Objectives[i].Handler.IsFinished())
                return false;
        return true;
    }

    public IObjectiveHandler[] getOptionalObjectives() {
        List<IObjectiveHandler> handlers = new List<IObjectiveHandler>();
        for(int i = 0; i < _currentMission.Objectives.Count; i++)
            if(_currentMission.Objectives[i].IsOptional)
                handlers.Add(_currentMission.Objectives[i].Handler);
        return handlers.ToArray();
    }

    protected virtual void updateMissionsStatus() {
        for(int i = 0; i < _currentMission.Objectives.Count; i++) {
            // Only objectives that are not finished, not yet active and have no open parents are
            // activated, so calling this method again never activates an objective twice.
            if(!_currentMission.Objectives[i].Handler.IsFinished() && !_currentMission.Objectives[i].Handler.IsActive() && _currentMission.Objectives[i].ParentObjectives.Count == 0) {
                int level = GameData.Instance.getSessionLevel();
                bool isBossLevel = GameData.Instance.isBossLevel(level);

                if(_currentMission.Objectives[i].IsOptional) {
                    _currentMission.Objectives[i].Handler.SetColor(OptionalObjectivesColor);
                }
                else if(i == 0 && isBossLevel) {
                    _currentMission.Objectives[i].Handler.SetColor(BossObjectiveColor);

                }
                else {
                    Color availableColor = getObjectiveColor();
                    // Once all mandatory colours are in use, the optional colour is returned.
                    // Writing it here adds it to the dictionary as a new entry.
                    availableObjectiveColors[availableColor] = false;
                    _currentMission.Objectives[i].Handler.SetColor(availableColor);
                }

                _currentMission.Objectives[i].Handler.SetActive();
                // Start events are sent only for mandatory objectives.
                if(!_currentMission.Objectives[i].IsOptional) {
                    SWRVE.EventBuilder eventParams = new SWRVE.EventBuilder();
                    eventParams.AddParam("objName", _currentMission.Objectives[i].Handler.GetName());
                    eventParams.AddParam("missionId", GameData.Instance.getTotalMissionNo());
                    SWRVE.SendEvent("mission.objMainStart", eventParams);
                }
            }
        }

        // Runs on every call, including from Start, so a mission whose mandatory objectives are
        // already finished ends at once.
        if(AreAllMandatoryObjectivesCompleted()) {
            LevelController.Instance.AllObjectivesCompleted();
            LevelController.Instance.endGame(0.5f);
        }

        if(ObjectivesStatusChanged != null)
            ObjectivesStatusChanged();
    }

    /// <summary>
    /// Colours are handed out in the order of MandatoryObjectivesColors, taking the first free one.
    /// </summary>
    protected Color getObjectiveColor() {
        for(int i = 0; i < MandatoryObjectivesColors.Count; i++)
            if(availableObjectiveColors[MandatoryObjectivesColors[i]])
                return MandatoryObjectivesColors[i];
        return OptionalObjectivesColor;
    }

    protected virtual void OnDestroy() {
        // Removes all subscribers, so the destroyed controller no longer keeps references to them.
        ObjectivesStatusChanged = null;
    }

    /// <summary>
    /// Calls DebugFinish on every objective, whatever its state.
    /// </summary>
    public void CompleteObjectives() {
        for(int i = 0; i < _currentMission.Objectives.Count; i++)
            _currentMission.Objectives[i].Handler.DebugFinish();
    }

    public static void spawnCoins(GameObject objectiveObject, CoinsSources coinSource) {
        // The component is added only to spawn the coins and is destroyed again at the end of this
        // method.
        CollectibleSource collectibleSource = objectiveObject.AddComponent<CollectibleSource>();
        collectibleSource.minSpawnCount = 9;
        collectibleSource.maxSpawnCount = 12;
        collectibleSource.dropChance = 1;
        collectibleSource.currencyType = GameCurrency.COINS;
        collectibleSource.coinSource = coinSource;

        // In single player the coins appear one unit above the player, under the player's parent.
        // In multiplayer they appear near the objective, offset on the ground plane and raised by
        // one unit.
        if(!GameData.Instance.isMultiplayerSession()) {
            collectibleSource.spawnCollectibles(LevelController.Instance.player.transform.parent,
                                                LevelController.Instance.player.transform.position + Vector3.up);
        }
        else {
            collectibleSource.spawnCollectibles(objectiveObject.transform,
                                                objectiveObject.transform.position + new Vector3(-5, 0, -3) + Vector3.up);

        }
        // Unity's Destroy takes effect after the current frame, so the spawn call above runs with
        // the component still in place.
        Destroy(collectibleSource);
    }
}
