using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// The persistent hub of the game: loads the player's save (PlayerData) from persistentDataPath or
/// creates a new one, keeps the running session (SessionData), saves on savePlayerData() and answers
/// the economy, progress, session and settings calls. The first scene holds it; it takes the
/// program to the main menu once the save is loaded.
/// </summary>
public class GameData : MonoBehaviour
{
    public const string SAVE_FILE_NAME = "playerData.dat";
    private const int SAVE_DATA_VERSION = 3;

    // Each byte of PlayerData.completedLevels holds one level: bit 0 marks it completed, bits 1-3
    // the optional objectives 1-3 finished on it, bits 4-7 the crystal slots 0-3 collected there.
    private const int LEVEL_COMPLETED_BIT = 0;
    private const int FIRST_CRYSTALS_BIT = 4;

    // Each byte of PlayerData.collectedStars holds the three stars (bits 0-2) of one absolute
    // system index.
    private const int STARS_PER_SYSTEM = 3;

    // XP needed to go from level L-1 to level L is XP_PER_LEVEL * (L - 1): 250 for level 2,
    // 500 for level 3, ...
    private const int XP_PER_LEVEL = 250;

    private static GameData _instance = null;

    public static GameData Instance
    {
        get { return _instance; }
    }

    // Raised with the change: positive when added, negative when spent.
    public event Action<int> CoinsAmountChanged;
    public event Action<int> GemsAmountChanged;
    public event Action NotEnoughCoins;
    public event Action NotEnoughGems;
    public event Action<string> PlayerNameChanged;
    public event Action TokensAdded;
    public event Action SkillUpgraded;
    public event Action TutorialCompleted;

    // ---- inspector-set configs ----

    public GalaxyConfig GalaxyConfigPrefab;
    public Campaign campaign;
    public PioneerSkills pioneerSkills;
    public DifficultyManager difficultyManager;
    public List<HordeLevelConfig> hordeLevelConfigs = new List<HordeLevelConfig>();
    /// <summary>The mission of every horde session: its objective holds the HordeModeController.</summary>
    public Mission hordeMission;
    public List<StarConditionScript> randomStarConditions = new List<StarConditionScript>();
    /// <summary>Sorted by PlayerLevel; the last entry at or below the player's level applies.</summary>
    public List<CoinsValueAtPlayerLevel> coinsValueFrequencies = new List<CoinsValueAtPlayerLevel>();
    /// <summary>Names the fake co-op partners are drawn from.</summary>
    public List<string> playerNames = new List<string>();

    // Shared defaults for spawners whose own curves are unset, evaluated at the session level.
    public AnimationCurve enemiesLimitCurve;
    public AnimationCurve smallEnemiesPerGroupCurve;
    public AnimationCurve smallEnemiesPerWaveCurve;
    public AnimationCurve largeEnemiesPerWaveCurve;
    public AnimationCurve waveIntervalCurve;
    public AnimationCurve spawnerPauseDurationCurve;
    /// <summary>Coins a boss drops, evaluated at the session level.</summary>
    public AnimationCurve bossCoinsAmountCurve;

    // Boosts added on top of the normal values (0 = none), e.g. playerHPBoost 0.25 gives +25 %.
    public float playerHPBoost;
    public float playerXPBoost;
    public float robotHPBoost;
    public float robotDamageBoost;
    public float CoinsDropRateBoost;

    // Model tiers 1-3 of the pioneer and the robot buddy; not saved.
    public int playerArmourTier = 1;
    public int robotTier = 1;

    /// <summary>Debug ghosts currently spawned by GhostController.</summary>
    public int numberOfGhosts;

    private PlayerData playerData;
    private SessionData sessionData;

    private bool _cutscenesEnabled = false;
    private Action _androidBackButtonAction;
    private bool _androidBackButtonDisabled;
    private List<GameObject> _windowStack = new List<GameObject>();

    private void Awake()
    {
        // The first copy survives scene loads; copies placed in later scenes destroy themselves.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
        if (difficultyManager == null)
        {
            difficultyManager = GetComponent<DifficultyManager>();
        }
        sessionData = new SessionData();
        sessionData.reset();
        loadPlayerData();
    }

    private void OnApplicationQuit()
    {
        savePlayerData();
    }

    private void Start()
    {
        playerData.sessionCount++;
        savePlayerData();
        if (TransitionManager.Instance != null)
        {
            TransitionManager.Instance.transitionTo("MainMenu");
        }
    }

    // ---- save ----

    public static string SaveFilePath
    {
        get { return Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME); }
    }

    public int getSaveVersion()
    {
        return SAVE_DATA_VERSION;
    }

    private void loadPlayerData()
    {
        playerData = null;
        if (File.Exists(SaveFilePath))
        {
            try
            {
                playerData = deserialize(File.ReadAllBytes(SaveFilePath));
            }
            catch (Exception e)
            {
                Debug.LogError("Could not read the save, a new profile is created: " + e.Message);
            }
        }
        if (playerData == null)
        {
            playerData = new PlayerData();
            playerData.migrateSaveData();
            playerData.PostConstruct();
        }
        else
        {
            playerData.migrateSaveData();
        }
    }

    public void savePlayerData()
    {
        File.WriteAllBytes(SaveFilePath, serialize(playerData));
    }

    public void resetPlayerProgress()
    {
        playerData = new PlayerData();
        playerData.migrateSaveData();
        playerData.PostConstruct();
        savePlayerData();
    }

    private static byte[] serialize(PlayerData data)
    {
        using (var stream = new MemoryStream())
        {
            new DataContractSerializer(typeof(PlayerData)).WriteObject(stream, data);
            return stream.ToArray();
        }
    }

    private static PlayerData deserialize(byte[] bytes)
    {
        using (var stream = new MemoryStream(bytes))
        {
            return (PlayerData)new DataContractSerializer(typeof(PlayerData)).ReadObject(stream);
        }
    }

    /// <summary>The profile packed with LZPacker, as the text that is uploaded to the cloud.</summary>
    public string getPlayerDataAsBase64()
    {
        byte[] raw = serialize(playerData);
        byte[] packed;
        int length = LZPacker.Encode(raw, raw.Length, out packed);
        byte[] result = new byte[length];
        Array.Copy(packed, result, length);
        return Convert.ToBase64String(result);
    }

    public void setPlayerDataFromBase64(string profile)
    {
        byte[] packed = Convert.FromBase64String(profile);
        byte[] raw;
        int length = LZPacker.Decode(packed, packed.Length, out raw);
        byte[] data = new byte[length];
        Array.Copy(raw, data, length);
        int oldCoins = playerData.coins;
        int oldGems = playerData.gems;
        playerData = deserialize(data);
        playerData.migrateSaveData();
        savePlayerData();
        if (CoinsAmountChanged != null) CoinsAmountChanged(playerData.coins - oldCoins);
        if (GemsAmountChanged != null) GemsAmountChanged(playerData.gems - oldGems);
    }

    // ---- economy ----

    public int getCoins() { return playerData.coins; }
    public int getGems() { return playerData.gems; }
    public int getCrystals() { return playerData.crystals; }
    public int getSpendCoins() { return playerData.totalCoins; }
    public int getSpendGems() { return playerData.totalGems; }
    public int getSpendCrystals() { return playerData.totalCrystals; }

    /// <summary>sendEvent reports the grant to analytics as currency given from source.</summary>
    public void addCoins(int amount, string source, bool sendEvent)
    {
        playerData.coins += amount;
        if (sendEvent && amount > 0)
        {
            SWRVE.SendCurrencyGiven(SWRVE.Currency.SC, amount, source, getHighestCompletedLevel() + 1);
        }
        if (CoinsAmountChanged != null) CoinsAmountChanged(amount);
    }

    public void addGems(int amount, string source, bool sendEvent)
    {
        playerData.gems += amount;
        if (sendEvent && amount > 0)
        {
            SWRVE.SendCurrencyGiven(SWRVE.Currency.HC, amount, source, getHighestCompletedLevel() + 1);
        }
        if (GemsAmountChanged != null) GemsAmountChanged(amount);
    }

    public void addCrystals(int amount, string source)
    {
        playerData.crystals += amount;
        if (amount > 0)
        {
            SWRVE.SendCurrencyGiven(SWRVE.Currency.Crystals, amount, source, getHighestCompletedLevel() + 1);
        }
    }

    /// <summary>False, and nothing spent, when the player has too few coins.</summary>
    public bool spendCoins(int amount)
    {
        if (playerData.coins < amount)
        {
            notEnoughCoinsForPurchase();
            return false;
        }
        playerData.coins -= amount;
        playerData.totalCoins += amount;
        if (CoinsAmountChanged != null) CoinsAmountChanged(-amount);
        return true;
    }

    public bool spendGems(int amount)
    {
        if (playerData.gems < amount)
        {
            notEnoughGemsForPurchase();
            return false;
        }
        playerData.gems -= amount;
        playerData.totalGems += amount;
        if (GemsAmountChanged != null) GemsAmountChanged(-amount);
        return true;
    }

    public bool spendCrystals(int amount)
    {
        if (playerData.crystals < amount)
        {
            return false;
        }
        playerData.crystals -= amount;
        playerData.totalCrystals += amount;
        return true;
    }

    public void notEnoughCoinsForPurchase()
    {
        if (NotEnoughCoins != null) NotEnoughCoins();
    }

    public void notEnoughGemsForPurchase()
    {
        if (NotEnoughGems != null) NotEnoughGems();
    }

    public CoinsValueAtPlayerLevel getCoinsValueFrequencies()
    {
        int level = getPlayerLevel();
        CoinsValueAtPlayerLevel result = coinsValueFrequencies[0];
        for (int i = 1; i < coinsValueFrequencies.Count; i++)
        {
            if (coinsValueFrequencies[i].PlayerLevel <= level)
            {
                result = coinsValueFrequencies[i];
            }
        }
        return result;
    }

    public int getBossCoinsAmountAtCurrentLevel()
    {
        return Mathf.RoundToInt(bossCoinsAmountCurve.Evaluate(getSessionLevel()));
    }

    // ---- player ----

    public string getPlayerName() { return playerData.playerName; }

    public void setPlayerName(string name)
    {
        playerData.playerName = name;
        savePlayerData();
        if (PlayerNameChanged != null) PlayerNameChanged(name);
    }

    /// <summary>A fresh copy each call: the co-op panel removes the names it draws.</summary>
    public List<string> getPlayerNames() { return new List<string>(playerNames); }

    public string GetPlayerFaceBookID() { return playerData.playerFaceBookID ?? string.Empty; }
    public void SetPlayerFaceBookID(string id) { playerData.playerFaceBookID = id; savePlayerData(); }
    public int GetLastValidSWIMAccountID() { return playerData.lastSWIMValidAccountId; }
    public void SetLastSWIMAccountID(int id) { playerData.lastSWIMValidAccountId = id; savePlayerData(); }
    public long getProfileCreationTimestamp() { return playerData.profileCreationTimestamp; }
    public int getTotalKillCount() { return playerData.totalKills; }
    public int getTotalDeaths() { return playerData.totalDeaths; }

    /// <summary>Launches before this one: 0 during the first session (Start counts this launch).</summary>
    public int getSessionCount() { return Mathf.Max(0, playerData.sessionCount - 1); }

    public int TotalKillsBosses
    {
        get { return playerData.totalKillsBosses; }
        set { playerData.totalKillsBosses = value; }
    }

    // ---- experience ----

    public int getPlayerLevel() { return playerData.level; }

    /// <summary>XP gathered inside the current level.</summary>
    public int getPlayerXp() { return playerData.xpRest; }

    /// <summary>
    /// XP needed to reach level from level - 1; with relative false, the total from fromLevel
    /// (-1: level 1) up to level.
    /// </summary>
    public int GetExperienceToLevel(int level, bool relative = true, int fromLevel = -1)
    {
        if (relative)
        {
            return Mathf.Max(1, XP_PER_LEVEL * (level - 1));
        }
        int total = 0;
        for (int l = Mathf.Max(1, fromLevel) + 1; l <= level; l++)
        {
            total += GetExperienceToLevel(l);
        }
        return total;
    }

    public void addXp(int xp)
    {
        int level = playerData.level;
        int xpRest = playerData.xpRest;
        applyXp(xp, ref level, ref xpRest);
        playerData.level = level;
        playerData.xpRest = xpRest;
    }

    public int getRemainingXpToLevelUp()
    {
        return GetExperienceToLevel(playerData.level + 1) - playerData.xpRest;
    }

    public float getPlayerLevelProgress()
    {
        return (float)playerData.xpRest / GetExperienceToLevel(playerData.level + 1);
    }

    // The *AfterAdd calls preview adding xp to a given level and XP rest without storing anything.
    public int getPlayerLevelAfterAdd(int xp, int level, int xpRest)
    {
        applyXp(xp, ref level, ref xpRest);
        return level;
    }

    public int getPlayerRestXPAfterAdd(int xp, int level, int xpRest)
    {
        applyXp(xp, ref level, ref xpRest);
        return xpRest;
    }

    public float getPlayerLevelProgressAfterAdd(int xp, int level, int xpRest)
    {
        applyXp(xp, ref level, ref xpRest);
        return (float)xpRest / GetExperienceToLevel(level + 1);
    }

    private void applyXp(int xp, ref int level, ref int xpRest)
    {
        xpRest += Mathf.Max(0, xp);
        while (xpRest >= GetExperienceToLevel(level + 1))
        {
            xpRest -= GetExperienceToLevel(level + 1);
            level++;
        }
    }

    /// <summary>The player level up to which level-up rewards have been claimed.</summary>
    public int levelRewardGiven
    {
        get { return playerData.levelRewardGiven; }
        set { playerData.levelRewardGiven = value; }
    }

    /// <summary>Previews an upgrade's XP gain on the menu's top bar (0 hides it).</summary>
    public void setTopBarUpgradedXp(int xp)
    {
        TopBarHandler topBar = FindObjectOfType<TopBarHandler>();
        if (topBar != null)
        {
            topBar.setUpgradedXpValue(xp);
        }
    }

    public void setTopBarAfterClosedUpgrade()
    {
        TopBarHandler topBar = FindObjectOfType<TopBarHandler>();
        if (topBar != null)
        {
            topBar.RevertToPreviousAfterUpgradeClose();
        }
    }

    // ---- campaign progress ----

    /// <summary>Zero-based index of the highest completed mission, -1 for a new player.</summary>
    public int getHighestCompletedLevel()
    {
        for (int i = playerData.completedLevels.Count - 1; i >= 0; i--)
        {
            if (hasLevelFlag(i, LEVEL_COMPLETED_BIT))
            {
                return i;
            }
        }
        return -1;
    }

    public bool isLevelCompleted(int level)
    {
        return hasLevelFlag(level, LEVEL_COMPLETED_BIT);
    }

    /// <summary>
    /// True when the session's level had already been completed before this run; the results
    /// screen forces a boss token only when it is false.
    /// </summary>
    public bool CompletedCurrentLevelFirstTime { get; private set; }

    public void setLevelAsCompleted(int level)
    {
        if (level == sessionData.activeLevel)
        {
            CompletedCurrentLevelFirstTime = isLevelCompleted(level);
        }
        setLevelFlag(level, LEVEL_COMPLETED_BIT);
    }

    /// <summary>Marks levels 0 to count - 1 as completed.</summary>
    public void setCompletedLevels(int count)
    {
        for (int i = 0; i < count; i++)
        {
            setLevelFlag(i, LEVEL_COMPLETED_BIT);
        }
        savePlayerData();
    }

    /// <summary>optionalNumber is 1-based (1 to 3).</summary>
    public void setOptionalOnlevelAsCompleted(int level, int optionalNumber)
    {
        setLevelFlag(level, optionalNumber);
    }

    public bool isCrystalsCollected(int level, int crystalsIndex)
    {
        return hasLevelFlag(level, FIRST_CRYSTALS_BIT + crystalsIndex);
    }

    public void setCrystalsCollected(int level, int crystalsIndex)
    {
        setLevelFlag(level, FIRST_CRYSTALS_BIT + crystalsIndex);
    }

    /// <summary>Stores the progress recorded for the mission just won.</summary>
    public void levelCompleted()
    {
        savePlayerData();
    }

    private bool hasLevelFlag(int level, int bit)
    {
        if (level < 0 || level >= playerData.completedLevels.Count)
        {
            return false;
        }
        return (playerData.completedLevels[level] & (1 << bit)) != 0;
    }

    private void setLevelFlag(int level, int bit)
    {
        while (playerData.completedLevels.Count <= level)
        {
            playerData.completedLevels.Add(0);
        }
        playerData.completedLevels[level] = (byte)(playerData.completedLevels[level] | (1 << bit));
    }

    /// <summary>Missions started so far; the current mission's id in analytics.</summary>
    public int getTotalMissionNo() { return playerData.totalMissionNo; }
    public void setTotalMissionNo() { playerData.totalMissionNo++; }

    public int GetGuarantedCompletedSectorHint() { return playerData.guarantedCompletedSectorHint; }
    public void SetGuarantedCompletedSectorHint(int sectorIndex) { playerData.guarantedCompletedSectorHint = sectorIndex; }
    public int GetLastCinematicSector() { return playerData.lastCinematicSector; }
    public void SetLastCinematicSector(int sector) { playerData.lastCinematicSector = sector; }

    public bool isBossLevel(int level)
    {
        return campaign.IsBossMission(level);
    }

    /// <summary>Only authored missions can be co-op.</summary>
    public bool isMultiplayerMission(int level)
    {
        return level >= 0 && level < campaign.Missions.Count && campaign.Missions[level].isMultiplayerMission;
    }

    // ---- stars and bosses ----

    public int getStarsCount() { return playerData.starsCount; }

    public bool isStarObtained(int absoluteSystemIndex, int starIndex)
    {
        if (absoluteSystemIndex < 0 || absoluteSystemIndex >= playerData.collectedStars.Count)
        {
            return false;
        }
        return (playerData.collectedStars[absoluteSystemIndex] & (1 << starIndex)) != 0;
    }

    /// <summary>A star already obtained is not counted again.</summary>
    public void setStar(int absoluteSystemIndex, int starIndex)
    {
        if (starIndex < 0 || starIndex >= STARS_PER_SYSTEM || isStarObtained(absoluteSystemIndex, starIndex))
        {
            return;
        }
        while (playerData.collectedStars.Count <= absoluteSystemIndex)
        {
            playerData.collectedStars.Add(0);
        }
        playerData.collectedStars[absoluteSystemIndex] = (byte)(playerData.collectedStars[absoluteSystemIndex] | (1 << starIndex));
        playerData.starsCount++;
    }

    /// <summary>Absolute index of the system that holds the level chosen on the galaxy map while
    /// the map is there, else the session's level.</summary>
    public int getCurrentGalaxyAbsoluteSystemIndex()
    {
        int level = GalaxyManager.Instance ? GalaxyManager.Instance.GetCurrentLevelToPlay() : sessionData.activeLevel;
        return GalaxyConfigPrefab.RelativeSystemToAbsolute(GalaxyConfigPrefab.GetSectorOfLevel(level), GalaxyConfigPrefab.GetSystemOfLevel(level));
    }

    public BossFightConfig getBossFightConfigForSystem(int absoluteSystemIndex)
    {
        return campaign.GetBossFightConfigForSystem(absoluteSystemIndex);
    }

    public BossFightConfig getBossFightConfig()
    {
        return campaign.GetBossFightConfigForMission(sessionData.activeLevel);
    }

    // ---- difficulty ----

    public DifficultyManager GetDifficultyManager() { return difficultyManager; }
    public DifficultyData GetDifficultyData() { return playerData.difficultyData; }

    /// <summary>
    /// (curve value + performance modifier) * damage curve multiplier + 1 for the session's
    /// 1-based level; a live event session uses the event's own multiplier instead.
    /// </summary>
    public float getDamageDifficultyMultiplier()
    {
        if (isLiveEventSession())
        {
            return sessionData.liveEvent.difficultyDamageMultiplier;
        }
        return getDifficultyBase() * difficultyManager.GetDamageCurveMultiplier() + 1f;
    }

    public float getHealthDifficultyMultiplier()
    {
        if (isLiveEventSession())
        {
            return sessionData.liveEvent.difficultyHealthMultiplier;
        }
        return getDifficultyBase() * difficultyManager.GetHealthCurveMultiplier() + 1f;
    }

    private float getDifficultyBase()
    {
        int level = sessionData.activeLevel + 1;
        return difficultyManager.getDifficultyCurveValue(level) + playerData.difficultyData.GetPerformanceDifficultyModifier(level);
    }

    // ---- session ----

    /// <summary>Prepares the session for a campaign mission; the galaxy map adds ghosts after it.</summary>
    public void setSessionDataForLevel(int level, PlanetIds planet)
    {
        sessionData.reset();
        sessionData.activeLevel = level;
        sessionData.activePlanet = planet;
        sessionData.isBossLevel = isBossLevel(level);
        sessionData.mission = null;
        CompletedCurrentLevelFirstTime = false;
    }

    /// <summary>Called when the level scene starts, also on a retry: clears the per-run counters.</summary>
    public void sessionStarted()
    {
        // clearCounts also zeroes the failures, which must survive retries of the same mission.
        int failures = sessionData.failureCountInCurrentMission;
        sessionData.clearCounts();
        sessionData.failureCountInCurrentMission = failures;
        sessionData.startTimestamp = Time.time;
        sessionData.lowestPlayerHealthPercentage = 1;
        sessionData.finalPlayerHealthPercentage = 1;
        sessionData.attackButtonUse = 0;
        sessionData.skillIndex0ButtomUse = 0;
        sessionData.skillIndex1ButtomUse = 0;
        sessionData.skillIndex2ButtomUse = 0;
        sessionData.goblinStatus = "empty";
    }

    /// <summary>Seconds since sessionStarted, 0 before it.</summary>
    public float getSessionLength()
    {
        if (sessionData.startTimestamp < 0)
        {
            return 0f;
        }
        return Time.time - sessionData.startTimestamp;
    }

    public int getSessionLevel() { return sessionData.activeLevel; }
    public PlanetIds getSessionPlanet() { return sessionData.activePlanet; }
    public bool isBossLevel() { return sessionData.isBossLevel; }
    public Vector2 getSessionMapSize() { return sessionData.mapSize; }

    /// <summary>The session's mission, built once from the campaign unless a custom one was set.</summary>
    public Mission GetCurrentMission()
    {
        if (sessionData.mission == null)
        {
            setSessionMission(campaign.GetMission(sessionData.activeLevel));
        }
        // The objectives' objects belong to the level scene: made there on the first call, and
        // again when the scene is loaded anew (a retry), as the old ones went with the old scene.
        if (MissionController.Instance != null)
        {
            foreach (Objective objective in sessionData.mission.Objectives)
            {
                if (objective.ObjectiveGameObject == null)
                {
                    objective.CreateObjective();
                }
            }
        }
        return sessionData.mission;
    }

    public void SetCustomMission(Mission mission)
    {
        setSessionMission(mission);
    }

    private void setSessionMission(Mission mission)
    {
        sessionData.mission = mission;
        // A zero map size means the generator's default, which the session already holds.
        if (mission.mapSize != Vector2.zero)
        {
            sessionData.mapSize = mission.mapSize;
        }
    }

    public void ResetFailureCountInCurrentMission() { sessionData.failureCountInCurrentMission = 0; }
    public bool isPlayingPreviousCompletedLevel() { return sessionData.isPlayingPreviousCompletedLevel; }
    public void setIsPlayingPreviousCompletedLevel(bool value) { sessionData.isPlayingPreviousCompletedLevel = value; }
    public bool GetShouldUltraBossDropAnimationPlay() { return sessionData.shouldUltraBossDropAnimationPlay; }
    public void SetShouldUltraBossDropAnimationPlay(bool value) { sessionData.shouldUltraBossDropAnimationPlay = value; }
    public bool ShouldSkipAfterAnimation() { return sessionData.shouldSkipAfterAnimation; }
    public void SetShouldSkipAfterAnimation(bool value) { sessionData.shouldSkipAfterAnimation = value; }
    public bool IsOptionsPanelVisited() { return sessionData.optionsPanelVisited; }

    public int getSessionGhostCount() { return sessionData.playerGhosts.Count; }
    public List<SessionPlayerGhostData> getSessionsGhostData() { return sessionData.playerGhosts; }
    public void addSessionGhost(string name, int level) { sessionData.playerGhosts.Add(new SessionPlayerGhostData(name, level)); }
    public bool isMultiplayerSession() { return sessionData.playerGhosts.Count > 0; }

    /// <summary>Leaves horde/live event mode, so the next session is the campaign again.</summary>
    public void SetMainCampainActive()
    {
        sessionData.isHordeSession = false;
        sessionData.liveEvent = null;
        sessionData.hordeLevelConfig = null;
        sessionData.hordeTimelimit = 0f;
    }

    public void exitToMenu()
    {
        TransitionManager.Instance.transitionTo("MainMenu");
    }

    /// <summary>Starts mission 0 straight away (new player, no intro).</summary>
    public void startFirstLevel()
    {
        setSessionDataForLevel(0, GalaxyConfigPrefab.GetPlanetInfo(0, 0, 0).PlanetType);
        setIsPlayingPreviousCompletedLevel(false);
        setTotalMissionNo();
        savePlayerData();
        TransitionManager.Instance.transitionTo("Game");
    }

    // ---- session records ----

    public void recordKill(EnemyIds enemyId, GameObject enemy)
    {
        sessionData.enemyKillCount++;
        playerData.totalKills++;
        addSavedValue(playerData.killCounts, enemyId, 1);
        EnemySpecs specs = ListConfig<EnemySpecs, EnemyIds>.getSpecs(enemyId);
        sessionData.enemyXpAmount += specs.xp + Mathf.RoundToInt(specs.expCurve.Evaluate(getPlayerLevel()));
    }

    public void recordGoblinKill(int experience)
    {
        sessionData.enemyXpAmount += experience;
    }

    public void recordDeath()
    {
        playerData.totalDeaths++;
        sessionData.failureCountInCurrentMission++;
    }

    public void recordObjectiveComplete(bool isOptional, int experience, int objectiveNumber)
    {
        if (isOptional)
        {
            sessionData.optionalObjectivesXpAmount += experience;
        }
        else
        {
            sessionData.mandatoryObjectivesXpAmount += experience;
        }
    }

    /// <summary>A pick-up: coins are booked to the objective or enemy that dropped them.</summary>
    public void recordCollectible(GameCurrency currency, int amount, CoinsSources source)
    {
        switch (currency)
        {
            case GameCurrency.COINS:
                sessionData.collectedCoinCount += amount;
                switch (source)
                {
                    case CoinsSources.SOURCE_MANDATORY_OBJECTIVE:
                        sessionData.mandatoryObjectivesCoinsAmount += amount;
                        break;
                    case CoinsSources.SOURCE_BONUS_OBJECTIVE:
                        sessionData.optionalObjectivesCoinsAmount += amount;
                        break;
                    case CoinsSources.SOURCE_ENEMY:
                        sessionData.enemyCoinsAmount += amount;
                        break;
                }
                break;
            case GameCurrency.GEMS:
                sessionData.collectedGemCount += amount;
                break;
            case GameCurrency.CRYSTALS:
                sessionData.collectedCrystalCount += amount;
                break;
        }
    }

    public void recordItemUsed(int skillIndex)
    {
        playerData.usedItems++;
        switch (skillIndex)
        {
            case 0: sessionData.skillIndex0ButtomUse++; break;
            case 1: sessionData.skillIndex1ButtomUse++; break;
            case 2: sessionData.skillIndex2ButtomUse++; break;
        }
    }

    public int getItemUsed(int skillIndex)
    {
        switch (skillIndex)
        {
            case 0: return sessionData.skillIndex0ButtomUse;
            case 1: return sessionData.skillIndex1ButtomUse;
            case 2: return sessionData.skillIndex2ButtomUse;
        }
        return 0;
    }

    public int getAttackButtonUse() { return sessionData.attackButtonUse; }
    public void recordAttackButtonUse() { sessionData.attackButtonUse++; }

    public void IncreaseEnemySpawnCount() { sessionData.enemySpawnCount++; }
    /// <summary>An enemy removed without being killed no longer counts as spawned.</summary>
    public void DecreaseEnemySpawnCount() { sessionData.enemySpawnCount--; }
    public int GetSessionEnemySpawnCount() { return sessionData.enemySpawnCount; }
    public int getSessionKillCount() { return sessionData.enemyKillCount; }
    public void resetSessionKillCount() { sessionData.enemyKillCount = 0; }

    public int getSessionEnemyXp() { return sessionData.enemyXpAmount; }
    public int getSessionEnemyCoins() { return sessionData.enemyCoinsAmount; }
    public int getSessionMandatoryObjectivesXp() { return sessionData.mandatoryObjectivesXpAmount; }
    public int getSessionMandatoryObjectivesCoins() { return sessionData.mandatoryObjectivesCoinsAmount; }
    public int getSessionOptionalObjectivesXp() { return sessionData.optionalObjectivesXpAmount; }
    public int getSessionOptionalObjectivesCoins() { return sessionData.optionalObjectivesCoinsAmount; }
    public int getSessionGemCount() { return sessionData.collectedGemCount; }
    public int getSessionCrystalCount() { return sessionData.collectedCrystalCount; }

    public string getSessionGoblinStatus() { return sessionData.goblinStatus; }
    public void setGoblinStatus(string status) { sessionData.goblinStatus = status; }

    /// <summary>Health percentages are fractions, 1 = full health.</summary>
    public float getLowestHealthPercentage() { return sessionData.lowestPlayerHealthPercentage; }
    public void setLowestHealthPercentage(float value) { sessionData.lowestPlayerHealthPercentage = value; }
    public float GetPlayerHealthPercentage() { return sessionData.finalPlayerHealthPercentage; }
    public void SetPlayerHealthAtTheEndOfMission(float value) { sessionData.finalPlayerHealthPercentage = value; }

    // ---- horde and live events ----

    /// <summary>
    /// Prepares a horde session. The layout is a copy of hordeLevelConfigs[hordeLevelConfigId - 1]
    /// (the first one without an event), so live event overrides never touch the asset; its planet
    /// and map size are the session's, and the mission is hordeMission.
    /// </summary>
    public void setHordeSession(LiveEvent liveEvent, float timelimit)
    {
        sessionData.reset();
        sessionData.isHordeSession = true;
        sessionData.liveEvent = liveEvent;
        sessionData.hordeTimelimit = timelimit;
        int index = liveEvent != null ? Mathf.Clamp(liveEvent.hordeLevelConfigId - 1, 0, hordeLevelConfigs.Count - 1) : 0;
        sessionData.hordeLevelConfig = Instantiate(hordeLevelConfigs[index]);
        sessionData.activePlanet = sessionData.hordeLevelConfig.planetTypeId;
        setSessionMission(Instantiate(hordeMission));
        if (sessionData.hordeLevelConfig.mapSize != Vector2.zero)
        {
            sessionData.mapSize = sessionData.hordeLevelConfig.mapSize;
        }
    }

    public bool isHordeSession() { return sessionData.isHordeSession; }
    public HordeLevelConfig getHordeSessionLevelConfig() { return sessionData.hordeLevelConfig; }
    public float getHordeTimelimit() { return sessionData.hordeTimelimit; }
    public bool isLiveEventSession() { return sessionData.liveEvent != null; }
    public LiveEvent getSessionLiveEvent() { return sessionData.liveEvent; }

    /// <summary>Waves already rewarded on the horde level being played.</summary>
    public int getHordeCompletedWaves() { return playerData.liveEventHordeCompletedWaves; }
    public void setHordeCompletedWaves(int waves) { playerData.liveEventHordeCompletedWaves = waves; }

    /// <summary>Number of horde levels finished (the next level to play, 0-based).</summary>
    public int getHordeHighestCompletedLevel() { return playerData.liveEventHordeHighestCompletedLevel; }
    public void setHordeHighestCompletedLevel(int level) { playerData.liveEventHordeHighestCompletedLevel = level; }

    /// <summary>True when the event's horde level was already finished before.</summary>
    public bool isHordeCurrentlyPlayedLevelFishied()
    {
        return sessionData.liveEvent != null && sessionData.liveEvent.hordeLevel < playerData.liveEventHordeHighestCompletedLevel;
    }

    public long getHordeEndTimestamp() { return playerData.liveEventHordeEndTimestamp; }
    public void setHordeEndTimestamp(long timestamp) { playerData.liveEventHordeEndTimestamp = timestamp; }
    public int getLiveEventPlayedCount() { return playerData.liveEventPlayedCount; }
    public void increaseLiveEventPlayedCount() { playerData.liveEventPlayedCount++; }
    public void resetLiveEventPlayedCount() { playerData.liveEventPlayedCount = 0; }
    public long getLiveEventNotificationTimestamp() { return playerData.liveEventNotificationTimestamp; }
    public void setLiveEventNotificationTimestamp(long timestamp) { playerData.liveEventNotificationTimestamp = timestamp; }

    // ---- skills and weapons ----

    public PioneerSkills getSkills() { return pioneerSkills; }

    /// <summary>Zero-based; 0 for a skill never upgraded.</summary>
    public int getSkillLevel(string skillId) { return getSavedValue(playerData.skills, skillId); }

    public void increaseSkillLevel(string skillId, int amount)
    {
        addSavedValue(playerData.skills, skillId, amount);
        if (SkillUpgraded != null) SkillUpgraded();
    }

    public int getTokenCount(string skillId) { return getSavedValue(playerData.tokens, skillId); }

    /// <summary>A negative amount takes tokens away (upgrade costs, tutorial resets).</summary>
    public void addTokens(string skillId, int amount)
    {
        addSavedValue(playerData.tokens, skillId, amount);
        if (TokensAdded != null) TokensAdded();
    }

    /// <summary>
    /// The skill's value at its level + levelOffset for upgradeType; without a type, its first
    /// upgrade.
    /// </summary>
    public float getSkillValue(string skillId, int levelOffset = 0, SkillUpgradeType upgradeType = null)
    {
        Skill skill = pioneerSkills.SkillsDictionary[skillId];
        int level = getSkillLevel(skillId) + levelOffset;
        if (upgradeType == null)
        {
            return skill.GetSkillUpgrades()[0].GetUpgradeValue(level);
        }
        return skill.GetSkillValue(upgradeType, level);
    }

    /// <summary>Sends the level and token count of every skill to analytics.</summary>
    public void SendSkillStatusEvent()
    {
        SWRVE.EventBuilder eventBuilder = new SWRVE.EventBuilder();
        foreach (KeyValuePair<string, Skill> pair in pioneerSkills.SkillsDictionary)
        {
            eventBuilder.AddParam(pair.Key, getSkillLevel(pair.Key));
            eventBuilder.AddParam(pair.Key + "_tokens", getTokenCount(pair.Key));
        }
        SWRVE.SendEvent("skills.status", eventBuilder);
    }

    /// <summary>Bought skills ignore their level requirement.</summary>
    public List<string> GetBoughtSkillsIds() { return playerData.boughtSkillsIds; }

    public void AddBoughtSkillId(string skillId)
    {
        if (!playerData.boughtSkillsIds.Contains(skillId))
        {
            playerData.boughtSkillsIds.Add(skillId);
        }
    }

    /// <summary>Debug: buys every active (gear) skill.</summary>
    public void unlockAllActiveSkills()
    {
        foreach (Skill skill in pioneerSkills.SkillsDictionary.Values)
        {
            if (skill.Category == pioneerSkills.ActiveSkill)
            {
                AddBoughtSkillId(skill.Id);
            }
        }
        savePlayerData();
    }

    public SkillIds[] getActiveSkills() { return playerData.equippedActiveSkills; }

    /// <summary>A skill already equipped elsewhere swaps places with the slot's current one.</summary>
    public void setActiveSkill(int slot, SkillIds skillId)
    {
        SkillIds[] skills = playerData.equippedActiveSkills;
        for (int i = 0; i < skills.Length; i++)
        {
            if (i != slot && skills[i] == skillId && skillId != SkillIds.PLAYER_SKILL_NONE)
            {
                skills[i] = skills[slot];
            }
        }
        skills[slot] = skillId;
    }

    public WeaponSpecs getActiveWeapon() { return ListConfig<WeaponSpecs, WeaponIds>.getSpecs(playerData.activeWeapon); }
    public void setActiveWeapon(WeaponIds weaponId) { playerData.activeWeapon = weaponId; }

    public void setPlayerArmourTier(int tier) { playerArmourTier = tier; }
    public void setRobotTier(int tier) { robotTier = tier; }

    private static int getSavedValue<T>(List<SavedLevel<T>> list, T id)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (EqualityComparer<T>.Default.Equals(list[i].id, id))
            {
                return list[i].value;
            }
        }
        return 0;
    }

    private static void addSavedValue<T>(List<SavedLevel<T>> list, T id, int amount)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (EqualityComparer<T>.Default.Equals(list[i].id, id))
            {
                list[i].value += amount;
                return;
            }
        }
        list.Add(new SavedLevel<T> { id = id, value = amount });
    }

    // ---- tutorial ----

    public bool tutorialFirstGameplayCompleted { get { return playerData.tutorialFirstGameplayCompleted; } set { playerData.tutorialFirstGameplayCompleted = value; } }
    public bool tutorialSecondGameplayCompleted { get { return playerData.tutorialSecondGameplayCompleted; } set { playerData.tutorialSecondGameplayCompleted = value; } }
    public bool tutorialMedkitGameplayCompleted { get { return playerData.tutorialMedkitGameplayCompleted; } set { playerData.tutorialMedkitGameplayCompleted = value; } }
    public bool tutorialAbilityUpgradeCompleted { get { return playerData.tutorialAbilityUpgradeCompleted; } set { playerData.tutorialAbilityUpgradeCompleted = value; } }
    public bool tutorialGearUpgradeCompleted { get { return playerData.tutorialGearUpgradeCompleted; } set { playerData.tutorialGearUpgradeCompleted = value; } }
    public bool tutorialDailyRewardsCompleted { get { return playerData.tutorialDailyRewardsCompleted; } set { playerData.tutorialDailyRewardsCompleted = value; } }

    /// <summary>The daily rewards step is the tutorial's last one.</summary>
    public bool isTutorialCompleted() { return playerData.tutorialDailyRewardsCompleted; }

    /// <summary>Ends (or skips) the whole tutorial: every step counts as done.</summary>
    public void completeTutorial()
    {
        playerData.tutorialFirstGameplayCompleted = true;
        playerData.tutorialSecondGameplayCompleted = true;
        playerData.tutorialMedkitGameplayCompleted = true;
        playerData.tutorialAbilityUpgradeCompleted = true;
        playerData.tutorialGearUpgradeCompleted = true;
        playerData.tutorialDailyRewardsCompleted = true;
        if (TutorialCompleted != null) TutorialCompleted();
    }

    /// <summary>Debug cutscene mode: forces the boss cutscenes; off by default, not saved.</summary>
    public bool shouldShowCutscene() { return _cutscenesEnabled; }
    public void enableCutscenes(bool enabled) { _cutscenesEnabled = enabled; }

    // ---- achievements ----

    public bool AchievementRookieUnlocked { get { return playerData.AchievementRookie; } set { playerData.AchievementRookie = value; } }
    public bool AchievementHunterUnlocked { get { return playerData.AchievementHunter; } set { playerData.AchievementHunter = value; } }
    public bool AchievementRealPioneerUnlocked { get { return playerData.AchievementRealPioneer; } set { playerData.AchievementRealPioneer = value; } }
    public bool AchievementExplorerUnlocked { get { return playerData.AchievementExplorer; } set { playerData.AchievementExplorer = value; } }
    public bool AchievementPragmaticUnlocked { get { return playerData.AchievementPragmatic; } set { playerData.AchievementPragmatic = value; } }

    public bool DesertPlanetFinished { get { return playerData.DesertPlanetFinished; } set { playerData.DesertPlanetFinished = value; } }
    public bool JunglePlanetFinished { get { return playerData.JunglePlanetFinished; } set { playerData.JunglePlanetFinished = value; } }
    public bool ArcticPlanetFinished { get { return playerData.ArcticPlanetFinished; } set { playerData.ArcticPlanetFinished = value; } }

    public bool AllTypeOfPlanetFinished()
    {
        return playerData.DesertPlanetFinished && playerData.JunglePlanetFinished && playerData.ArcticPlanetFinished;
    }

    public bool WEAPON_PLAYER_DEFAULT_Unlocked { get { return playerData.WEAPON_PLAYER_DEFAULT_Unlocked; } set { playerData.WEAPON_PLAYER_DEFAULT_Unlocked = value; } }
    public bool WEAPON_PLAYER_FLAMER_Unlocked { get { return playerData.WEAPON_PLAYER_FLAMER_Unlocked; } set { playerData.WEAPON_PLAYER_FLAMER_Unlocked = value; } }
    public bool WEAPON_PLAYER_SHOTGUN_Unlocked { get { return playerData.WEAPON_PLAYER_SHOTGUN_Unlocked; } set { playerData.WEAPON_PLAYER_SHOTGUN_Unlocked = value; } }
    public bool WEAPON_PLAYER_HAND_CANNON_Unlocked { get { return playerData.WEAPON_PLAYER_HAND_CANNON_Unlocked; } set { playerData.WEAPON_PLAYER_HAND_CANNON_Unlocked = value; } }
    public bool WEAPON_PLAYER_MACHINE_GUN_Unlocked { get { return playerData.WEAPON_PLAYER_MACHINE_GUN_Unlocked; } set { playerData.WEAPON_PLAYER_MACHINE_GUN_Unlocked = value; } }
    public bool WEAPON_PLAYER_LASER_GUN_Unlocked { get { return playerData.WEAPON_PLAYER_LASER_GUN_Unlocked; } set { playerData.WEAPON_PLAYER_LASER_GUN_Unlocked = value; } }
    public bool WEAPON_PLAYER_TESLA_GUN_Unlocked { get { return playerData.WEAPON_PLAYER_TESLA_GUN_Unlocked; } set { playerData.WEAPON_PLAYER_TESLA_GUN_Unlocked = value; } }

    /// <summary>True once a mission has been finished with each of the seven player weapons.</summary>
    public bool AllTypeOfWeaponsUnlocked()
    {
        return playerData.WEAPON_PLAYER_DEFAULT_Unlocked && playerData.WEAPON_PLAYER_FLAMER_Unlocked &&
            playerData.WEAPON_PLAYER_SHOTGUN_Unlocked && playerData.WEAPON_PLAYER_HAND_CANNON_Unlocked &&
            playerData.WEAPON_PLAYER_MACHINE_GUN_Unlocked && playerData.WEAPON_PLAYER_LASER_GUN_Unlocked &&
            playerData.WEAPON_PLAYER_TESLA_GUN_Unlocked;
    }

    // ---- shop and offers ----

    public List<string> ShopAvailableTokens { get { return playerData.shopAvailableTokens; } set { playerData.shopAvailableTokens = value; } }
    public long ShopTokenTimestamp { get { return playerData.shopTokenTimestamp; } set { playerData.shopTokenTimestamp = value; } }
    public long ShopFreeCoinsClaimTimestamp { get { return playerData.shopFreeCoinsClaimTimestamp; } set { playerData.shopFreeCoinsClaimTimestamp = value; } }
    public long ShopFreeGemsClaimTimestamp { get { return playerData.shopFreeGemsClaimTimestamp; } set { playerData.shopFreeGemsClaimTimestamp = value; } }
    public long ShopRewardedVideoCoinsTimestamp { get { return playerData.shopRewardedVideoCoinsTimestamp; } set { playerData.shopRewardedVideoCoinsTimestamp = value; } }
    public long ShopRewardedVideoGemsTimestamp { get { return playerData.shopRewardedVideoGemsTimestamp; } set { playerData.shopRewardedVideoGemsTimestamp = value; } }
    public int ShopFreeCoinsClaimedCount { get { return playerData.shopFreeCoinsClaimedCount; } set { playerData.shopFreeCoinsClaimedCount = value; } }
    public int ShopFreeGemsClaimedCount { get { return playerData.shopFreeGemsClaimedCount; } set { playerData.shopFreeGemsClaimedCount = value; } }

    public long CustomOfferTimestamp { get { return playerData.customOfferTimestamp; } set { playerData.customOfferTimestamp = value; } }
    public int DisplayedCustomOfferIndex { get { return playerData.displayedCustomOfferIndex; } set { playerData.displayedCustomOfferIndex = value; } }
    public long SpecialOfferTimestamp { get { return playerData.specialOfferTimestamp; } set { playerData.specialOfferTimestamp = value; } }
    public long SpecialOfferNotificationTimestamp { get { return playerData.specialOfferNotificationTimestamp; } set { playerData.specialOfferNotificationTimestamp = value; } }
    public int DisplayedSpecialOffer_AveragePurchaseCostCents { get { return playerData.DisplayedSpecialOffer_AveragePurchaseCostCents; } }
    public int DisplayedSpecialOffer_RandomOffer { get { return playerData.DisplaySpecialOffer_RandomOffer; } }

    public void SaveDisplayedSpecialOffer(int averagePurchaseCostCents, int randomOfferIndex)
    {
        playerData.DisplayedSpecialOffer_AveragePurchaseCostCents = averagePurchaseCostCents;
        playerData.DisplaySpecialOffer_RandomOffer = randomOfferIndex;
    }

    /// <summary>Set when restored purchases call for new offers; the offer tiles consume it.</summary>
    public bool ShouldMakeNewOfferForRestore() { return playerData.shouldResotreGenerateNewOffer; }
    public void TurnOffNewOfferForRestore() { playerData.shouldResotreGenerateNewOffer = false; }

    public void AddSeenSpecialOfferId(string offerId)
    {
        if (!playerData.seenSpecialOfferIds.Contains(offerId))
        {
            playerData.seenSpecialOfferIds.Add(offerId);
        }
    }

    public List<string> GetSeenSpecialOfferIds() { return playerData.seenSpecialOfferIds; }
    // A copy: the offer code adds the restored ids to the list it gets.
    public List<string> GetVerifiedPurchasesIds() { return new List<string>(playerData.verifiedPurchasesIds); }
    public List<string> GetRestoredPurchasesIds() { return playerData.restoredPurchasesIds; }

    public bool SawWelcomeOfferPopup1 { get { return playerData.SawWelcomeOfferPopup1; } set { playerData.SawWelcomeOfferPopup1 = value; } }
    public bool SawWelcomeOfferPopup3 { get { return playerData.SawWelcomeOfferPopup3; } set { playerData.SawWelcomeOfferPopup3 = value; } }
    public bool SawRateUsPopup { get { return playerData.SawRateUsPopup; } set { playerData.SawRateUsPopup = value; } }

    public List<FreeChestData> GetFreeChests() { return playerData.freeChests; }
    public BaseBuilderData GetBaseBuilderData() { return playerData.baseBuilderData; }

    // ---- purchases ----

    public long getLastIAPTimestamp() { return playerData.lastIAPTimestamp; }
    public int getTotalNumberOfPurchasedIAPS() { return playerData.totalNumberOfPurchasedIAPS; }
    public bool IsPayingUser() { return playerData.totalNumberOfPurchasedIAPS > 0; }
    public float getTotalUSDSpent() { return playerData.totalUSDSpent; }

    /// <summary>A completed store purchase: productSuffix is the product id's offer suffix.</summary>
    public void AddVerifiedPurchase(string productSuffix, float dollarPrice)
    {
        playerData.verifiedPurchasesIds.Add(productSuffix);
        playerData.verifiedPurchasesDollarPrices.Add(dollarPrice);
        playerData.totalNumberOfPurchasedIAPS++;
        playerData.totalUSDSpent += dollarPrice;
        playerData.lastIAPTimestamp = Utils.getSystemTimestamp();
    }

    /// <summary>A non-consumable granted again by a restore; the offer tiles then pick new offers.</summary>
    public void AddRestoredPurchaseId(string productSuffix)
    {
        if (!playerData.restoredPurchasesIds.Contains(productSuffix))
        {
            playerData.restoredPurchasesIds.Add(productSuffix);
        }
        playerData.shouldResotreGenerateNewOffer = true;
    }

    // ---- settings and social ----

    public string GetPlayerLanguage() { return playerData.language; }
    public void SetPlayerLanguage(string language) { playerData.language = language; savePlayerData(); }
    public bool isSoundEnabled() { return playerData.soundEnabled; }
    public bool isMusicEnabled() { return playerData.musicEnabled; }

    public void setSoundOptions(bool soundEnabled, bool musicEnabled)
    {
        playerData.soundEnabled = soundEnabled;
        playerData.musicEnabled = musicEnabled;
        savePlayerData();
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.settingsChanged();
        }
    }

    public ControlsType getControlsType() { return playerData.controlsType; }
    public void setControlsType(ControlsType controlsType) { playerData.controlsType = controlsType; savePlayerData(); }

    public bool allowedNotifications { get { return playerData.allowedNotifications; } set { playerData.allowedNotifications = value; } }
    public bool GetDoNotAutomaticallyAuthGooglePlay() { return playerData.DoNotAutomaticallyAuthGooglePlay; }
    public bool GetUserCancelledAutoAuthGooglePlay() { return playerData.UserCancelledAutoAuthGooglePlay; }

    /// <summary>True when the remote config names a newer version than this build.</summary>
    public bool shouldGameAskForUpdate()
    {
        Version latest;
        Version current;
        string latestVersion = SWRVE.GetResourceAttribute<string>("GameUpdate", "LatestVersion", string.Empty);
        return Version.TryParse(latestVersion, out latest) && Version.TryParse(Application.version, out current) && latest > current;
    }

    /// <summary>
    /// Called by the menu on start. This build has no tournament feature: nothing in the game
    /// reads a tournament setting, so there is nothing to take from the remote config.
    /// </summary>
    public void SetTournamentsResourceFromSWRVE()
    {
    }

    // ---- back button and window stack ----

    /// <summary>The action run by the back key; null hands the key back to the screen's default.</summary>
    public void setAndroidBackButtonAction(Action action)
    {
        _androidBackButtonAction = action;
        _androidBackButtonDisabled = false;
    }

    /// <summary>The back key is swallowed until the next setAndroidBackButtonAction.</summary>
    public void disableAndroidBackButton()
    {
        _androidBackButtonAction = null;
        _androidBackButtonDisabled = true;
    }

    /// <summary>False when no action is set and the key is not disabled: the caller handles it.</summary>
    public bool executeAndroidBackButtonAction()
    {
        if (_androidBackButtonDisabled)
        {
            return true;
        }
        if (_androidBackButtonAction != null)
        {
            // The action may replace itself, so the current one is taken first.
            Action action = _androidBackButtonAction;
            action();
            return true;
        }
        return false;
    }

    /// <summary>The open windows, root first; a new root (panel, results screen) starts it over.</summary>
    public void setRootWindowOnStack(GameObject window)
    {
        _windowStack.Clear();
        _windowStack.Add(window);
    }

    public void pushWindowOnStack(GameObject window)
    {
        _windowStack.Add(window);
    }

    public void popLastWindowFromStack()
    {
        if (_windowStack.Count > 0)
        {
            _windowStack.RemoveAt(_windowStack.Count - 1);
        }
    }
}
