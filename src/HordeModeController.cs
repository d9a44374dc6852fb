/*
 * Runs horde mode. On start it loads the session's level config and may replace it from a live
 * event's remote attributes. It then spawns horde spawners and turrets at the configured positions
 * and fills the reward bar with one reward per wave. Each frame, Update switches between a break
 * phase, which drives the prepare text and a countdown of the last seconds, and a wave phase,
 * which sets up and starts every spawner and then tracks progress until it reaches 1. Progress is
 * the spawners' average kill progress, or elapsed horde time when a time limit is set. After the
 * last wave the results screen is shown once and the loop stops.
 */
using System.Collections.Generic;
using UnityEngine;

public class HordeModeController : MonoBehaviour
{
    /// <summary>
    /// One clone is made per configured spawner, as a child of this object. Each clone's list index
    /// matches its entry in the config's spawner list, and initializeWave relies on that to pick
    /// capsule prefabs.
    /// </summary>
    public HordeEnemySpawner hordeSpawnerPrefab;
    public GameObject hordeTurretPrefab;
    /// <summary>
    /// Last whole second shown by the countdown. It starts at 999 so the first second at or below 3
    /// always animates.
    /// </summary>
    private int LastCountDownSecond = 999;
    private FullScreenCountDownHandler CountDownHandler;
    private GameObject HordeModeWaveClearedPanel;
    private HordeLevelConfig _hordeLevelConfig;
    private List<HordeEnemySpawner> _hordeSpawners = new List<HordeEnemySpawner>();
    private HordeModeObjectiveHandler _objectiveHandler;
    /// <summary>
    /// Absolute Time.time at which the current break ends and the next wave may start.
    /// </summary>
    private float _nextWaveTime;
    private float _waveBreakTime;
    /// <summary>
    /// Number of waves started so far. Once a wave starts this is its 1-based number, so index
    /// _waveCount-1 is the current wave.
    /// </summary>
    private int _waveCount;
    /// <summary>
    /// Set once the results screen is shown, which stops all work in Update.
    /// </summary>
    private bool _hordeEnded;
    private LevelController _levelController;
    private RewardProgressBar _rewardProgressBar;
    /// <summary>
    /// A value above 0 turns on timed mode: progress comes from _hordeTime instead of kills, and
    /// spawner kill limits are lifted.
    /// </summary>
    private float _hordeTimelimit;
    /// <summary>
    /// Seconds spent in waves while the player is alive; break time is not counted.
    /// </summary>
    private float _hordeTime = 0;
    private bool CountDownInitialized;

    private static HordeModeController _instance;

    /// <summary>
    /// The first read before Awake has set an instance looks the controller up in the scene.
    /// </summary>
    public static HordeModeController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<HordeModeController>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        // A second controller removes its own component, so only the first one keeps driving the
        // horde.
        if (_instance)
        {
            Destroy(this);
        }
        else
        {
            _instance = this;
        }
    }

    // Use this for initialization
    void Start()
    {
        GameObject countDownTextObject = GameObject.FindGameObjectWithTag("CountDownText");

        if (countDownTextObject != null)
        {
            CountDownHandler = countDownTextObject.GetComponent<FullScreenCountDownHandler>();
        }

        HordeModeWaveClearedPanel = GameObject.FindGameObjectWithTag("HordeModeWaveClearedPanel");
        _hordeLevelConfig = GameData.Instance.getHordeSessionLevelConfig();
        // This must run before initializeLevel, because it replaces the spawner, turret and wave
        // lists that initializeLevel reads.
        overrideHordeConfigFromSWRVE();
        _hordeTimelimit = GameData.Instance.getHordeTimelimit();
        _levelController = LevelController.Instance;
        _objectiveHandler = FindObjectOfType<HordeModeObjectiveHandler>();
        // The level's regular enemy spawner is switched off, so only the horde spawners create
        // enemies.
        _levelController.GetComponent<EnemySpawner>().enabled = false;
        initializeLevel();
        // The field is assigned before initializeRewards because getProgress reads this field, not
        // the argument.
        _rewardProgressBar = LevelController.Instance.rewardProgressbar;
        initializeRewards(_rewardProgressBar);
    }

    /// <summary>
    /// Parses "x,y;x,y" pairs; for example "1,2;3.5,4" gives (1,2) and (3.5,4). Entries without
    /// exactly two parseable numbers are dropped, so later pairs move up an index. An empty string
    /// gives an empty array.
    /// </summary>
    private Vector2[] getArrayOfVectors2FromString(string arrayOfVector2String)
    {
        List<Vector2> vector2Vals = new List<Vector2>();
        string[] vector2s = arrayOfVector2String.Split(';');

        for (int i = 0; i < vector2s.Length; i++)
        {
            string[] vector2Str = vector2s[i].Split(',');
            float x, y;
            if (vector2Str.Length == 2 && float.TryParse(vector2Str[0], out x) && float.TryParse(vector2Str[1], out y))
            {
                vector2Vals.Add(new Vector2(x, y));
            }
        }
        return vector2Vals.ToArray();
    }

    /// <summary>
    /// Splits on commas and trims each part without dropping any. An empty string gives one empty
    /// entry rather than an empty array.
    /// </summary>
    private string[] getArrayOfStringsFromString(string arrayOfStrings)
    {
        string[] stringVals = arrayOfStrings.Split(',');

        for (int i = 0; i < stringVals.Length; i++)
        {
            stringVals[i] = stringVals[i].Trim();
        }

        return stringVals;
    }

    /// <summary>
    /// Parses comma-separated floats and drops any entry that fails to parse. For example "1.5,x,2"
    /// gives [1.5, 2], so the 2 now belongs to the second wave, not the third.
    /// </summary>
    private float[] getArrayOfFloatsFromString(string arrayOfFloats)
    {
        List<float> floatVals = new List<float>();
        string[] floats = arrayOfFloats.Split(',');

        for (int i = 0; i < floats.Length; i++)
        {
            float val = 0;
            if (float.TryParse(floats[i].Trim(), out val))
            {
                floatVals.Add(val);
            }
        }

        return floatVals.ToArray();
    }

    /// <summary>
    /// Scans the specs for the first whose name is "ENEMY_NAME_" followed by the given text. With
    /// no match it returns ENEMY_NONE, which callers use to skip unknown names.
    /// </summary>
    private EnemyIds getEnemyIdFromString(string enemyId)
    {
        EnemySpecs[] enemySpecs = ListConfig<EnemySpecs, EnemyIds>.getSpecsList();

        for (int i = 0; i < enemySpecs.Length; i++)
        {
            if (enemySpecs[i].name == "ENEMY_NAME_" + enemyId)
            {
                return enemySpecs[i].id;
            }
        }

        return EnemyIds.ENEMY_NONE;
    }

    /// <summary>
    /// Places spawners and turrets in this object's local space, mapping each config (x, y) to (x,
    /// 0, y), and schedules the first wave. The config must hold at least one wave, since waves[0]
    /// is read.
    /// </summary>
    private void initializeLevel()
    {
        // Instantiate the enemy spawners
        for (int i = 0; i < _hordeLevelConfig.spawners.Count; i++)
        {
            HordeEnemySpawner spawner = Instantiate(hordeSpawnerPrefab, transform);
            Vector2 pos = _hordeLevelConfig.spawners[i].spawnerPosition;
            spawner.transform.localPosition = new Vector3(pos.x, 0f, pos.y);
            _hordeSpawners.Add(spawner);
        }

        // Instantiate the turrets
        for (int i = 0; i < _hordeLevelConfig.turretsPosition.Count; i++)
        {
            GameObject turret = Instantiate(hordeTurretPrefab, transform);
            Vector2 pos = _hordeLevelConfig.turretsPosition[i];
            turret.transform.localPosition = new Vector3(pos.x, 0f, pos.y);
        }

        _waveBreakTime = _hordeLevelConfig.waves[0].waveBreakTime;
        // The first break gets three extra seconds; for example, a 10 s break starts wave 1 at 13
        // s after Start.
        _nextWaveTime = Time.time + _waveBreakTime + 3f;
        _waveCount = 0;
        _hordeEnded = false;
        _hordeTime = 0;
    }

    /// <summary>
    /// Pushes one wave's settings into every spawner and starts them. Indices past the last wave
    /// are clamped to it, so the final wave's settings are reused.
    /// </summary>
    private void initializeWave(int waveNumber)
    {
        waveNumber = Mathf.Min(waveNumber, _hordeLevelConfig.waves.Count - 1);

        int numberOfElitesPending = _hordeLevelConfig.waves[waveNumber].elites.Count;

        for (int i = 0; i < _hordeSpawners.Count; i++)
        {
            _hordeSpawners[i].numberOfWaves = _hordeLevelConfig.waves[waveNumber].numberOfSubwaves;
            _hordeSpawners[i].numberOfEnemiesPerWave = _hordeLevelConfig.waves[waveNumber].numberOfEnemiesPerSubwave;
            _hordeSpawners[i].spawnedEnemiesLimit = _hordeLevelConfig.waves[waveNumber].enemiesLimitPerSpawner;

            // For example, 5 enemies per subwave over 3 subwaves sets the limit to 15, the
            // spawner's whole wave.
            if (_hordeTimelimit > 0)
            {   
                // Remove kill limit on timed modes 
                _hordeSpawners[i].spawnedEnemiesLimit = _hordeSpawners[i].numberOfEnemiesPerWave * _hordeSpawners[i].numberOfWaves;
            }
            
            _hordeSpawners[i].waveInterval = _hordeLevelConfig.waves[waveNumber].subwaveInterval;
            // Each spawner gets its own copy of the spawn table, so no spawner holds the config's
            // list.
            _hordeSpawners[i].enemiesSpawnTable = new List<EnemySpawnConfig>(_hordeLevelConfig.waves[waveNumber].enemySpawnConfig);
            // Elites are handed out one per spawner from the end of the list. With 2 elites and 3
            // spawners, spawner 0 gets elites[1], spawner 1 gets elites[0], and spawner 2 gets
            // ENEMY_NONE with null actions. Elites beyond the spawner count are not used. The
            // decrement inside the comparison means the next two lines read the already lowered
            // index.
            _hordeSpawners[i].spawnElite = numberOfElitesPending-- > 0;
            _hordeSpawners[i].eliteEnemyId = numberOfElitesPending >= 0 ? _hordeLevelConfig.waves[waveNumber].elites[numberOfElitesPending].eliteEnemyId : EnemyIds.ENEMY_NONE;
            _hordeSpawners[i].eliteActions = numberOfElitesPending >= 0 ? _hordeLevelConfig.waves[waveNumber].elites[numberOfElitesPending].eliteActions : null;
            _hordeSpawners[i].healthMultiplier = _hordeLevelConfig.waves[waveNumber].healthMultiplier;
            _hordeSpawners[i].damageMultiplier = _hordeLevelConfig.waves[waveNumber].damageMultiplier;
            // Reads the config spawner at the same index, relying on _hordeSpawners having been
            // built from that list in the same order.
            _hordeSpawners[i].capsulePrefab = _hordeLevelConfig.spawners[i].capsulePrefab;
            _hordeSpawners[i].initialize();
            _hordeSpawners[i].startSpawner();
        }
        _objectiveHandler.setStatusText(Localizer.text("HORDE_DEFEAT_ALL_ENEMIES"));
    }

    /// <summary>
    /// If the session's live event names a remote config, spawners, turrets and waves are rebuilt
    /// from its resource attributes. With no live event or an empty name, the stored config is kept
    /// unchanged.
    /// </summary>
    private void overrideHordeConfigFromSWRVE()
    {
        LiveEvent liveEvent = GameData.Instance.getSessionLiveEvent();
        if (liveEvent == null || liveEvent.hordeSWRVEConfig == string.Empty)
        {
            return;
        }

        // load Spawners and capsules
        Vector2[] spawnersPositions = getArrayOfVectors2FromString(
            SWRVE.GetResourceAttribute(liveEvent.hordeSWRVEConfig, "SpawnersPositions", string.Empty));
        string[] spawnersCapsulesNames = getArrayOfStringsFromString(
            SWRVE.GetResourceAttribute(liveEvent.hordeSWRVEConfig, "SpawnersCapsules", string.Empty));

        // The stored spawner list is replaced, not merged; the number of parsed positions decides
        // how many spawners exist.
        _hordeLevelConfig.spawners = new List<HordeLevelConfig.HordeSpawnerConfig>();

        for (int i = 0; i < spawnersPositions.Length; i++)
        {
            _hordeLevelConfig.spawners.Add(new HordeLevelConfig.HordeSpawnerConfig());
            _hordeLevelConfig.spawners[i].spawnerPosition = spawnersPositions[i];
            // Capsule names pair with positions by index; a position with no matching name gets
            // no capsule prefab.
            _hordeLevelConfig.spawners[i].capsulePrefab = i < spawnersCapsulesNames.Length ? Resources.Load<GameObject>("Prefabs/Horde/" + spawnersCapsulesNames[i]) : null;
        }

        // load turrets positions
        _hordeLevelConfig.turretsPosition = new List<Vector2>(getArrayOfVectors2FromString(
            SWRVE.GetResourceAttribute(liveEvent.hordeSWRVEConfig, "TurretsPositions", string.Empty)));
        
        // load waves
        int numberOfWaves = SWRVE.GetResourceAttribute(liveEvent.hordeSWRVEConfig, "NumberOfWaves", 0);      
        
        // Each list holds one value per wave, in order. A wave with no value gets 1 for the
        // multipliers and 0 for everything else, and the counts are truncated to int.
        float[] healthMultipliers = getArrayOfFloatsFromString(
            SWRVE.GetResourceAttribute(liveEvent.hordeSWRVEConfig, "WavesHealthMultipliers", string.Empty));
        float[] damageMultipliers = getArrayOfFloatsFromString(
            SWRVE.GetResourceAttribute(liveEvent.hordeSWRVEConfig, "WavesDamageMultipliers", string.Empty));
        float[] breakTimes = getArrayOfFloatsFromString(
            SWRVE.GetResourceAttribute(liveEvent.hordeSWRVEConfig, "WavesBreakTimes", string.Empty));
        float[] numberOfSubwaves = getArrayOfFloatsFromString(
            SWRVE.GetResourceAttribute(liveEvent.hordeSWRVEConfig, "WavesNumberOfSubwaves", string.Empty));
        float[] numberOfEnemiesPerSubwaves = getArrayOfFloatsFromString(
            SWRVE.GetResourceAttribute(liveEvent.hordeSWRVEConfig, "WavesNumberOfEnemiesPerSubwaves", string.Empty));
        float[] enemiesLimitPerSpawners = getArrayOfFloatsFromString(
            SWRVE.GetResourceAttribute(liveEvent.hordeSWRVEConfig, "WavesEnemiesLimitPerSpawners", string.Empty));
        float[] subwaveIntervals = getArrayOfFloatsFromString(
            SWRVE.GetResourceAttribute(liveEvent.hordeSWRVEConfig, "WavesSubwaveIntervals", string.Empty));


        // NumberOfWaves alone sets the wave count; with its default of 0 the wave list ends up
        // empty.
        _hordeLevelConfig.waves = new List<HordeLevelConfig.HordeWaveConfig>();

        for (int i = 0; i < numberOfWaves; i++)
        {
            HordeLevelConfig.HordeWaveConfig wave = new HordeLevelConfig.HordeWaveConfig();
            wave.healthMultiplier = healthMultipliers.Length > i ? healthMultipliers[i] : 1f;
            wave.damageMultiplier = damageMultipliers.Length > i ? damageMultipliers[i] : 1f;
            wave.waveBreakTime = breakTimes.Length > i ? breakTimes[i] : 0f;
            wave.numberOfSubwaves = numberOfSubwaves.Length > i ? (int)numberOfSubwaves[i] : 0;
            wave.numberOfEnemiesPerSubwave = numberOfEnemiesPerSubwaves.Length > i ? (int)numberOfEnemiesPerSubwaves[i] : 0;
            wave.enemiesLimitPerSpawner = enemiesLimitPerSpawners.Length > i ? (int)enemiesLimitPerSpawners[i] : 0;
            wave.subwaveInterval = subwaveIntervals.Length > i ? subwaveIntervals[i] : 0f;

            _hordeLevelConfig.waves.Add(wave);
        }

        // load spawn configuration of each wave
        for (int i = 0; i < numberOfWaves; i++)
        {
            // Attribute names start at Wave1. Each value is a ";"-separated list of "name,weight"
            // pairs, such as "A,2;B,1". Entries with a bad weight or an unknown name are skipped.
            string[] enemies = SWRVE.GetResourceAttribute(liveEvent.hordeSWRVEConfig, "Wave" + (i + 1) + "Enemies", string.Empty).Split(';');
            _hordeLevelConfig.waves[i].enemySpawnConfig = new List<EnemySpawnConfig>();

            // load enemies config
            for (int e = 0; e < enemies.Length; e++)
            {
                string[] enemyConfig = enemies[e].Split(',');
                float val;
                if (enemyConfig.Length == 2 && float.TryParse(enemyConfig[1].Trim(), out val))
                {                    
                    EnemyIds id = getEnemyIdFromString(enemyConfig[0].Trim());

                    if (id != EnemyIds.ENEMY_NONE)
                    {
                        EnemySpawnConfig configElement = new EnemySpawnConfig();
                        configElement.enemyId = id;
                        configElement.weight = val;
                        _hordeLevelConfig.waves[i].enemySpawnConfig.Add(configElement);
                    }
                }
            }
        }     

        // Load elite config
        for (int i = 0; i < numberOfWaves; i++)
        {
            // Entries take the form "name[,action[,cooldown[,minDistance,maxDistance]]]". An elite
            // with no action, or whose action asset fails to load, is still added, but with an
            // empty action list.
            string[] elites = SWRVE.GetResourceAttribute(liveEvent.hordeSWRVEConfig, "Wave" + (i + 1) + "Elites", string.Empty).Split(';');
            _hordeLevelConfig.waves[i].elites = new List<HordeLevelConfig.HordeElite>();

            // load elites config
            for (int e = 0; e < elites.Length; e++)
            {
                string[] eliteConfig = elites[e].Split(',');

                if (eliteConfig.Length >= 1)
                {
                    EnemyIds id = getEnemyIdFromString(eliteConfig[0].Trim());

                    if (id != EnemyIds.ENEMY_NONE)
                    {
                        HordeLevelConfig.HordeElite elite = new HordeLevelConfig.HordeElite();
                        elite.eliteEnemyId = id;
                        elite.eliteActions = new List<BossActionContainer>();

                        if (eliteConfig.Length >= 2)
                        {
                            BossActionContainer eliteAction = new BossActionContainer();
                            // The single action always has frequency 1. Its conditions come from
                            // assets whose names embed the parsed numbers; for example, a cooldown
                            // of 5 loads Cooldown5sCondition.
                            eliteAction.Frequency = 1f;
                            eliteAction.BossAction = Resources.Load<BossAction>("Config/Bosses/EliteActions/" + eliteConfig[1]);

                            if (eliteAction.BossAction)
                            {
                                int cooldownSeconds;
                                // A cooldown of 0 or less, an unparseable number or a missing
                                // asset adds no condition.
                                if (eliteConfig.Length >= 3 && int.TryParse(eliteConfig[2], out cooldownSeconds) && cooldownSeconds > 0)
                                {
                                    CooldownCondition cooldownCondition = Resources.Load<CooldownCondition>("Config/Bosses/ActionConditions/Cooldown" + cooldownSeconds + "sCondition");
                                    if (cooldownCondition)
                                    {
                                        eliteAction.ActionConditions.Add(cooldownCondition);
                                    }
                                }

                                // Distance limits need both fields present. Each side is checked
                                // on its own, so 0 for one side skips only that side.
                                if (eliteConfig.Length >= 5)
                                {
                                    int minPlayerDistance, maxPlayerDistance;

                                    if (int.TryParse(eliteConfig[3], out minPlayerDistance) && minPlayerDistance > 0)
                                    {
                                        DistanceToPlayerCondition distanceCondition = Resources.Load<DistanceToPlayerCondition>("Config/Bosses/ActionConditions/DistanceToPlayerMoreThan" + minPlayerDistance);
                                        if (distanceCondition)
                                        {
                                            eliteAction.ActionConditions.Add(distanceCondition);
                                        }
                                    }

                                    if (int.TryParse(eliteConfig[4], out maxPlayerDistance) && maxPlayerDistance > 0)
                                    {
                                        DistanceToPlayerCondition distanceCondition = Resources.Load<DistanceToPlayerCondition>("Config/Bosses/ActionConditions/DistanceToPlayerLessThan" + maxPlayerDistance);
                                        if (distanceCondition)
                                        {
                                            eliteAction.ActionConditions.Add(distanceCondition);
                                        }
                                    }
                                }

                                elite.eliteActions.Add(eliteAction);
                            }
                        }
                        
                        _hordeLevelConfig.waves[i].elites.Add(elite);
                    }
                }
            }
        }
        
        // Cleanup all the reward because they don't make much sense in this case
        for (int i = 0; i < numberOfWaves; i++)
        {
            // Every wave gets an empty reward here; overrideRewardsFromLiveEvent can still fill
            // them later in initializeRewards.
            _hordeLevelConfig.waves[i].reward = new HordeLevelConfig.HordeReward();
        }
    }

    /// <summary>
    /// Shows the reward of the wave just finished, at index _waveCount-1. The flag passed to
    /// SetReward is true when the saved completed-wave count already reaches this wave or the level
    /// is marked finished.
    /// </summary>
    private void showWaveCompletedPanel()
    {
        bool waveFinished = GameData.Instance.getHordeCompletedWaves() >= _waveCount || GameData.Instance.isHordeCurrentlyPlayedLevelFishied();
        HordeModeWaveClearedPanel.transform.GetChild(0).gameObject.SetActive(true);
        WaveClearedPanelHandler waveClearedPanelHandler = HordeModeWaveClearedPanel.transform.GetChild(0).gameObject.GetComponent<WaveClearedPanelHandler>();        
        waveClearedPanelHandler.SetReward(_hordeLevelConfig.waves[_waveCount-1].reward.rewardType, _hordeLevelConfig.waves[_waveCount-1].reward.amount, _hordeLevelConfig.waves[_waveCount-1].reward.chest, waveFinished);
        AudioManager.Instance.playSound(SoundIds.SOUND_OBJECTIVE_COMPLETED);
    }

    /// <summary>
    /// Stops every spawner and schedules the next wave. Because _waveCount is the 1-based number of
    /// the finished wave, index _waveCount is the next wave, and its break time is used, clamped to
    /// the last wave.
    /// </summary>
    private void endWave()
    {
        _waveBreakTime = _hordeLevelConfig.waves[Mathf.Min(_waveCount, _hordeLevelConfig.waves.Count - 1)].waveBreakTime;
        _nextWaveTime = Time.time + _waveBreakTime;

        for (int i = 0; i < _hordeSpawners.Count; i++)
        {
            _hordeSpawners[i].stopSpawner();
        }

        // After the last wave the results screen is shown once, and _hordeEnded then stops Update
        // from starting anything else.
        if (_waveCount >= _hordeLevelConfig.waves.Count && !_hordeEnded)
        {
            _hordeEnded = true;
            LevelController.Instance.hordeResultsScreen.showResults(true);
            AudioManager.Instance.playSound(SoundIds.SOUND_VICTORY_PANEL);
        }
        else
        {
            showWaveCompletedPanel();
        }
    }

    /// <summary>
    /// Computes wave progress from 0 to 1, feeds it to the objective and the reward bar, and ends
    /// the wave when it reaches 1.
    /// </summary>
    private void updateWaveProgress()
    {
        // compute kill progress
        float killsAmount = 0f;

        for (int i = 0; i < _hordeSpawners.Count; i++)
        {
            killsAmount += _hordeSpawners[i].getKillEnemyProgress();
        }

        killsAmount /= _hordeSpawners.Count;

        if (_hordeTimelimit > 0)
        {
            // Timed mode splits the limit evenly. A 300 s limit with 3 waves gives 100 s each, so
            // during wave 2 with _hordeTime at 150, progress is (150-100)/100 = 0.5.
            float timeForWave = _hordeTimelimit / _hordeLevelConfig.waves.Count;
            killsAmount = (_hordeTime - timeForWave * (_waveCount - 1)) / timeForWave;
        }

        // update progress on rewards bar
        _objectiveHandler.SetProgress(killsAmount);

        if (_rewardProgressBar)
        {
            // Untimed overall progress places the wave within the whole run. In wave 2 of 4 with
            // half the kills done, it is 0.5/4 + 1/4 = 0.375.
            float progress = _waveCount > 0 ? killsAmount / (float)_hordeLevelConfig.waves.Count + (_waveCount - 1f) / (float)_hordeLevelConfig.waves.Count : 0f;

            if (_hordeTimelimit > 0)
            {
                // Timed mode shows the share of total time used, capped at 1.
                progress = Mathf.Min( _hordeTime / _hordeTimelimit, 1f);
            }

            _rewardProgressBar.setProgress(progress);
        }

        // end wave if needed
        if (killsAmount >= 1f)
        {
            endWave();
        }
    }

    /// <summary>
    /// Returns true as soon as one spawner reports active; Update treats false as the signal to
    /// start a new wave.
    /// </summary>
    private bool isAnySpawnerActive()
    {
        for (int i = 0; i < _hordeSpawners.Count; i++)
        {
            if (_hordeSpawners[i].isActive())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// During a break, shows which wave comes next and fills the progress as the break runs out.
    /// </summary>
    private void updatePrepareForWaveStatus()
    {
        string statusText = Localizer.text("HORDE_PREPARE_FOR_WAVE_X").Replace("{0}", (_waveCount + 1).ToString());
        _objectiveHandler.setStatusText(statusText);
        _objectiveHandler.SetProgress(1f - (_nextWaveTime - Time.time) / _waveBreakTime);


        if (CountDownHandler != null)
        {
            float TimeRemaining = _nextWaveTime - Time.time;
            // Remaining time is truncated, so 2.7 s shows 2. Values from 0 up to 1, and small
            // negatives, truncate to 0, which shows the wave title instead of a digit.
            int nextWaveTimeInteger = (int)TimeRemaining;
            if (nextWaveTimeInteger <= 3 && nextWaveTimeInteger != LastCountDownSecond)
            {
                if (nextWaveTimeInteger > 0)
                {
                    CountDownHandler.SetStartScale(2f);
                    CountDownHandler.SetStandardScale(1f);
                    CountDownHandler.SetEndScale(1f);
                    CountDownHandler.AnimateCounter(nextWaveTimeInteger.ToString());
                    AudioManager.Instance.playSound(SoundIds.SOUND_HORDE_COUNTER);
                }
                else
                {
                    CountDownHandler.SetStartScale(1.5f);
                    CountDownHandler.SetStandardScale(0.75f);
                    CountDownHandler.SetEndScale(0.75f);
                    CountDownHandler.AnimateCounter(string.Format(Localizer.text("HORDE_MODE_WAVE_X"), _waveCount + 1));
                    AudioManager.Instance.playSound(SoundIds.SOUND_BOSS_RESULTS_PANEL_SHOW);
                }
                // Remembering the shown second makes each digit animate and play its sound once
                // rather than every frame. The next break's 3 differs from the previous break's
                // final 0, so the countdown restarts without a reset.
                LastCountDownSecond = nextWaveTimeInteger;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // A wave starts on the first frame after the break on which no spawner is active. The wave
        // count rises only after initializeWave, so that call receives the 0-based index.
        if (!_hordeEnded)
        {
            if (Time.time >= _nextWaveTime)
            {
                if(!_levelController.player.GetComponent<HealthHandler>().isDead())
                {
                    // Horde time only runs after the break ends and while the player is alive,
                    // which is what timed progress measures.
                    _hordeTime += Time.deltaTime;
                }
                if (!isAnySpawnerActive())
                {
                    initializeWave(_waveCount);
                    _waveCount++;
                }
                else
                {
                    updateWaveProgress();
                }
            }
            else
            {
                updatePrepareForWaveStatus();
            }
        }
    }

    /// <summary>
    /// Copies live event rewards onto waves by index, up to the shorter of the two lists. A chest
    /// reward applies only when its chest asset loads, and then with amount 1; otherwise that wave
    /// keeps its current reward.
    /// </summary>
    void overrideRewardsFromLiveEvent()
    {
        LiveEvent liveEvent = GameData.Instance.getSessionLiveEvent();

        for (int i = 0; i < liveEvent.rewards.Count && i < _hordeLevelConfig.waves.Count; i++)
        {
            if (liveEvent.rewards[i].rewardType == RewardType.REWARD_CHEST)
            {
                TokenCurrencyChest chest = Resources.Load<TokenCurrencyChest>("Config/TokenCurrencyChests/" + liveEvent.rewards[i].chestName);

                if (chest)
                {
                    _hordeLevelConfig.waves[i].reward.rewardType = RewardType.REWARD_CHEST;
                    _hordeLevelConfig.waves[i].reward.chest = chest;
                    _hordeLevelConfig.waves[i].reward.amount = 1;
                }
            }
            else
            {
                _hordeLevelConfig.waves[i].reward.rewardType = liveEvent.rewards[i].rewardType;
                _hordeLevelConfig.waves[i].reward.amount = liveEvent.rewards[i].amount;
            }
        }
    }

    /// <summary>
    /// Fills the bar with one reward per wave in wave order. It then checkmarks the completed waves
    /// from the first onward, or all of them when the level is marked finished.
    /// </summary>
    public void initializeRewards(RewardProgressBar rewardProgressBar)
    {
        if(GameData.Instance.isLiveEventSession())
        {
            overrideRewardsFromLiveEvent();
        }

        rewardProgressBar.clearRewards();

        for (int i = 0; i < _hordeLevelConfig.waves.Count; i++)
        {
            rewardProgressBar.addReward(_hordeLevelConfig.waves[i].reward.rewardType, _hordeLevelConfig.waves[i].reward.amount, _hordeLevelConfig.waves[i].reward.chest);
        }

        rewardProgressBar.gameObject.SetActive(true);
        // getProgress reads _rewardProgressBar, so this reapplies that bar's current value.
        rewardProgressBar.setProgress(getProgress());
        int completedWaves = GameData.Instance.getHordeCompletedWaves();
        if(GameData.Instance.isHordeCurrentlyPlayedLevelFishied())
        {
            completedWaves = _hordeLevelConfig.waves.Count;
        }
        for(int i=0; i<completedWaves; ++i)
        {
            rewardProgressBar.checkmarkReward(i);
        }
    }

    public float getProgress()
    { 
        return _rewardProgressBar.getProgress();
    }

    /// <summary>
    /// Forces the last-wave branch of endWave by setting the wave count to the total and filling
    /// the bar.
    /// </summary>
    public void debugEndHorde(bool success)
    {
        _waveCount = _hordeLevelConfig.waves.Count;
        _rewardProgressBar.setProgress(1);
        endWave();
    }
}
