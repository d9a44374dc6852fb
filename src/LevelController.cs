/*
 * Runs one gameplay level from setup to results. Start hides the UI it owns, fills the skill
 * slots, and lays out spawn points for the local player and any ghosts. On its first run it also
 * builds the enemy, weapon, pool and skill object pools, sets shader globals and marks the game
 * running. During play it flies each crystal pickup from its world position into a sliding UI
 * counter, and it offers pause, god-mode and delayed-activation helpers. endGame disables the
 * player and, after a delay, shows the normal or horde results, while endGameEvents records
 * progress, crystals, achievements and analytics.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityStandardAssets.Characters.ThirdPerson;
using CodeStage.AdvancedFPSCounter;

/// <summary>
/// Start, FindSpawnPosition, displayEndResults, endGame and OnApplicationPause are virtual, and the
/// health handler and crystal count are protected, so a derived level controller can replace those
/// steps.
/// </summary>
public class LevelController : MonoBehaviour
{
    /// <summary>
    /// Set true at the end of the first Start, and false by pauseGame, endGame and
    /// displayEndResults. endGame acts only while this is true, so a second end request is ignored,
    /// and OnApplicationPause opens the pause screen only while it is true.
    /// </summary>
    [HideInInspector] public bool gameRunning = false;
    public ResultsScreenHandler resultsScreen;
    public HordeResultsScreen hordeResultsScreen;
    public RewardProgressBar rewardProgressbar;
    public PopupHandler popupScreen;
    public GameObject tutorialMessageBox;
    public GameObject player;
    public GameObject debugCanvas;
    public Camera uiCamera;
    public PlayerBeacon playerBeacon;
    public GameObject ghostBeaconPrefab;
    public PauseScreenHandler pauseScreen;
    public GameObject skillSlotsBase;
    /// <summary>
    /// Filled by populatePlayerSkills from the children of skillSlotsBase, in hierarchy order.
    /// getSlot indexes it with no bounds check.
    /// </summary>
    private SkillSlot[] _skillSlots;
    public Transform ingameUiCanvas;

    // success popup reward element
    public HealthBarElement healthBarPrefab;
    public DurationElement durationElement;

    [TooltipAttribute("It's ok to have any number of images but they should be evenly placed, starting north, counter-clockwise.")]
    public Image[] objectiveRadar;
    [TooltipAttribute("How many seconds between radar blips")]
    public float radarDelaySeconds;

    public int startScore = 0;

    /// <summary>
    /// Pushed to the global shader float _ATTENUATE in the one-time part of Start, together with
    /// _RADIUS below.
    /// </summary>
    const float _meshRendererAttenuate = 180.0f;
    const float _meshRendererRadius = 225.0f;

    protected HealthHandler _playerHealthHandler;
    /// <summary>
    /// A single saved value shared by every setPlayerGodMode call. Each restore coroutine applies
    /// whatever this holds when it fires, so a later call overwrites the state that an earlier,
    /// still pending restore will use.
    /// </summary>
    bool _playerGodModePreviousState;
    /// <summary>
    /// Serves both as the start delay of the crystal move tween and as the length of the
    /// scale-from-zero, so the icon grows for 0.75 s and then starts moving.
    /// </summary>
    float _tweenDelay = 0.75f;
    EnemySpawner _enemySpawner;
    private bool _initDone = false;
    /// <summary>
    /// Built once by generatePlayerSpawns. getPlayerSpawnPosition removes each entry it hands out,
    /// so no two callers get the same point; once the list is empty, callers fall back to
    /// FindSpawnPosition.
    /// </summary>
    private List<Vector3> _playerSpawns;
    private readonly Vector3 _meshRendererShadowDirection = new Vector3(0f, -1f, 1f);
    /// <summary>
    /// Filled by registerPlayer, which skips duplicates.
    /// </summary>
    private List<GameObject> _players = new List<GameObject>();
    

    #region SINGLETONE PATTERN

    /// <summary>
    /// Searches the scene on first access and caches the result. While no LevelController exists,
    /// each access searches again and returns null.
    /// </summary>
    public static LevelController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<LevelController>();
            }

            return _instance;
        }
    }
    // instance
    private static LevelController _instance;

    /// <summary>
    /// Fetched in Start before generatePlayerSpawns runs, because FindSpawnPosition reads and
    /// consumes its _spawns list.
    /// </summary>
    LevelGenerator levelGenerator;

    #endregion
    /// <summary>
    /// Builds iTween arguments for a 0.5 s ease-out move to destination after _tweenDelay. When the
    /// move ends, the method named by onCompleteRoutine is invoked by string on this GameObject, so
    /// renaming onCrystalsTweenComplete would silently stop the callback.
    /// </summary>
    System.Collections.Hashtable createMoveTweenHash(Vector3 destination, string onCompleteRoutine )
    {
        System.Collections.Hashtable itweenHash = new System.Collections.Hashtable();
        itweenHash.Add("easeType", iTween.EaseType.easeOutSine);
        itweenHash.Add("position", destination);
        itweenHash.Add("time", 0.5f);
        itweenHash.Add("oncomplete", onCompleteRoutine);
        itweenHash.Add("oncompletetarget", gameObject);
        itweenHash.Add("delay", _tweenDelay);
        return itweenHash;
    }

    /// <summary>
    /// Builds iTween arguments for sliding the crystal counter in or out: a 0.5 s ease-out move
    /// with "isrect" set, a 0.01 s delay and no completion callback.
    /// </summary>
    System.Collections.Hashtable createShowTweenHash(Vector3 destination)
    {
        System.Collections.Hashtable itweenHash = new System.Collections.Hashtable();
        itweenHash.Add("easeType", iTween.EaseType.easeOutSine);
        itweenHash.Add("position", destination);
        itweenHash.Add("time", 0.5f);
        itweenHash.Add("movetopath", false);
        itweenHash.Add("isrect", true);
        itweenHash.Add("delay", 0.01f);
        return itweenHash;
    }

    //Itweens
    public UnityEngine.UI.Image crystalsTween;
    /// <summary>
    /// crystalsTween is the icon that flies from the pickup; crystalsCounter is the panel that
    /// slides in to show the total in crystalsCountText.
    /// </summary>
    public UnityEngine.UI.Image crystalsCounter;
    public UnityEngine.UI.Text crystalsCountText;
    System.Collections.Hashtable _crystalsTweenArgs;
    System.Collections.Hashtable _crystalsHideArgs;
    System.Collections.Hashtable _crystalsShowArgs;
    /// <summary>
    /// Running sum of every amount passed to tweenCrystals; the counter text shows it once each
    /// flight completes.
    /// </summary>
    protected int _crystalsCount;
    /// <summary>
    /// One slot per crystal type, 0 to 3. Each slot holds the last amount reported for that type
    /// and is overwritten, not added to. For example, tweenCrystals(p, 5, 2) and then
    /// tweenCrystals(p, 3, 2) leave slot 2 at 3 while _crystalsCount rises to 8.
    /// </summary>
    int[] _crystalsCollected = new int[ 4 ];
    /// <summary>
    /// Holds the pending hide coroutine so that a new pickup can cancel it and keep the counter on
    /// screen.
    /// </summary>
    IEnumerator _crystalsTweenCoroutine = null;

    /// <summary>
    /// Runs before any Start. It hides the player and caches its HealthHandler, which the
    /// end-of-game and god-mode code use.
    /// </summary>
    void Awake()
    {
        player.SetActive(false);
        _playerHealthHandler = player.GetComponent<HealthHandler>();
    }

    public virtual void Start()
    {
        tutorialMessageBox.SetActive(false);
        populatePlayerSkills();

        _enemySpawner = GetComponent<EnemySpawner>();
        // The spawner is active only when at least one level has been completed (a highest
        // completed level of 0 or more) and the session level is not a boss level.
        _enemySpawner.setActive(GameData.Instance.getHighestCompletedLevel() >= 0 && !GameData.Instance.isBossLevel(GameData.Instance.getSessionLevel()));

        levelGenerator = GetComponent<LevelGenerator>();

        //Set the score
        _crystalsCount = 0;
        crystalsCountText.text = "0";
        crystalsTween.gameObject.SetActive(false);
        for ( int n = 0; n < _crystalsCollected.Length; n++ )
        {
            _crystalsCollected[n] = 0;
        }

        // The flight target is the world position of the counter's "Icon" child, read once at this
        // point.
        _crystalsTweenArgs = createMoveTweenHash(crystalsCounter.transform.Find("Icon").transform.position, "onCrystalsTweenComplete");
        RectTransform rt = crystalsCounter.rectTransform;
        // Parks the counter above its anchor by 55% of its height, which is its hidden state. The
        // hide arguments reuse that point, and the show arguments move it to -50% of the height.
        // For a height of 100, hidden is y=55 and shown is y=-50.
        rt.anchoredPosition = new Vector3(rt.anchoredPosition.x, rt.rect.height*0.55f, 0.0f);
        _crystalsHideArgs = createShowTweenHash(new Vector3(rt.anchoredPosition.x, rt.rect.height*0.55f, 0.0f));
        _crystalsShowArgs = createShowTweenHash(new Vector3(rt.anchoredPosition.x, -rt.rect.height*0.5f, 0.0f));

        // The one-time part of Start. Because Start is public and virtual it can be called again;
        // only the skill slots, spawner state, crystal UI, console commands and login hook above
        // and below this block are redone.
        if(!_initDone)
        {
            _initDone = true;
            // One spawn for the local player plus one for each session ghost.
            generatePlayerSpawns(1 + GameData.Instance.getSessionGhostCount());

            //Set player spawn
            player.transform.position = getPlayerSpawnPosition();

            playerBeacon.transform.position = player.transform.position + Vector3.up * 20.0f;
            // The beacon stays hidden while a cutscene is playing.
            playerBeacon.gameObject.SetActive(!(CutsceneController.Instance != null && CutsceneController.Instance.isCutScenPlaying()));

            initializeGhosts();

            EnemyConfig.initialize();

            if (!GameData.Instance.isHordeSession())
            {
                // Enemy pools are built only for non-horde sessions, from the enemy list for this
                // planet and level. Weapon and generic pools are created with a null argument.
                ListConfig<EnemySpecs, EnemyIds>.createPools(EnemyConfig.getEnemyIdsOnPlanet(GameData.Instance.getSessionPlanet(), GameData.Instance.getSessionLevel()));
            }
            ListConfig<WeaponSpecs, WeaponIds>.createPools(null);
            ListConfig<PoolSpecs, PoolIds>.createPools(null);

            SkillIds[] temporarySkillList = GameData.Instance.getActiveSkills();
            // Copies the active skills and appends the robo buddy, so its pool always exists.
            // Three active skills give a four-entry array with the buddy at index 3.
            SkillIds[] allSkillsList = new SkillIds[temporarySkillList.Length + 1];
            for (int i = 0; i < temporarySkillList.Length; ++i)
            {
                allSkillsList[i] = temporarySkillList[i];
            }
            allSkillsList[temporarySkillList.Length] = SkillIds.PLAYER_SKILL_ROBO_BUDDY;

            ListConfig<SkillSpecs, SkillIds>.createPools(allSkillsList);

            if (resultsScreen != null)
            {
                resultsScreen.gameObject.SetActive(false);
            }

            if (rewardProgressbar != null)
            {
                rewardProgressbar.gameObject.SetActive(false);
            }

            gameRunning = true;
            GameData.Instance.sessionStarted();

            Shader.SetGlobalFloat("_ATTENUATE", _meshRendererAttenuate);
            Shader.SetGlobalFloat("_RADIUS", _meshRendererRadius);

            Shader.SetGlobalVector("_ShadowDir", _meshRendererShadowDirection);
        }

        // Console hooks: "debugendgame true|false" routes to debugEndGame, and
        // "debugcompletemissions" routes to completeMission.
        ConsoleCommandManager.RegisterConsoleCommand("debugendgame", debugEndGameCmd, "Ends game with a [true/false] success");
        ConsoleCommandManager.RegisterConsoleCommand("debugcompletemissions", completeMission, "Completes all missions");

        if (SWIMManager.Instance != null)
        {
            // Routes the login-from-another-device signal to this controller's popup handler.
            SWIMManager.Instance.ConnectionService.LoginFromAnotherDevice = CheckInFromAnotherDeviceDelegate;
        }
    }

    /// <summary>
    /// The anchor is the first SPAWN_PLAYER spawn, which is consumed from the generator; it is
    /// Vector3.zero if none exists. With two or more spawns, the anchor itself is not used.
    /// Instead, points are placed 3 units from it at equal angles. For 3 spawns the angles are 120,
    /// 240 and 360 degrees.
    /// </summary>
    private void generatePlayerSpawns(int numberOfSpawns)
    {
        _playerSpawns = new List<Vector3>();
        
        Vector3 startPosition = FindSpawnPosition(SpawnType.SPAWN_PLAYER);
        if(numberOfSpawns <= 1)
        {
            _playerSpawns.Add(startPosition);
        }
        else
        {
            for (int i = 1; i <= numberOfSpawns; ++i)
            {
                _playerSpawns.Add(startPosition + Quaternion.AngleAxis(360f / numberOfSpawns * i, Vector3.up) * Vector3.forward * 3.0f);
            }    
        }
    }

    /// <summary>
    /// Picks a random remaining spawn and removes it. Once the list is empty or was never built,
    /// each call consumes another SPAWN_PLAYER spawn from the generator instead.
    /// </summary>
    private Vector3 getPlayerSpawnPosition()
    {
        if(_playerSpawns == null || _playerSpawns.Count == 0)
        {
            return FindSpawnPosition(SpawnType.SPAWN_PLAYER);
        }

        int indexToGive = Utils.random(_playerSpawns.Count);
        Vector3 playerSpawn = _playerSpawns[indexToGive];
        _playerSpawns.RemoveAt(indexToGive);

        return playerSpawn;
    }

    IEnumerator showJoinedToTheGameMessage()
    {
        // Real-time wait, so the message appears even while timeScale is 0. An existing
        // ObjectivePopup-tagged object is reused before the prefab is loaded from Resources.
        yield return new WaitForSecondsRealtime(2.0f);
        GameObject popup = GameObject.FindGameObjectWithTag("ObjectivePopup");
        
        if (popup == null)
        {
            popup = Instantiate(Resources.Load("Prefabs/UI/PopupObjectiveComplete", typeof(GameObject))) as GameObject;
        }
        
        popup.GetComponent<ObjectivePopup>().textHead.text = Localizer.text("JOINED_TO_THE_GAME");
        popup.GetComponent<ObjectivePopup>().objectiveName.text = Localizer.text("PLAYERS_CONNECTED");
    }

    /// <summary>
    /// Each ghost beacon takes a spawn from the same list that the local player already drew from,
    /// and ghosts are stacked higher in order. The player beacon sits at 20, ghost 0 at 28 and
    /// ghost 1 at 36.
    /// </summary>
    private void initializeGhosts()
    {
        List<SessionPlayerGhostData> ghostsData = GameData.Instance.getSessionsGhostData();
        for(int i = 0; i < ghostsData.Count; ++i)
        {
            GameObject ghostBeacon = Instantiate(ghostBeaconPrefab);
            ghostBeacon.transform.position = getPlayerSpawnPosition() + Vector3.up * (28.0f + 8.0f * i); 
            ghostBeacon.GetComponent<GhostBeacon>().setGhostInfo(ghostsData[i].name, ghostsData[i].level);
        }

        if(ghostsData.Count > 0)
        {
            StartCoroutine(showJoinedToTheGameMessage());
        }
    }

    /// <summary>
    /// Acts only in the scene named "Game". It pauses the game, closes any open popup so the new
    /// one can show, and then offers Reconnect, which restarts login and goes to MainMenu, or Exit,
    /// which force-quits.
    /// </summary>
    private void CheckInFromAnotherDeviceDelegate()
    {
        if (SceneManager.GetActiveScene().name == "Game") {
            pauseGame();
            if (popupScreen.IsOpened()) {
                popupScreen.ClosePopup();
            }
            popupScreen.ShowPopup(Localizer.text("OTHER_ACCOUNT_LOGIN"), Localizer.text("OTHER_ACCOUNT_LOGIN_POPUP"),
                               "OTHER_ACCOUNT_LOGGEDIN", Localizer.text("RECONNECT"), Localizer.text("EXIT"), null, null, false, false, false,
                               () => SWIMManager.Instance.LoginService.Restart(AfterRestart),
                               () => Utils.ForceQuit(),
                               null);
        }
        
    }

    void AfterRestart() {
        TransitionManager.Instance.transitionTo("MainMenu");
    }

    /// <summary>
    /// Grows each child renderer's mesh bounds about the same center by a factor of (1 +
    /// meshBoundIncrease). An increase of 0.5 turns a size of (2,2,2) into (3,3,3). An increase of
    /// 0 leaves every mesh untouched. Reading MeshFilter.mesh gives the renderer its own mesh
    /// instance, so shared meshes are not altered.
    /// </summary>
    public static void increaseMeshBounds(GameObject go, float meshBoundIncrease)
    {
        MeshRenderer[] meshRenderers = go.GetComponentsInChildren<MeshRenderer>(true);

        for (int r = 0; r < meshRenderers.Length; r++)
        {
            if (meshBoundIncrease != 0)
            {
                MeshFilter mf = meshRenderers[r].GetComponent<MeshFilter>();

                if (!mf)
                {
                    mf = go.AddComponent<MeshFilter>();
                }

                if (mf)
                {
                    Mesh mesh = mf.mesh;

                    if (mesh)
                    {
                        mesh.bounds = new Bounds(mesh.bounds.center, mesh.bounds.size * (1.0f + meshBoundIncrease));
                    }
                }
            }
        }
    }


    /// <summary>
    /// Instanciates a new element in your success popup
    /// </summary>
    /// <returns></returns>
    public HealthBarElement requestHealthElement()
    {
        HealthBarElement element = GameObject.Instantiate(healthBarPrefab).GetComponent<HealthBarElement>();
        // With worldPositionStays false, the clone keeps its local layout under the template's
        // parent instead of keeping its world position.
        element.transform.SetParent(healthBarPrefab.transform.parent, false);

        return element;
    }

    public DurationElement RequestDurationElement()
    {
        DurationElement element = GameObject.Instantiate(durationElement).GetComponent<DurationElement>();
        element.transform.SetParent(durationElement.transform.parent, false);

        return element;
    }

    protected virtual void OnApplicationPause(bool pause)
    {
        // Unity calls this with false when the app resumes. The pause screen opens only if the
        // game is running, not already paused, and no cutscene is playing.
        if (!pause && !pauseScreen.isPaused() && gameRunning && !(CutsceneController.Instance != null && CutsceneController.Instance.isCutScenPlaying()))
        {
            pauseScreen.togglePause();
        }
    }

    public SkillSlot getSlot(int index)
    {
        return _skillSlots[index];
    }

    public void stopPlayer()
    {
        player.GetComponent<MovementHandler>().setTarget(null);
        player.GetComponent<ThirdPersonCharacter>().Stop();
    }

    /// <summary>
    /// True once a positive amount has been stored for this type; crystalsId must be between 0 and
    /// 3.
    /// </summary>
    public bool isCrystalsCollected( int crystalsId )
    {
        return _crystalsCollected[crystalsId] > 0;
    }

    /// <summary>
    /// Cancels a pending hide, records the amount and slides the counter in. It places the flying
    /// icon at the pickup's screen spot by mapping the world point to a viewport point with the
    /// main camera, then back to world space with the UI camera. The icon then scales up from zero
    /// and moves to the counter.
    /// </summary>
    public void tweenCrystals(Vector3 position, int crystalsAmount, int crystalsId)
    {
        if (_crystalsTweenCoroutine != null)
        {
            StopCoroutine(_crystalsTweenCoroutine);
            _crystalsTweenCoroutine = null;
        }

        _crystalsCollected[crystalsId] = crystalsAmount;
        _crystalsCount += crystalsAmount;

        crystalsTween.gameObject.SetActive(true);
        iTween.Stop(crystalsCounter.gameObject);

        iTween.MoveTo(crystalsCounter.gameObject, _crystalsShowArgs);
        Vector3 viewportPosition = CameraMain.main.WorldToViewportPoint(position);
        crystalsTween.transform.position = uiCamera.ViewportToWorldPoint(viewportPosition); ;
        crystalsTween.transform.localScale = Vector3.one;

        iTween.ScaleFrom(crystalsTween.gameObject, Vector3.zero, _tweenDelay);
        iTween.MoveTo(crystalsTween.gameObject, _crystalsTweenArgs);
    }

    /// <summary>
    /// The counter text changes only here, after the icon arrives, so the shown total lags each
    /// pickup by the flight time. The counter then pulses from 1.2x scale and schedules its hide.
    /// </summary>
    void onCrystalsTweenComplete()
    {
        crystalsCountText.text = "" + _crystalsCount;
        crystalsCounter.transform.localScale = Vector3.one;

        iTween.ScaleFrom(crystalsCounter.gameObject, new Vector3(1.2f, 1.2f, 1.2f), 0.25f);

        crystalsTween.gameObject.SetActive(false);

        _crystalsTweenCoroutine = hideCrystalsCounter();
        StartCoroutine(_crystalsTweenCoroutine);
    }

    IEnumerator hideCrystalsCounter()
    {
        // A real-time 3 s wait, so the counter hides even while timeScale is 0.
        yield return new WaitForSecondsRealtime(3.0f);

        if (crystalsCounter.gameObject != null && _crystalsHideArgs != null)
        {
            iTween.MoveTo(crystalsCounter.gameObject, _crystalsHideArgs);
        }
    }

    IEnumerator activateObjectCoroutine(GameObject go, float delay)
    {
        // Uses scaled time, so a paused game (timeScale 0) holds the activation back. If the
        // object was destroyed while waiting, nothing happens.
        yield return new WaitForSeconds(delay);

        if (go)
        {
            go.SetActive(true);
        }
    }

    public void activateObject(GameObject go, float delay)
    {
        StartCoroutine(activateObjectCoroutine(go, delay));
    }

    /// <summary>
    /// Each slot's skillIndex selects an entry in the active skills. Slots past the end of that
    /// list, or whose entry is PLAYER_SKILL_NONE, are initialised empty and hidden; the rest get
    /// the skill's specs and the player.
    /// </summary>
    public void populatePlayerSkills()
    {
        _skillSlots = skillSlotsBase.GetComponentsInChildren<SkillSlot>();

        foreach (SkillSlot skillSlot in _skillSlots)
        {
            if (skillSlot.skillIndex < GameData.Instance.getActiveSkills().Length)
            {
                SkillIds skillId = GameData.Instance.getActiveSkills()[skillSlot.skillIndex];

                if (skillId != SkillIds.PLAYER_SKILL_NONE)
                {
                    SkillSpecs specs = ListConfig<SkillSpecs, SkillIds>.getSpecs(skillId);

                    skillSlot.init(specs, player);
                    skillSlot.gameObject.SetActive(true);
                }
                else
                {
                    skillSlot.init(null, null);
                    skillSlot.gameObject.SetActive(false);
                }
            }
            else
            {
                skillSlot.init(null, null);
                skillSlot.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Consumes the first generator spawn of the requested type, so repeated calls return
    /// successive spawns of that type. Returns Vector3.zero when none is left.
    /// </summary>
    public virtual Vector3 FindSpawnPosition(SpawnType type)
    {
        int index = -1;
        for (int i = 0; i < levelGenerator._spawns.Count; i++)
        {
            if (levelGenerator._spawns[i].type == type)
            {
                index = i;
                break;
            }
        }

        if (index != -1)
        {
            Vector3 pos = levelGenerator._spawns[index].transform.position;
            levelGenerator._spawns.RemoveAt(index);
            return pos;
        }
        return Vector3.zero;
    }

    public void pauseGame()
    {
        // timeScale 0 freezes scaled-time coroutines such as WaitForSeconds, while real-time waits
        // keep running.
        Time.timeScale = 0;
        gameRunning = false;
    }

    public void resumeGame()
    {
        Time.timeScale = 1;
        gameRunning = true;
    }

    public void completeMission()
    {
        // Forces every objective to complete and then ends the game with no delay.
        MissionController.Instance.CompleteObjectives();
        endGame(0.0f);
    }

    public void AllObjectivesCompleted()
    {
        player.GetComponent<IngameTextHandler>().showText(Localizer.text("PLAYER_ALL_COMPLETE"), 5.0f);
        updateTutorialStatus();
    }

    /// <summary>
    /// Sets tutorial flags for session levels 0, 1 and 2 only; other levels change nothing.
    /// </summary>
    private void updateTutorialStatus ()
    {
        int missionIndex = GameData.Instance.getSessionLevel ();
        if (missionIndex == 0)
        {
            GameData.Instance.tutorialFirstGameplayCompleted = true;
        }
        else if (missionIndex == 1)
        {
            GameData.Instance.tutorialAbilityUpgradeCompleted = true;
            GameData.Instance.tutorialSecondGameplayCompleted = true;
        }
        else if (missionIndex == 2)
        {
            GameData.Instance.tutorialGearUpgradeCompleted = true;
        }
    }

    public void debugEndGame(bool completed)
    {
        if (completed)
        {
            if (GameData.Instance.isHordeSession())
            {
                HordeModeController.Instance.debugEndHorde (completed);
            }
            else
            {
                completeMission();
            }
        }
        else
        {
            // The failure path only sets health to zero and leaves the end of the game to whatever
            // reacts to the player's death.
            player.GetComponent<HealthHandler>().setHealth(0);
        }
    }
    
    IEnumerator delayedEndResults(float delay)
    {
        // Scaled-time wait, so a paused game postpones the results. The player is hidden after the
        // results screen is told to show.
        yield return new WaitForSeconds(delay);
        displayEndResults();
        player.SetActive(false);
    }

    public virtual void displayEndResults()
    {
        gameRunning = false;

        bool success = false;
        // Death wins over objectives: a dead player counts as a failure, and the death is
        // recorded, even if every mandatory objective is done.
        if (_playerHealthHandler.isDead())
        {
            GameData.Instance.recordDeath();
        }
        else if (MissionController.Instance.AreAllMandatoryObjectivesCompleted())
        {
            success = true;
        }

        if (GameData.Instance.isHordeSession())
        {
            hordeResultsScreen.showResults(success);
        }
        else
        {
            resultsScreen.showResults(success);
        }
    }

    private void sendBossSummaryEvent()
    {
        BossEnemyHandler bossEnemyHandler = FindObjectOfType<BossEnemyHandler>();
        // Boss health is reported as 0 when no boss object is found.
        float bossHealthPercentage = bossEnemyHandler ? bossEnemyHandler.gameObject.GetComponent<HealthHandler>().getHealthPercentage() : 0.0f;

        bool success = MissionController.Instance.AreAllMandatoryObjectivesCompleted();
        // Session level + 1 is used as the one-based mission number for the ultra-boss and
        // boss-name lookups and for the planet parameter.
        bool isUltraBoss = GameData.Instance.GalaxyConfigPrefab.IsMissionWithUltraBoss(GameData.Instance.getSessionLevel() + 1);
        int currentSystemIndex = GameData.Instance.getCurrentGalaxyAbsoluteSystemIndex();
        BossFightConfig bossFightConfig = GameData.Instance.getBossFightConfigForSystem(currentSystemIndex);

        int starsGained = 0;
        string[] starResults = new string[3];
        StarConditionsIngameHandler starConditionsIngameHanlder = FindObjectOfType<StarConditionsIngameHandler>();

        if (starConditionsIngameHanlder)
        {
            List<StarConditionScript> starConditions = starConditionsIngameHanlder.getStarConditions();

            // Each star is "yes" if met in this run (only these are counted in starsGained), "old"
            // if it was obtained before, and "no" otherwise.
            for (int i = 0; i < starConditions.Count; ++i)
            {
                if (starConditions[i] && starConditions[i].GetIsSuccess())
                {
                    starResults[i] = "yes";
                    starsGained++;
                }
                else if (GameData.Instance.isStarObtained(currentSystemIndex, i))
                {
                    starResults[i] = "old";
                }
                else
                {
                    starResults[i] = "no";
                }
            }
        }
        else
        {
            starResults[0] = "n/a";
            starResults[1] = "n/a";
            starResults[2] = "n/a";

            // Without a star handler, the fight config is dropped so that all three star types are
            // reported as "n/a".
            bossFightConfig = null;
        }

        SWRVE.EventBuilder eventBuilder = new SWRVE.EventBuilder();
        eventBuilder.AddParam("ultraBoss", isUltraBoss ? "yes" : "no");
        eventBuilder.AddParam("bossName", MissionController.GetBossName(GameData.Instance.getSessionLevel () + 1));
        eventBuilder.AddParam("result", success ? "success" : "fail");
        eventBuilder.AddParam("playerLevel", GameData.Instance.getPlayerLevel());
        eventBuilder.AddParam("lowestHp", GameData.Instance.getLowestHealthPercentage());
        eventBuilder.AddParam("skillNr1Name", GameData.Instance.getActiveSkills()[0]);
        eventBuilder.AddParam("skillNr2Name", GameData.Instance.getActiveSkills()[1]);
        eventBuilder.AddParam("skillNr3Name", GameData.Instance.getActiveSkills()[2]);
        eventBuilder.AddParam("skillNr1Used", GameData.Instance.getItemUsed(0));
        eventBuilder.AddParam("skillNr2Used", GameData.Instance.getItemUsed(1));
        eventBuilder.AddParam("skillNr3Used", GameData.Instance.getItemUsed(2));
        eventBuilder.AddParam("planet", GameData.Instance.getSessionLevel() + 1);
        eventBuilder.AddParam("starNr1Type", bossFightConfig ? bossFightConfig.starConditions[0].name : "n/a");
        eventBuilder.AddParam("starNr2Type", bossFightConfig ? bossFightConfig.starConditions[1].name : "n/a");
        eventBuilder.AddParam("starNr3Type", bossFightConfig ? bossFightConfig.starConditions[2].name : "n/a");
        eventBuilder.AddParam("starNr1Result", starResults[0]);
        eventBuilder.AddParam("starNr2Result", starResults[1]);
        eventBuilder.AddParam("starNr3Result", starResults[2]);
        eventBuilder.AddParam("finalHp", GameData.Instance.GetPlayerHealthPercentage());
        eventBuilder.AddParam("stars", starsGained);
        eventBuilder.AddParam("weaponName", GameData.Instance.getActiveWeapon().name);
        eventBuilder.AddParam("time", GameData.Instance.getSessionLength());
        eventBuilder.AddParam("attackButtonUse", GameData.Instance.getAttackButtonUse());
        eventBuilder.AddParam("missionId", GameData.Instance.getTotalMissionNo());
        eventBuilder.AddParam("bossHp", bossHealthPercentage);
        SWRVE.SendEvent("boss.summary", eventBuilder);

        SWRVE.SendUserAttributes();
    }

    /// <summary>
    /// Separate from endGame. It sends the tutorial event, takes the median FPS (0 without a
    /// counter), stores the final health percentage, and then takes exactly one of three branches:
    /// death, success or objective failure.
    /// </summary>
    public void endGameEvents()
    {
        if (!GameData.Instance.tutorialSecondGameplayCompleted)
        {
            SWRVE.SendEvent("tutorial.evacuate");
            SWRVE.SendUserAttributes();
        }

        int fpsMedian = 0;

        if (AFPSCounter.Instance)
        {
            fpsMedian = AFPSCounter.Instance.CountFPSMedian();
        }

        GameData.Instance.SetPlayerHealthAtTheEndOfMission( player.GetComponent<HealthHandler>().getHealthPercentage() );

        if (_playerHealthHandler.isDead())
        {
            SWRVE.EventBuilder eventBuilder = getMissionEndAnalyticsParams("fail", fpsMedian);
            eventBuilder.AddParam("failReason", "death");
            SWRVE.SendEvent("mission.end", eventBuilder);
            SWRVE.SendUserAttributes();
        }
        else if (MissionController.Instance.AreAllMandatoryObjectivesCompleted())
        {
            SWRVE.SendEvent("mission.end", getMissionEndAnalyticsParams("success", fpsMedian));
            SWRVE.SendUserAttributes();

            // Must run before setLevelAsCompleted, because it compares this level with the highest
            // completed level, and marking the level first would hide a first-time clear.
            DecideIfToPlayUltraBossAnimation();

            GameData.Instance.setLevelAsCompleted(GameData.Instance.getSessionLevel());
            GalaxyManager.PerformAnimationAfterPlanetComplete = true;

            IObjectiveHandler[] optionalObjectives = MissionController.Instance.getOptionalObjectives();
            // Optional objective n is stored as number n + 1 on the level.
            for (int n = 0; n < optionalObjectives.Length; n++)
            {
                if (optionalObjectives[n].IsFinished())
                {
                    GameData.Instance.setOptionalOnlevelAsCompleted(GameData.Instance.getSessionLevel(), n + 1);
                }
            }

            // Crystals are credited to the player only on success, once per type with a stored
            // amount.
            for( int crystalTypeIndex = 0; crystalTypeIndex < 4; crystalTypeIndex++ )
            {
                if (isCrystalsCollected(crystalTypeIndex))
                {
                    GameData.Instance.addCrystals(_crystalsCollected[crystalTypeIndex], "Gameplay");
                    GameData.Instance.setCrystalsCollected(GameData.Instance.getSessionLevel(), crystalTypeIndex);
                }
            }

            GameData.Instance.levelCompleted();
        }
        else if (!MissionController.Instance.AreAllMandatoryObjectivesCompleted())
        {
            SWRVE.EventBuilder eventBuilder = getMissionEndAnalyticsParams("fail", fpsMedian);
            eventBuilder.AddParam("failReason", "objectiveFailed");
            SWRVE.SendEvent("mission.end", eventBuilder);
            SWRVE.SendUserAttributes();
        }

        if (GameData.Instance.isBossLevel(GameData.Instance.getSessionLevel()))
        {
            sendBossSummaryEvent();
        }

        // Each achievement block records this run's planet or weapon flag, unlocks the achievement
        // once every flag is set, and saves player data.
        if (!GameData.Instance.AchievementExplorerUnlocked)
        {
            switch (GameData.Instance.getSessionPlanet().ToString())
            {
                case "PLANET_JUNGLE":
                    GameData.Instance.JunglePlanetFinished = true;
                    break;
                case "PLANET_DESERT":
                    GameData.Instance.DesertPlanetFinished = true;
                    break;
                case "PLANET_ICE":
                    GameData.Instance.ArcticPlanetFinished = true;
                    break;
            }

            if(GameData.Instance.AllTypeOfPlanetFinished())
            {
                GameData.Instance.AchievementExplorerUnlocked = true;
                SocialManager.Instance.UnlockAchievement("ACHIEVEMENT_EXPLORER_ID");
            }
            GameData.Instance.savePlayerData();
        }

        if (!GameData.Instance.AchievementPragmaticUnlocked)
        {
            switch (GameData.Instance.getActiveWeapon().id.ToString())
            {
                case "WEAPON_PLAYER_DEFAULT":
                    GameData.Instance.WEAPON_PLAYER_DEFAULT_Unlocked = true;
                    break;
                case "WEAPON_PLAYER_FLAMER":
                    GameData.Instance.WEAPON_PLAYER_FLAMER_Unlocked = true;
                    break;
                case "WEAPON_PLAYER_SHOTGUN":
                    GameData.Instance.WEAPON_PLAYER_SHOTGUN_Unlocked = true;
                    break;
                case "WEAPON_PLAYER_LASER_GUN":
                    GameData.Instance.WEAPON_PLAYER_LASER_GUN_Unlocked = true;
                    break;
                case "WEAPON_PLAYER_TESLA_GUN":
                    GameData.Instance.WEAPON_PLAYER_TESLA_GUN_Unlocked = true;
                    break;
                case "WEAPON_PLAYER_HAND_CANNON":
                    GameData.Instance.WEAPON_PLAYER_HAND_CANNON_Unlocked = true;
                    break;
                case "WEAPON_PLAYER_MACHINE_GUN":
                    GameData.Instance.WEAPON_PLAYER_MACHINE_GUN_Unlocked = true;
                    break;
            }

            if (GameData.Instance.AllTypeOfWeaponsUnlocked())
            {
                GameData.Instance.AchievementPragmaticUnlocked = true;
                SocialManager.Instance.UnlockAchievement("ACHIEVEMENT_PRAGMATIC_ID");
            }
            GameData.Instance.savePlayerData();
        }

        // Runs after every branch, as the last step of the end-of-game bookkeeping.
        LevelInfo.Instance.cleanup();
    }

    void DecideIfToPlayUltraBossAnimation ()
    {
        int levelIndex = GameData.Instance.getSessionLevel();
        int highestCompletedLevel = GameData.Instance.getHighestCompletedLevel();

        bool levelHasUltraBoss = GameData.Instance.GalaxyConfigPrefab.IsMissionWithUltraBoss(levelIndex + 1);

        // Triggers only on a first clear. With an ultra boss at level 4 and a highest completed
        // level of 3 the animation is queued, but replaying level 2 with a highest of 5 is not.
        if (levelHasUltraBoss && levelIndex > highestCompletedLevel)
        {
            GameData.Instance.SetShouldUltraBossDropAnimationPlay(true);
        }
    }

    SWRVE.EventBuilder getMissionEndAnalyticsParams(string result, int fpsMedian)
    {
        SWRVE.EventBuilder eventBuilder = new SWRVE.EventBuilder();
        eventBuilder.AddParam("result", result);
        eventBuilder.AddParam("planet", GameData.Instance.getSessionLevel() + 1);
        eventBuilder.AddParam("skillNr1Name", GameData.Instance.getActiveSkills()[0]);
        eventBuilder.AddParam("skillNr1Used", GameData.Instance.getItemUsed(0));
        eventBuilder.AddParam("skillNr2Name", GameData.Instance.getActiveSkills()[1]);
        eventBuilder.AddParam("skillNr2Used", GameData.Instance.getItemUsed(1));
        eventBuilder.AddParam("skillNr3Name", GameData.Instance.getActiveSkills()[2]);
        eventBuilder.AddParam("skillNr3Used", GameData.Instance.getItemUsed(2));
        eventBuilder.AddParam("lowestHp", GameData.Instance.getLowestHealthPercentage());
        eventBuilder.AddParam("finalHp", GameData.Instance.GetPlayerHealthPercentage());
        eventBuilder.AddParam("enemiesKilled", GameData.Instance.getSessionKillCount());
        eventBuilder.AddParam("enemiesSpawned", GameData.Instance.GetSessionEnemySpawnCount());
        eventBuilder.AddParam("weaponName", GameData.Instance.getActiveWeapon().name);
        eventBuilder.AddParam("attackButtonUse", GameData.Instance.getAttackButtonUse());
        eventBuilder.AddParam("time", GameData.Instance.getSessionLength());
        eventBuilder.AddParam("playerLevel", GameData.Instance.getPlayerLevel());
        eventBuilder.AddParam("missionId", GameData.Instance.getTotalMissionNo());
        eventBuilder.AddParam("fps", fpsMedian);
        eventBuilder.AddParam("goblin", GameData.Instance.getSessionGoblinStatus());
        int levelIndex = GameData.Instance.getSessionLevel();
        bool bossMission = GameData.Instance.isBossLevel(levelIndex);
        string missionType = "normal";
        if (bossMission)
        {
            missionType = "boss";
        }
        // When a mission is both a boss and a multiplayer mission, "coop" overrides "boss".
        bool multiplayerMission = GameData.Instance.isMultiplayerMission(levelIndex);
        if (multiplayerMission)
        {
            missionType = "coop";
        }
        eventBuilder.AddParam("typeMission", missionType);
        return eventBuilder;
    }

    void hideIngameActionPanel()
    {
        GameObject ingameActionPanel = GameObject.Find("IngameActionPanel");

        if (ingameActionPanel != null)
        {
            System.Collections.Hashtable itweenHash = new System.Collections.Hashtable();
            itweenHash.Add("easetype", iTween.EaseType.easeInSine);
            itweenHash.Add("time", 0.5f);
            // Moves the panel's y down by its own height. ignoretimescale lets it slide even while
            // the game is paused.
            itweenHash.Add("y", -ingameActionPanel.GetComponent<RectTransform>().rect.height);
            itweenHash.Add("isrect", true);
            itweenHash.Add("movetopath", false);
            itweenHash.Add("ignoretimescale", true);

            iTween.MoveTo(ingameActionPanel, itweenHash);
        }
    }

    public virtual void endGame(float delay)
    {
        if (gameRunning)
        {
            gameRunning = false;
            player.GetComponent<PlayerController>().disablePlayer();
            // Turns off the player's HealthHandler component before the delayed results coroutine
            // starts.
            _playerHealthHandler.enabled = false;
            StartCoroutine(delayedEndResults(delay));
        }
    }

    private void debugEndGameCmd(string success)
    {
        // Only the exact, case-sensitive string "true" means success; any other argument ends the
        // game as a failure.
        debugEndGame(success.Equals("true"));
    }

    IEnumerator setPlayerGodModeCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        _playerHealthHandler.setGodMode(_playerGodModePreviousState);
    }

    public void setPlayerGodMode(bool godModeState, float duration)
    {
        // Saves the current state so that the coroutine can restore it after the duration, which
        // is measured in scaled time.
        _playerGodModePreviousState = _playerHealthHandler.getGodMode();
        _playerHealthHandler.setGodMode(godModeState);

        StartCoroutine(setPlayerGodModeCoroutine(duration));
    }

    public void registerPlayer(GameObject player)
    {
        if (_players.Contains(player))
            return;
        _players.Add(player);
    }

    public List<GameObject> getPlayers()
    {
        // Returns the live list itself, so callers see later registrations.
        return _players;
    }
}
