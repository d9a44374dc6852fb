// The space base as its scene files and prefabs would hold them (they are not written, so this builds
// them): the main menu's space base tab (built on every load of "MainMenu", BaseScene.Tab) and the
// "BaseBuilding" scene (built on every load of it, BaseScene.Current), where the base is built and a
// defence is fought like a mission. The base's config, BaseBuildingConfig, is a MonoBehaviour whose
// inspector data the menu scene holds: two standard slots and a defence slot, a crystal generator and a
// turret, one attack a day. The mission's configs (enemies, weapons, sounds, skills) and the defence's
// player, camera, level and mission controllers are MissionScene's.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static MenuScene;
using static MissionScene;

public class BaseScene
{
    // The returning player's level: the base opens at 7 (the remote setting's default).
    public const int PlayerLevel = 7;
    public const int StartCoins = 1000, StartCrystals = 100;
    // The crystal generator: level 1, then level 2.
    public const int BuildCoins = 100, BuildCrystals = 10, BuildSeconds = 120;
    public const int UpgradeCoins = 200, UpgradeCrystals = 20, UpgradeSeconds = 120;
    public const int CrystalsPerHour = 60;
    // The base stores this many crystals.
    public const int StorageCap = 50;
    // The turret is built from this player level on.
    public const int TurretPlayerLevel = 8;
    // An attack of strength 8 beats a generator (5 points) but not a generator and a turret (5 + 5).
    public const int GeneratorPoints = 5, TurretPoints = 5, AttackStrength = 8;
    // An attack won gives these; fought by the player, twice as much, and XP.
    public const int RewardCoins = 100, RewardCrystals = 10, DefenceXp = 50;
    public const int AttackEnemies = MissionScene.KillsToWin;
    public const string Generator = "BASE_CRYSTAL_GENERATOR", Turret = "BASE_TURRET";

    public static BaseScene Current;
    public static MenuTab Tab;

    public BaseController Controller;
    public BaseBuildingBuildingScrollHandler BuildingList;
    public BaseBuildingPanel UpgradePanel, InProgressPanel;
    public PopupHandler Popup;
    public GameObject GemsShop;
    public Text CrystalsText;
    public BaseMissionResultsScreenHandler Results;
    public BaseBuildingFailureScreenHandler Failure;
    public AttackButton AttackButton;

    // ---- running the base ----

    /// <summary>The game started for a returning player (level 7, coins and crystals, the base's tutorial
    /// seen or not, and whatever save sets in their saved data), in the main menu with its space base tab.</summary>
    public static void StartGame(bool baseTutorialSeen = true, Action save = null)
    {
        Current = null;
        MissionScene.StartGame();
        GameData data = GameData.Instance;
        data.completeTutorial();
        data.setCompletedLevels(3);
        data.addXp(data.GetExperienceToLevel(PlayerLevel, false));
        data.addCoins(StartCoins, "Test", false);
        data.addCrystals(StartCrystals, "Test");
        data.GetBaseBuilderData().TutorialSeen = baseTutorialSeen;
        // The persistent store that the base's gems shop opens.
        new GameObject("ShopManager").AddComponent<ShopManager>();
        CreateConfig();
        Prefabs();
        save?.Invoke();
        SceneManager.activeSceneChanged += (previous, scene) =>
        {
            if (scene.name == "BaseBuilding") Current = Build();
            if (scene.name == "MainMenu") Tab = BuildTab();
        };
        Tab = BuildTab();
        Engine.Run(2);
    }

    /// <summary>The tab opened and its Play button tapped: runs until the base is entered.</summary>
    public static BaseScene Enter()
    {
        Tab.Handler.gameObject.SetActive(true);
        Tap(Tab.PlayButton);
        return Entered();
    }

    /// <summary>With the base under attack, the tab's Play asks first: Defend enters the base.</summary>
    public static BaseScene Defend()
    {
        Tab.Handler.gameObject.SetActive(true);
        Tap(Tab.PlayButton);
        Assert.Equal("Your base is under attack!", Tab.Popup.TitleText.text);
        Tap(Tab.Popup.PositiveButton);
        return Entered();
    }

    /// <summary>With the base under attack, the tab's Play asks first: Quick result shows the results.</summary>
    public static MenuSpaceBaseAttackPopupHandler QuickResult()
    {
        Tab.Handler.gameObject.SetActive(true);
        Tap(Tab.PlayButton);
        Assert.Equal("Your base is under attack!", Tab.Popup.TitleText.text);
        Tap(Tab.Popup.NegativeButton);
        Assert.True(Tab.AttackPopup.gameObject.activeSelf);
        return Tab.AttackPopup;
    }

    static BaseScene Entered()
    {
        Assert.True(Engine.RunUntil(() => Current != null && !TransitionManager.Instance.isTransitioning(), 300));
        Engine.Run(2);
        return Current;
    }

    /// <summary>A tap on the slot: on its building when it has one, else on the slot itself.</summary>
    public void TapSlot(int slot)
    {
        GameObject slotObject = Controller.SlotList[slot].Object;
        BaseBuildingBuildingTouchControll building = slotObject.GetComponentInChildren<BaseBuildingBuildingTouchControll>();
        (building != null ? building.gameObject : slotObject).SendMessage("OnMouseUpAsButton");
        Engine.Run(1);
    }

    /// <summary>The panels of the building list shown for the selected slot.</summary>
    public BaseBuildingPanel[] ListedBuildings()
    {
        return BuildingList.BuildingsContainer.GetComponentsInChildren<BaseBuildingPanel>();
    }

    public static void Tap(Button button)
    {
        MenuScene.Tap(button);
        Engine.Run(1);
    }

    /// <summary>
    /// The clock moves on: every time the base keeps (its slots' build and grind times, the last
    /// settled attack) lies that much further in the past.
    /// </summary>
    public static void TimePasses(long seconds)
    {
        long Back(long time) { return time >= 0 ? time - seconds : time; }
        foreach (BaseController controller in UnityEngine.Object.FindObjectsOfType<BaseController>())
            foreach (BaseSlot s in controller.SlotList)
            {
                s.BuildTimeStart = Back(s.BuildTimeStart); s.BuildTimeEnd = Back(s.BuildTimeEnd); s.LastBuildTimeEnd = Back(s.LastBuildTimeEnd);
                s.GrindTimeStart = Back(s.GrindTimeStart); s.GrindTimeEnd = Back(s.GrindTimeEnd);
            }
        BaseBuilderData data = GameData.Instance.GetBaseBuilderData();
        foreach (BaseBuilderSlotData s in data.Slots)
        {
            s.BuildTimeStart = Back(s.BuildTimeStart); s.BuildTimeEnd = Back(s.BuildTimeEnd); s.LastBuildTimeEnd = Back(s.LastBuildTimeEnd);
            s.GrindTimeStart = Back(s.GrindTimeStart); s.GrindTimeEnd = Back(s.GrindTimeEnd);
        }
        if (data.LastClaimedResultTime > 0) data.LastClaimedResultTime -= seconds;
    }

    /// <summary>The save holds a finished building of the given level in the slot, grinding from now.</summary>
    public static void SavedBuilding(int slot, BaseBuildingType type, int level)
    {
        long now = Utils.getSystemTimestamp();
        BaseBuilderData data = GameData.Instance.GetBaseBuilderData();
        data.Slots.RemoveAll(s => s.Id == slot);
        data.Slots.Add(new BaseBuilderSlotData
        {
            Id = slot, Tier = 1, Type = Config.SlotsConfiguration[slot].Type, BuildingType = type, Level = level, MaxHealth = -1,
            State = BaseSlotState.STATE_COMPLETE, BuildTimeStart = -1, BuildTimeEnd = -1, LastBuildTimeEnd = now,
            GrindTimeStart = type == BaseBuildingType.BUILDING_STANDARD_B ? now : -1, IsGrinding = type == BaseBuildingType.BUILDING_STANDARD_B, GrindTimeEnd = -1,
            GrindStartOverride = -1, GrindEndOverride = -1, CurrentHealth = -1,
        });
    }

    /// <summary>
    /// The day's attack comes at the given local time, and the last attack was settled that long ago:
    /// the attacks in between are owed, the one going on (if any) is fought or resolved.
    /// </summary>
    public static void AttackDailyAt(DateTime localTime, TimeSpan lastSettledAgo)
    {
        Config.AttackHours = new[] { localTime.ToString("HH:mm") };
        GameData.Instance.GetBaseBuilderData().LastClaimedResultTime = Utils.getSystemTimestamp() - (long)lastSettledAgo.TotalSeconds;
    }

    public static BaseBuildingConfig Config { get { return BaseBuildingConfig.Instance; } }

    // ---- the main menu's space base tab ----

    public class MenuTab
    {
        public BaseController Controller;
        public MenuSpaceBaseHandler Handler;
        public MenuSpaceBaseAttackPopupHandler AttackPopup;
        public PopupHandler Popup;
        public Button PlayButton;
        public Text Badge;
    }

    static MenuTab BuildTab()
    {
        var tab = new MenuTab();
        var roots = new List<GameObject>();
        GameObject Root(string name) { var go = new GameObject(name); go.SetActive(false); roots.Add(go); return go; }

        // The base shown behind the menu, with the count on the menu's base button.
        GameObject controllerGo = Root("BaseInMenu");
        tab.Controller = controllerGo.AddComponent<BaseController>();
        tab.Controller.ControllerMode = BaseControllerMode.MODE_MENU;
        GameObject canvas = Root("MenuBaseCanvas");
        canvas.AddComponent<Canvas>();
        GameObject badge = Child("BaseButtonBadge", canvas);
        tab.Badge = tab.Controller.MenuNotificationCount = Child("Count", badge).AddComponent<Text>();
        tab.Controller.MenuSpaceBaseNotificationHint = Child("BaseButtonHint", canvas);

        tab.Popup = Ui<PopupHandler>("Popup", canvas.transform);
        tab.Popup.gameObject.SetActive(false);

        GameObject attackPopupGo = Child("AttackResultPopup", canvas);
        attackPopupGo.SetActive(false);
        tab.AttackPopup = Ui<MenuSpaceBaseAttackPopupHandler>(attackPopupGo, p =>
        {
            p.baseController = tab.Controller;
            p.damageInfo = Child("DamageInfo", attackPopupGo);
            p.buildingInfo = new GameObject[2];
            for (int i = 0; i < p.buildingInfo.Length; i++)
            {
                p.buildingInfo[i] = Child("Building", Child("BuildingRow" + i, p.damageInfo));
                Child("Icon", p.buildingInfo[i]).AddComponent<RawImage>();
                Child("Name", p.buildingInfo[i]).AddComponent<Text>();
            }
            p.rewardsInfo = Child("RewardsInfo", attackPopupGo);
            p.rewardCoinsAmount = Child("Amount", Child("Coins", p.rewardsInfo)).AddComponent<Text>();
            p.rewardResourcesAmount = Child("Amount", Child("Crystals", p.rewardsInfo)).AddComponent<Text>();
        });

        GameObject tabGo = Child("SpaceBasePanel", canvas);
        tabGo.SetActive(false);
        tab.Handler = Ui<MenuSpaceBaseHandler>(tabGo, h =>
        {
            h.baseController = tab.Controller;
            h.popupScreen = tab.Popup;
            h.attackResultPopup = attackPopupGo;
            h.checkInternetConnection = tabGo.AddComponent<CheckInternetConnection>();
            h.checkInternetConnection.noConnectionPopup = tab.Popup;
            GameObject building = Child("BuildingInfo", tabGo);
            h.buildingName = Child("Name", building).AddComponent<Text>();
            h.buildingLevel = Child("Level", building).AddComponent<Text>();
            h.buildingTimeLeft = Child("TimeLeft", building).AddComponent<Text>();
            h.resourceAmount = Child("Amount", Child("Resources", tabGo)).AddComponent<Text>();
            h.timeToNextAttack = Child("Time", Child("Timer", Child("NextAttack", tabGo))).AddComponent<Text>();
            h.hintText = Child("Text", Child("Hint", tabGo)).AddComponent<Text>();
            h.hintText.gameObject.AddComponent<Typewriter>().targetText = h.hintText;
            tab.PlayButton = (h.playButton = Child("Play", tabGo)).AddComponent<Button>();
            tab.PlayButton.onClick.AddListener(h.startBaseBuildingMode);
        });

        foreach (GameObject root in roots) root.SetActive(true);
        return tab;
    }

    // The config object as the menu scene holds it (it keeps itself across scenes).
    static void CreateConfig()
    {
        GameObject go = new GameObject("BaseBuildingConfig");
        go.SetActive(false);
        var c = go.AddComponent<BaseBuildingConfig>();
        c.StandardSlotPrefabPath = "Prefabs/Base/Slot";
        c.DefenceSlotPrefabPath = "Prefabs/Base/DefenceSlot";
        c.DroneSlotPrefabPath = "Prefabs/Base/DroneSlot";
        c.EnemyCapsulePrefabPath = "Prefabs/Base/EnemyCapsule";
        c.EnemyCapsuleSpawnPoints = new[] { c.BasePlayerSpawnPoint + new Vector3(4f, 0f, 0f) };
        c.EnemyCapsuleSpawnPointsForTutorial = new Vector3[0];
        c.MaximumResourceCapacity = new[] { new ResourceAmountConfig { GrindType = BuildingResourceType.RESOURCE_CRYSTAL, Amount = StorageCap } };
        c.SlotsConfiguration = new[]
        {
            new SlotConfig { Type = BaseSlotType.TYPE_STANDARD, BaseCenterOffset = new Vector3(-10f, 0f, 0f) },
            new SlotConfig { Type = BaseSlotType.TYPE_STANDARD, BaseCenterOffset = new Vector3(10f, 0f, 0f) },
            new SlotConfig { Type = BaseSlotType.TYPE_DEFENSE, BaseCenterOffset = new Vector3(0f, 0f, 10f) },
        };
        c.TutorialStandardSlotId = 0;
        c.BuildingsConfiguration = new[] { GeneratorConfig(), TurretConfig() };
        c.ArmoryIngameParams = new BaseBuildingConfigArmoryBuildingParams[0];
        c.RobotWorkshopIngameParams = new BaseBuildingConfigRobotWorkshopParams[0];
        c.CoinDropBonusIngameParams = new BaseBuildingConfigCoinDropBonusParams[0];

        // Half a day from now, so that no attack falls in the hours that TimePasses winds back.
        c.AttackHours = new[] { DateTime.Now.AddHours(12).ToString("HH:mm") };
        c.AttackTimeUnit = TimeUnit.TIMEUNIT_HOUR;
        c.AttackTimeLength = 1;
        c.MinimumAttackGapTimeUnit = TimeUnit.TIMEUNIT_HOUR;
        c.MinimumAttackGapTimeValue = 0;
        c.enemiesLimitCurve = AnimationCurve.Constant(0f, 100f, AttackEnemies);
        c.capsulesDroppedAtOnceCurve = AnimationCurve.Constant(0f, 100f, 1f);
        c.smallEnemiesPerWaveCurve = AnimationCurve.Constant(0f, 100f, AttackEnemies);
        c.largeEnemiesPerWaveCurve = AnimationCurve.Constant(0f, 100f, 0f);
        c.smallEnemiesPerGroupCurve = AnimationCurve.Constant(0f, 100f, AttackEnemies);
        c.waveIntervalCurve = AnimationCurve.Constant(0f, 100f, 5f);
        c.enemyHealthMultiplier = AnimationCurve.Constant(0f, 100f, 1f);
        c.AttackParamsTable = new[] { new BaseAttackAndDefenceParam { Level = 0, MinRandom = AttackStrength, MaxRandom = AttackStrength } };
        c.DefenceParamsTable = new[] { new BaseAttackAndDefenceParam { Level = 0, MinRandom = 1f, MaxRandom = 1f } };
        c.RewardsTable = new[] { new BaseAttackRewardTableElement { Level = 0, SCMin = RewardCoins, SCMax = RewardCoins, ResMin = RewardCrystals, ResMax = RewardCrystals } };
        c.DefenceXpRewardCurve = AnimationCurve.Constant(0f, 100f, DefenceXp);
        go.SetActive(true);
    }

    static BuildingConfig GeneratorConfig()
    {
        return new BuildingConfig
        {
            Enabled = true, Name = Generator, Description = Generator + "_DESC", MaximumBuildLevel = 2, MaximumNumberOfInstances = 1, DamageFrequencyForProbability = 1,
            BuildingPrefabsPaths = new[] { "Prefabs/Base/Generator1", "Prefabs/Base/Generator2" },
            SlotType = BaseSlotType.TYPE_STANDARD, Type = BaseBuildingType.BUILDING_STANDARD_B, GrindType = BuildingResourceType.RESOURCE_CRYSTAL,
            BuildLevels = new List<BuildingLevelConfig> { new BuildingLevelConfig { Level = 1 }, new BuildingLevelConfig { Level = 2 } },
            BuildPrices = new List<BuildingPriceConfig> { new BuildingPriceConfig { Level = 1, CoinAmount = BuildCoins, CrystalAmount = BuildCrystals }, new BuildingPriceConfig { Level = 2, CoinAmount = UpgradeCoins, CrystalAmount = UpgradeCrystals } },
            BuildTimes = new List<BuildingTimeConfig> { new BuildingTimeConfig { Level = 1, TimeUnit = TimeUnit.TIMEUNIT_MINUTE, TimeUnitsAmount = BuildSeconds / 60 }, new BuildingTimeConfig { Level = 2, TimeUnit = TimeUnit.TIMEUNIT_MINUTE, TimeUnitsAmount = UpgradeSeconds / 60 } },
            GrindLevels = new List<BuildingGrindConfig> { new BuildingGrindConfig { Level = 1, AmountPerTime = CrystalsPerHour, TimeUnitsAmount = 1, TimeUnit = TimeUnit.TIMEUNIT_HOUR }, new BuildingGrindConfig { Level = 2, AmountPerTime = 2 * CrystalsPerHour, TimeUnitsAmount = 1, TimeUnit = TimeUnit.TIMEUNIT_HOUR } },
            StorageLevels = new List<BuildingStorageConfig>(),
            HealthLevels = new List<BuildingHealthConfig> { new BuildingHealthConfig { Level = 1, MaxHealth = 100f }, new BuildingHealthConfig { Level = 2, MaxHealth = 200f } },
            AttackLevels = new List<BuildingAttackConfig>(),
            BuildingPoints = new List<int> { GeneratorPoints, 2 * GeneratorPoints },
        };
    }

    static BuildingConfig TurretConfig()
    {
        return new BuildingConfig
        {
            Enabled = true, Name = Turret, Description = Turret + "_DESC", MaximumBuildLevel = 1, MaximumNumberOfInstances = 1, DamageFrequencyForProbability = 1,
            BuildingPrefabsPaths = new[] { "Prefabs/Base/Turret1" },
            SlotType = BaseSlotType.TYPE_DEFENSE, Type = BaseBuildingType.BUILDING_DEFENCE_A,
            BuildLevels = new List<BuildingLevelConfig> { new BuildingLevelConfig { Level = 1, MinimumPlayerLevel = TurretPlayerLevel } },
            BuildPrices = new List<BuildingPriceConfig> { new BuildingPriceConfig { Level = 1, CoinAmount = BuildCoins, CrystalAmount = BuildCrystals } },
            BuildTimes = new List<BuildingTimeConfig> { new BuildingTimeConfig { Level = 1, TimeUnit = TimeUnit.TIMEUNIT_MINUTE, TimeUnitsAmount = BuildSeconds / 60 } },
            GrindLevels = new List<BuildingGrindConfig>(),
            StorageLevels = new List<BuildingStorageConfig>(),
            HealthLevels = new List<BuildingHealthConfig> { new BuildingHealthConfig { Level = 1, MaxHealth = 300f } },
            AttackLevels = new List<BuildingAttackConfig> { new BuildingAttackConfig { Level = 1, Strength = 10f } },
            BuildingPoints = new List<int> { TurretPoints },
        };
    }

    // The prefabs the base loads by path: slots, buildings (the panels' preview plays a building's
    // animator), the enemies' capsule and the defence's objective.
    static void Prefabs()
    {
        foreach (string slot in new[] { "Slot", "DefenceSlot", "DroneSlot" }) MissionScene.Configs.Prefab("Prefabs/Base/" + slot, typeof(BoxCollider));
        foreach (string building in new[] { "Generator1", "Generator2", "Turret1" }) MissionScene.Configs.Prefab("Prefabs/Base/" + building, typeof(Animator), typeof(BoxCollider));
        MissionScene.Configs.Prefab("Prefabs/Base/EnemyCapsule", typeof(BaseBuildingEnemySpawner));
        MissionScene.Configs.Prefab("Prefabs/Objectives/ObjectiveBaseKillCount").AddComponent<ObjectiveBaseKillCount>().expCurve = AnimationCurve.Constant(0f, 100f, 0f);
    }

    // ---- the "BaseBuilding" scene ----

    static BaseScene Build()
    {
        var s = new BaseScene();
        var roots = new List<GameObject>();
        GameObject Root(string name) { var go = new GameObject(name); go.SetActive(false); roots.Add(go); return go; }

        Root("BackButton").AddComponent<BaseBuildingBackButtonHandler>();
        GameObject cam = MissionScene.MainCamera(Root);
        GameObject canvas = Root("BaseCanvas");
        canvas.AddComponent<Canvas>();

        // The base's UI: currencies, the building list, the upgrade panels, the gems shop and a popup.
        GameObject controllerGo = Root("BaseController");
        var c = s.Controller = controllerGo.AddComponent<BaseController>();
        GameObject currencies = c.CurrenciesPanel = Child("Currencies", canvas);
        c.CoinsAmountText = Child("Coins", currencies).AddComponent<Text>();
        c.GemsAmountText = Child("Gems", currencies).AddComponent<Text>();
        c.PlayerLevelText = Child("PlayerLevel", currencies).AddComponent<Text>();
        GameObject crystals = Child("Crystals", currencies);
        crystals.AddComponent<BaseCurrencyEffectsHandler>();
        c.CrystalsAmountHandler = crystals.AddComponent<BaseBuildingMenuCrystalsAmountHandler>();
        s.CrystalsText = c.CrystalsAmountHandler.CrystalsAmount = Child("Amount", crystals).AddComponent<Text>();
        c.CrystalsAmountHandler.IconObject = Child("Icon", crystals);
        c.CrystalsAmountHandler.IconObject.AddComponent<Image>();

        GameObject list = Child("BuildingList", canvas);
        list.SetActive(false);
        s.BuildingList = c.BuildingListPanel = list.AddComponent<BaseBuildingBuildingScrollHandler>();
        s.BuildingList.BaseController = c;
        s.BuildingList.BuildingsScroll = Child("Scroll", list);
        s.BuildingList.BuildingsScroll.AddComponent<ScrollRect>();
        s.BuildingList.BuildingsContainer = Child("Container", s.BuildingList.BuildingsScroll);
        s.BuildingList.BuildingsContainerNoElementsText = Child("NoBuildings", list).AddComponent<Text>();
        GameObject element = GameObject.StandInPrefab("BuildingElement");
        BaseBuildingPanel elementPanel = Panel(element, true);
        elementPanel.BuildUpgradeButton.gameObject.AddComponent<CallsUp>().Method = "BuildPressed";
        elementPanel.InstantUpgradeButton.gameObject.AddComponent<CallsUp>().Method = "InstantUpgradePressed";
        s.BuildingList.BuildingsContainerElementPrefab = element;

        s.UpgradePanel = c.UpgradePanel = Panel(Child("UpgradePanel", canvas), false);
        s.UpgradePanel.BuildUpgradeButton.onClick.AddListener(s.UpgradePanel.UpgradePressed);
        s.UpgradePanel.InstantUpgradeButton.onClick.AddListener(s.UpgradePanel.InstantUpgradePressed);
        s.InProgressPanel = c.UpgradeInProgressPanel = Panel(Child("UpgradeInProgressPanel", canvas), false);
        s.InProgressPanel.InstantUpgradeButton.onClick.AddListener(s.InProgressPanel.InstantUpgradePressed);

        s.GemsShop = c.GemsShopPanel = Child("GemsShop", canvas);
        s.GemsShop.SetActive(false);
        Ui<BaseShpPanelSnapHandler>("Snap", s.GemsShop.transform, h =>
        {
            h.BaseController = c;
            h.scrollRect = h.gameObject.AddComponent<ScrollRect>();
            h.BlackBackgroundClickable = Child("Background", h.gameObject);
            h.BlackBackgroundClickable.AddComponent<Image>();
            h.contentPanel = Widget<RectTransform>(h, "Content");
            h.CrystalsFirstElement = Widget<RectTransform>(h.contentPanel, "CrystalsFirst");
            h.GemsFirstElement = Widget<RectTransform>(h.contentPanel, "GemsFirst");
        });
        s.Popup = c.Popup = Ui<PopupHandler>("Popup", canvas.transform);
        s.Popup.gameObject.SetActive(false);

        // The tutorial's hint, shown until the first building is done.
        GameObject tutorial = Root("InGameTutorial");
        c.Tutorial = tutorial.AddComponent<BaseBuildingInGameTutorial>();
        c.Tutorial.Hint = Child("Hint", canvas);

        // The defence, fought as a mission: the player, the level and mission controllers, the results.
        GameObject player = Root("Player");
        s.AttackButton = MissionScene.BuildPlayer(player, canvas).GetComponent<PlayerShootingHandler>().attackButton;
        GameObject slots = Child("SkillSlots", canvas);
        MissionScene.AddPathfinder(Root);
        GameObject ground = Root("Ground");
        ground.layer = LayerMask.NameToLayer("TerrainPlane");
        var groundBox = ground.AddComponent<BoxCollider>();
        groundBox.size = new Vector3(200f, 1f, 200f);
        groundBox.center = new Vector3(50f, -0.5f, 50f);

        // Results and failure screens, hidden in the scene.
        GameObject resultsGo = Child("BaseResults", canvas);
        resultsGo.AddComponent<PlayMusic>().enabled = false;
        s.Results = Ui<BaseMissionResultsScreenHandler>(resultsGo, r =>
        {
            r.parentCanvas = canvas.GetComponent<Canvas>();
            r.victoryPanel = Child("VictoryPanel", resultsGo);
            r.victoryPanel.AddComponent<CanvasGroup>();
            r.victoryPanel.AddComponent<Button>();
            Child("Particles", r.victoryPanel).AddComponent<ParticleSystem>();
            r.ObjectsToHide = new List<GameObject> { s.AttackButton.gameObject };
            GameObject failure = Child("Failure", resultsGo);
            failure.SetActive(false);
            s.Failure = r.BaseAttackFailureScreen = Ui<BaseBuildingFailureScreenHandler>(failure, f => { });
        });
        resultsGo.SetActive(false);

        GameObject levelGo = Root("LevelController");
        var level = levelGo.AddComponent<BaseBuildingLevelController>();
        level.BaseMissionResultsScreen = s.Results;
        // The level's own spawner sends no waves: the enemies come in the attack's capsules.
        levelGo.AddComponent<EnemySpawner>().numberOfWaves = 0;
        CameraFollow follow = MissionScene.BuildLevel(level, player, canvas, slots, cam);

        var mission = MissionScene.BuildMission<BaseBuildingMissionController>(Root, canvas);
        Ui<BaseBuildingObjectivesTracker>(mission.ObjectivesTracker, t =>
        {
            t.TemplateDisplay = Ui<ObjectiveDisplay>("Template", t.transform).gameObject;
            t.MandatoryObjectivesHeader = Ui<ObjectiveDisplay>("MandatoryHeader", t.transform);
            t.OptionalObjectivesHeader = Ui<ObjectiveDisplay>("OptionalHeader", t.transform);
        });

        MissionScene.Beacon(Root, level, follow);

        foreach (GameObject root in roots) root.SetActive(true);
        return s;
    }

    // A building panel (the list's element prefab, or a panel of the scene) with its texts, images and
    // buttons.
    static BaseBuildingPanel Panel(GameObject go, bool asset)
    {
        GameObject Make(string name, GameObject parent) { var g = asset ? GameObject.StandInPrefab(name) : new GameObject(name); g.transform.SetParent(parent.transform, false); return g; }
        if (!asset) go.SetActive(false);
        var p = go.AddComponent<BaseBuildingPanel>();
        foreach (FieldInfo f in typeof(BaseBuildingPanel).GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            if (f.FieldType == typeof(GameObject[])) f.SetValue(p, new[] { Make(f.Name + "0", go), Make(f.Name + "1", go) });
            else if (f.FieldType == typeof(GameObject)) f.SetValue(p, Make(f.Name, go));
            else if (typeof(Component).IsAssignableFrom(f.FieldType))
            {
                GameObject child = Make(f.Name, go);
                if (f.FieldType == typeof(Button)) Make("Label", child).AddComponent<Text>();
                f.SetValue(p, child.AddComponent(f.FieldType));
            }
        }
        p.TutorialCover = null;
        p.FakeButton = null;
        return p;
    }
}

// The prefab's onClick entry on a button of a panel that Instantiate copies: each copy calls the method
// on its own panel (Unity remaps such persistent listeners to the copy).
public class CallsUp : MonoBehaviour
{
    public string Method;

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(() => SendMessageUpwards(Method));
    }
}
