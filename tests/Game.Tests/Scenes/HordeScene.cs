// Horde mode and the live events, as their scene files and prefabs would hold them: the main menu's
// live-events panel (controller, event tiles, info panel, entrance popup), the horde parts of the "Game"
// scene (reward bar, countdown, wave-cleared banner, results screen with its chest panel) on top of the
// mission scene that MissionScene builds, and the horde configs (layout, mission, spawner and turret prefabs).
// HordeScene.StartGame() starts the game with them; Menu and Game hold the objects of the scene loaded last.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static MenuScene;
using static MissionScene.Configs;

public class HordeScene
{
    /// <summary>
    /// Count of wave configs Configs.Create builds; all waves get identical settings, so raising it
    /// only adds more of the same wave.
    /// </summary>
    public const int Waves = 3;
    // One enemy from each of the two spawners.
    public const int EnemiesPerWave = 2;
    // The remote schedule's running event ends on 2099-12-31 23:59.
    public static readonly long RunningEventEnd = new DateTimeOffset(2099, 12, 31, 23, 59, 0, TimeSpan.Zero).ToUnixTimeSeconds();

    /// <summary>
    /// Set by BuildMenu whenever MainMenu becomes the active scene, through the handler StartGame
    /// subscribes, and directly by OpenLiveEvents; StartGame clears it first so a test cannot read
    /// a panel left from an earlier run.
    /// </summary>
    public static LiveEventsMenu Menu;
    /// <summary>
    /// Set only when the active scene turns to Game while GameData reports a horde session; a plain
    /// mission load of Game leaves it unchanged.
    /// </summary>
    public static HordeGame Game;

    /// <summary>The menu's live-events panel.</summary>
    public class LiveEventsMenu
    {
        public LiveEventsController Controller;
        public LiveEventsHordeTileHandler[] Tiles;
        public LiveEventsHordeInfoPanelHandler InfoPanel;
        public LiveEventsEntrancePopupHandler EntrancePopup;
        /// <summary>
        /// Finds the Play child that BuildMenu's ButtonObject call named; if that name changes,
        /// Find returns null and the GetComponent call throws.
        /// </summary>
        public Button PlayButton(int tile) { return Tiles[tile].transform.Find("Play").GetComponent<Button>(); }
        public Button InfoButton(int tile) { return Tiles[tile].transform.Find("Info").GetComponent<Button>(); }
        public Button StartButton { get { return EntrancePopup.transform.Find("Start").GetComponent<Button>(); } }
    }

    /// <summary>The horde parts of the "Game" scene.</summary>
    public class HordeGame
    {
        public MissionScene Mission;
        public RewardProgressBar RewardBar;
        public FullScreenCountDownHandler CountDown;
        public WaveClearedPanelHandler WaveCleared;
        public HordeResultsScreen Results;
        public ChestOpeningPanelHandler ChestOpening;
        /// <summary>
        /// continueButton is the GameObject ButtonObject built in BuildGame; like BackToMenu, it
        /// calls backToMenu.
        /// </summary>
        public Button ContinueButton { get { return Results.continueButton.GetComponent<Button>(); } }
    }

    /// <summary>The game started with the mission and horde configs; runs until the main menu (without its live-events panel: OpenLiveEvents).</summary>
    public static void StartGame()
    {
        // Cleared before the new run, so the waits below only see objects this run's scenes built.
        Menu = null;
        Game = null;
        MissionScene.StartGame();
        // Runs after MissionScene.StartGame because it reads campaign mission 0's level pieces and
        // needs a WeaponConfig already present to append the turret gun to.
        Configs.Create(GameData.Instance);
        // The handler stays subscribed from here on: every later MainMenu load rebuilds Menu and
        // every horde Game load rebuilds Game, replacing the static references each time.
        SceneManager.activeSceneChanged += (previous, scene) =>
        {
            if (scene.name == "MainMenu") Menu = BuildMenu();
            // BuildGame reads MissionScene.Current's Level and AttackButton, so the mission
            // scene's objects must exist when this handler runs.
            if (scene.name == "Game" && GameData.Instance.isHordeSession()) Game = BuildGame(MissionScene.Current);
        };
    }

    /// <summary>The main menu's live-events panel, as it loads with the menu (the player's data set before it is read).</summary>
    public static LiveEventsMenu OpenLiveEvents()
    {
        // Built right away instead of waiting for a scene change; the two frames let the new
        // components start before the caller reads them.
        Menu = BuildMenu();
        Engine.Run(2);
        return Menu;
    }

    /// <summary>Runs until the horde's "Game" scene has loaded and the player has landed.</summary>
    public static HordeGame WaitForHorde()
    {
        // Polls for up to 900 frames until the horde UI exists and the level lists at least one
        // player; the RunUntil result is ignored, so on timeout this returns Game as it stands,
        // which may be null.
        Engine.RunUntil(() => Game != null && Game.Mission.Level.getPlayers().Count > 0, 900);
        return Game;
    }

    /// <summary>Runs until the main menu is back (with its live-events panel).</summary>
    public static LiveEventsMenu WaitForMenu()
    {
        // Waits up to 900 frames for the transition to finish as well as for the scene name;
        // StartGame's handler rebuilds Menu on the switch, and two more frames let it start.
        Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && !TransitionManager.Instance.isTransitioning(), 900);
        Engine.Run(2);
        return Menu;
    }

    public static void Tap(Button button) { MenuScene.Tap(button); }

    // ---- the main menu's live-events panel ----

    static LiveEventsMenu BuildMenu()
    {
        var menu = new LiveEventsMenu();
        // The root stays inactive while the controller and every child are wired, so none of their
        // components start on half-set fields; it is activated once at the end.
        Transform root = Go("LiveEvents", null).transform;
        root.gameObject.SetActive(false);
        menu.Controller = root.gameObject.AddComponent<LiveEventsController>();

        // Built before the info panel and tiles because each tile stores references to both
        // popups.
        menu.EntrancePopup = Ui<LiveEventsEntrancePopupHandler>("EntrancePopup", root, p => ButtonObject(p, "Start", p.startClicked), active: false);
        menu.InfoPanel = Ui<LiveEventsHordeInfoPanelHandler>("InfoPanel", root, p =>
        {
            // The info panel's own reward bar, separate from the one BuildGame puts on the horde
            // canvas.
            p.RewardProgressBarHandler = RewardBar("Rewards", p.transform);
            p.RewardChest = Configs.Chest;
            ButtonObject(p, "Play", p.PlayClicked);
            ButtonObject(p, "Close", p.Close);
        }, active: false);
        // Two tiles with EventIndex 0 and 1; the lambda captures menu, so InfoPanel and
        // EntrancePopup must be set before Select runs, which ToArray forces right here.
        menu.Tiles = Enumerable.Range(0, 2).Select(i => Ui<LiveEventsHordeTileHandler>("EventTile" + i, root, t =>
        {
            t.EventIndex = i;
            t.InfoPanel = menu.InfoPanel;
            t.EntrancePopup = menu.EntrancePopup;
            ButtonObject(t, "Play", t.PlayClicked);
            ButtonObject(t, "Info", t.InfoClicked);
        })).ToArray();
        root.gameObject.SetActive(true);
        return menu;
    }

    // ---- the horde parts of the "Game" scene ----

    static HordeGame BuildGame(MissionScene mission)
    {
        var game = new HordeGame { Mission = mission };
        // The canvas stays inactive until the level's fields point at the horde UI, so nothing
        // under it starts before everything is wired.
        Transform canvas = Go("HordeCanvas", null, typeof(Canvas)).transform;
        canvas.gameObject.SetActive(false);

        game.RewardBar = RewardBar("RewardProgressBar", canvas);
        var countDown = Go("CountDownText", canvas);
        countDown.tag = "CountDownText";
        countDown.AddComponent<Text>();
        game.CountDown = countDown.AddComponent<FullScreenCountDownHandler>();
        var waveCleared = Go("WaveClearedPanel", canvas);
        // The tag goes on the outer panel; the WaveClearedPanelHandler sits on an inactive child
        // inside it.
        waveCleared.tag = "HordeModeWaveClearedPanel";
        game.WaveCleared = Ui<WaveClearedPanelHandler>("WaveCleared", waveCleared.transform, active: false);

        // The card template is created unparented and inactive, just as the menu's chest panel
        // gets its template from the inactive prefabs root.
        game.ChestOpening = ChestOpeningPanel(canvas, Ui<SkillCardHandler>("SkillCard", null, active: false).gameObject);
        game.ChestOpening.ChestsConfigs = new List<TokenCurrencyChest> { Configs.Chest };
        game.ChestOpening.ChestsForAnimation = new List<GameObject>();
        // The whole results screen is assembled inactive; its victory panel, results panel and
        // failure screen are inactive children too.
        game.Results = Ui<HordeResultsScreen>("HordeResultsScreen", canvas, r =>
        {
            r.chestOpeningPanel = game.ChestOpening;
            r.failureScreen = Ui<FailureScreenHandler>("FailureScreen", r.transform, active: false);
            r.resultsPanel = Go("ResultsPanel", r.transform);
            r.resultsPanel.SetActive(false);
            r.resultsScreenRewards = RewardBar("Rewards", r.resultsPanel.transform);
            // The XP bar is given the horde canvas's Canvas component, which exists because Go
            // added it when creating the canvas.
            r.xpProgressBar = Ui<XpLevelProgressHandler>("XpBar", r.resultsPanel.transform, x => x.parentCanvas = canvas.GetComponent<Canvas>());
            r.victoryPanel = Go("VictoryPanel", r.transform, typeof(CanvasGroup), typeof(Button));
            Go("Particles", r.victoryPanel.transform, typeof(ParticleSystem));
            // A tap on the victory panel calls showHordeResults(true), the onClick entry the scene
            // file would carry.
            r.victoryPanel.GetComponent<Button>().onClick.AddListener(() => r.showHordeResults(true));
            r.victoryPanel.SetActive(false);
            r.backToMenuButton = ButtonObject(r.resultsPanel, "BackToMenu", r.backToMenu);
            r.repeatButton = ButtonObject(r.resultsPanel, "Repeat", r.repeatMission);
            r.continueButton = ButtonObject(r.resultsPanel, "Continue", r.backToMenu);
            r.LevelUpRewardPanel = Ui<LevelUpRewardPanel>("LevelUpRewardPanel", r.transform, l =>
            {
                l.ChestOpeningPanel = game.ChestOpening;
                l.RewardChest = Configs.Chest;
                ButtonObject(l, "Claim", l.ClaimClicked);
            }, active: false);
            // The objects the results screen is told to hide: the horde reward bar and the
            // mission's attack button.
            r.objectsToHide = new List<GameObject> { game.RewardBar.gameObject, mission.AttackButton.gameObject };
        }, active: false);

        // Points the mission's level at the horde results screen and reward bar before the canvas
        // is activated.
        mission.Level.hordeResultsScreen = game.Results;
        mission.Level.rewardProgressbar = game.RewardBar;
        canvas.gameObject.SetActive(true);
        return game;
    }

    // A reward bar 600 wide with room for five rewards 100 wide.
    static RewardProgressBar RewardBar(string name, Transform parent)
    {
        return Ui<RewardProgressBar>(name, parent, b =>
        {
            b.fillbar = Go("Fill", b.transform, typeof(Image)).GetComponent<Image>();
            b.fillbar.rectTransform.sizeDelta = new Vector2(600f, 20f);
            // Each of the five containers gets every RewardContainer field filled: background,
            // icon and amount as components, particle and checkmark as plain child objects.
            b.rewardContainers = Enumerable.Range(0, 5).Select(i =>
            {
                Transform container = Go("Reward" + i, b.transform).transform;
                ((RectTransform)container).sizeDelta = new Vector2(100f, 100f);
                return new RewardProgressBar.RewardContainer
                {
                    rewardContainer = container.gameObject,
                    rewardBG = Go("Background", container, typeof(Image)).GetComponent<Image>(),
                    rewardIcon = Go("Icon", container, typeof(Image)).GetComponent<Image>(),
                    rewardAmount = Go("Amount", container, typeof(Text)).GetComponent<Text>(),
                    archievedParticle = Go("Particle", container),
                    checkmark = Go("Checkmark", container),
                };
            }).ToList();
        });
    }

    /// <summary>
    /// GameData's horde configs: one layout on the mission's ground with two spawners and a turret,
    /// Waves waves of EnemiesPerWave enemies each (coins as stock rewards; a live event's replace them),
    /// the horde mission whose objective holds the HordeModeController, and the turret's gun.
    /// </summary>
    public static class Configs
    {
        /// <summary>
        /// Loaded from Resources on every access rather than cached; Resources.Load returns null
        /// when no asset exists at that path.
        /// </summary>
        public static TokenCurrencyChest Chest { get { return Resources.Load<TokenCurrencyChest>("Config/TokenCurrencyChests/EventChest"); } }

        public static void Create(GameData data)
        {
            var layout = ScriptableObject.CreateInstance<HordeLevelConfig>();
            // The horde plays on campaign mission 0's level pieces, on a jungle planet with a 2 by
            // 2 map.
            layout.planetTypeId = PlanetIds.PLANET_JUNGLE;
            layout.mapSize = new Vector2(2, 2);
            layout.levelPieces = data.campaign.Missions[0].levelPieces;
            // Only the first spawner gets this capsule prefab; the second spawner's config leaves
            // capsulePrefab unset.
            GameObject capsule = Prefab("Prefabs/Horde/Capsule", typeof(HordeCapsuleHandler));
            capsule.GetComponent<HordeCapsuleHandler>().landedParticles = Part("LandedParticles", capsule).AddComponent<ParticleSystem>();
            layout.spawners = new List<HordeLevelConfig.HordeSpawnerConfig>
            {
                new HordeLevelConfig.HordeSpawnerConfig { spawnerPosition = new Vector2(-4f, 4f), capsulePrefab = capsule },
                new HordeLevelConfig.HordeSpawnerConfig { spawnerPosition = new Vector2(4f, 4f) },
            };
            layout.turretsPosition = new List<Vector2> { new Vector2(0f, -3f) };
            // Traced for one wave: EnemiesPerWave / 2 = 2 / 2 = 1 enemy in its single subwave
            // (integer division, so an odd EnemiesPerWave rounds down), a limit of 2 per spawner,
            // a 4 second break, 1 second between subwaves, only jungle infantry, no elites and 100
            // coins as the reward.
            layout.waves = Enumerable.Range(0, Waves).Select(i => new HordeLevelConfig.HordeWaveConfig
            {
                waveBreakTime = 4f, numberOfSubwaves = 1, numberOfEnemiesPerSubwave = EnemiesPerWave / 2, enemiesLimitPerSpawner = EnemiesPerWave,
                subwaveInterval = 1f, enemySpawnConfig = new List<EnemySpawnConfig> { new EnemySpawnConfig { enemyId = EnemyIds.ENEMY_JUNGLE_INFANTRY, weight = 1f } },
                elites = new List<HordeLevelConfig.HordeElite>(),
                reward = new HordeLevelConfig.HordeReward { rewardType = RewardType.REWARD_COINS, amount = 100 },
            }).ToList();
            // Replaces any horde layouts GameData held with this single one.
            data.hordeLevelConfigs = new List<HordeLevelConfig> { layout };

            // The mission's objective prefab carries both the objective handler and the
            // HordeModeController that holds the spawner and turret prefabs.
            GameObject objective = GameObject.StandInPrefab("HordeObjective");
            objective.AddComponent<HordeModeObjectiveHandler>();
            var controller = objective.AddComponent<HordeModeController>();
            controller.hordeSpawnerPrefab = GameObject.StandInPrefab("HordeSpawner").AddComponent<HordeEnemySpawner>();
            controller.hordeTurretPrefab = Turret();
            data.hordeMission = ScriptableObject.CreateInstance<Mission>();
            data.hordeMission.Objectives.Add(new Objective { MainPrefab = objective });

            // The price lists the chest's cards are drawn by (the first scene's config list).
            var prices = new GameObject("PriceListConfig");
            // Kept inactive while specs are assigned so PriceListConfig starts with them; each of
            // these four lists has two levels, one fewer than the menu's.
            prices.SetActive(false);
            prices.AddComponent<PriceListConfig>().specs = new[] { PriceListIds.LIST_PRICE_COMMON, PriceListIds.LIST_PRICE_RARE, PriceListIds.LIST_PRICE_EPIC, PriceListIds.LIST_PRICE_GALACTIC }
                .Select(id => new PriceListSpecs { id = id, name = id.ToString(), upgradePrices = new[] { 100, 200 }, requiredTokens = new[] { 1, 2 }, xpGainPercentage = new[] { 40, 50 } }).ToArray();
            prices.SetActive(true);

            // FindObjectOfType returns null when no WeaponConfig exists yet, and the next
            // statement would then throw, so one must be loaded before Create.
            var weapons = UnityEngine.Object.FindObjectOfType<WeaponConfig>();
            // Appended to the specs already there; the id matches the weaponId the turret's
            // TurretShootingHandler is given.
            weapons.specs = weapons.specs.Append(new WeaponSpecs
            {
                id = WeaponIds.WEAPON_TURRET_HORDE, name = "Turret gun", resourcePath = "Prefabs/Bullets/PlayerBullet", poolSize = 20,
                firerate = 0.5f, damage = 50f, projectileSpeed = 30f, clipSize = -1, reloadTime = -1f, nrOfBullets = 1, range = 8f,
                spreadOfFire = AnimationCurve.Constant(0f, 1f, 0f), WeaponUpgradeSkills = new Skill[0],
            }).ToArray();
        }

        // A turret: it shoots the hostiles in range; destroyed, it is repaired by standing in its circle.
        static GameObject Turret()
        {
            GameObject turret = GameObject.StandInPrefab("HordeTurret");
            // Placed on the Player layer with friendly health of 100, while its AI targets hostile
            // health.
            turret.layer = LayerMask.NameToLayer("Player");
            var box = turret.AddComponent<BoxCollider>();
            box.size = new Vector3(1f, 2f, 1f);
            // A 1 by 2 by 1 box raised by 1, so it spans y 0 to 2 above the turret's origin.
            box.center = new Vector3(0f, 1f, 0f);
            var health = turret.AddComponent<HealthHandler>();
            health.type = HealthType.TYPE_FRIENDLY;
            health.maxHealth = 100;
            health.healthBarRoot = Part("HealthBar", turret);
            health.healthbar = Part("Fill", health.healthBarRoot).AddComponent<Image>();
            var gun = turret.AddComponent<TurretShootingHandler>();
            gun.weaponId = WeaponIds.WEAPON_TURRET_HORDE;
            gun.rotatedTransform = Part("Head", turret).transform;
            // The bullet spawn is a child of the rotated head, 1 up and 0.5 forward, so it turns
            // with the head.
            gun.bulletSpawn = Part("BulletSpawn", gun.rotatedTransform.gameObject).transform;
            gun.bulletSpawn.localPosition = new Vector3(0f, 1f, 0.5f);
            var ai = turret.AddComponent<TurretAI>();
            ai.targetType = HealthType.TYPE_HOSTILE;
            ai.isPlayerOwned = true;
            ai.spawnEffect = PoolIds.POOLED_UNNASSIGNED;
            ai.attackSoundLoop = SoundIds.SOUND_NONE;
            var text = turret.AddComponent<IngameTextHandler>();
            text.textBase = Part("TextBase", turret).transform;
            text.text = Part("Text", text.textBase.gameObject).AddComponent<Text>();
            var handler = turret.AddComponent<HordeTurretHandler>();
            handler.destroyedParticlesParent = Part("DestroyedParticles", turret);
            Part("Smoke", handler.destroyedParticlesParent).AddComponent<ParticleSystem>();
            handler.progressBase = Part("RepairBar", turret);
            handler.progressFill = Part("Fill", handler.progressBase).AddComponent<Image>();
            handler.timeToHeal = 2f;
            handler.DisplayText = "HORDE_REPAIR_TURRET";
            handler.ProgressText = "HORDE_REPAIRING_TURRET";
            GameObject circle = Part("RepairCircle", turret);
            circle.AddComponent<LineRenderer>();
            // The repair circle has radius 2 and a LineRenderer on the same object.
            circle.AddComponent<ObjectiveCircle>().Radius = 2f;
            return turret;
        }
    }
}
