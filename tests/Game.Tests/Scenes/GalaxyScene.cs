// The galaxy map's part of the MainMenu scene, as its scene file would hold it, and the configs that the
// first scene's GameData holds (GalaxyConfig, Campaign, EnemyConfig) with the prefabs they name.
// Galaxy: sector 0 and sector 1 of two systems of three planets each (levels 0-2, 3-5 | 6-8, 9-11); the
// last planet of a system is its boss and the last system of a sector holds the ultra boss. Later sectors
// are generated.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tests reach the galaxy map through these handlers. SetConfigs fills GameData with the galaxy,
/// campaign and enemy configs and registers the art loaded by path. Create builds the map's objects
/// and UI, which read those configs once they become active.
/// </summary>
public class GalaxyScene
{
    public GalaxyManager Manager;
    public GalaxyUIHandler Ui;
    public Sector3DHandler Sectors;
    public ZoomButton ZoomButton;
    public StarCounterHandler LockedStars;
    public StarCounterHandler UnlockedStars;

    /// <summary>
    /// Indexed as [sector][system][planet]. Two sectors of two systems of three planets make twelve
    /// planets, the same count as the twelve Missions built below. The loop at ConstantSectors
    /// copies this nesting in order, so an index here is the same index in the galaxy config.
    /// </summary>
    static readonly PlanetIds[][][] Planets =
    {
        new[] { new[] { PlanetIds.PLANET_JUNGLE, PlanetIds.PLANET_JUNGLE, PlanetIds.PLANET_ICE },
                new[] { PlanetIds.PLANET_ICE, PlanetIds.PLANET_DESERT, PlanetIds.PLANET_DESERT } },
        new[] { new[] { PlanetIds.PLANET_JUNGLE, PlanetIds.PLANET_ICE, PlanetIds.PLANET_DESERT },
                new[] { PlanetIds.PLANET_ICE, PlanetIds.PLANET_DESERT, PlanetIds.PLANET_LAVA } },
    };
    /// <summary>
    /// Picked by system number modulo 4 when the fights are built. With two systems per sector, a
    /// sector's second system always gets ENEMY_ULTRA_BOSS. For example, system 0 gets JUNGLE_BOSS,
    /// 1 gets ULTRA_BOSS, 2 gets ICE_BOSS, 3 gets ULTRA_BOSS, and 4 wraps back to JUNGLE_BOSS.
    /// </summary>
    static readonly EnemyIds[] Bosses = { EnemyIds.ENEMY_JUNGLE_BOSS, EnemyIds.ENEMY_ULTRA_BOSS, EnemyIds.ENEMY_ICE_BOSS, EnemyIds.ENEMY_ULTRA_BOSS };

    /// <summary>
    /// Makes a named prefab object and adds each listed component type in order. With no types
    /// given, the object is bare.
    /// </summary>
    static GameObject Prefab(string name, params Type[] components)
    {
        var go = GameObject.StandInPrefab(name);
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    /// <summary>
    /// Passing false to SetParent keeps the object's local position, rotation and scale under the
    /// new parent instead of its world placement. This matters for UI children of the canvas.
    /// </summary>
    static GameObject Go(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Shorthand for a child object that carries one component. The component is returned so
    /// callers can fill its fields at once.
    /// </summary>
    static T Add<T>(string name, Transform parent) where T : Component
    {
        return Go(name, parent).AddComponent<T>();
    }

    // The configs the first scene's GameData holds in its inspector, and the art the galaxy loads by path.
    public static void SetConfigs()
    {
        // A new run of the game: the galaxy's statics (count caches, return-to-map flags) start again.
        foreach (var cache in new[] { "countCache", "levelNumberCache" })
        {
            // These caches are private statics, so reflection reaches them. If a name no longer
            // matches, GetField returns null and SetValue throws a NullReferenceException.
            var field = typeof(GalaxyConfig).GetField(cache, BindingFlags.NonPublic | BindingFlags.Static);
            // Puts in a new default-constructed instance of the field's own type, so counts cached
            // by an earlier test do not carry over. The type therefore needs a parameterless
            // constructor.
            field.SetValue(null, Activator.CreateInstance(field.FieldType));
        }
        // These statics outlive a scene. Left set, they would make a fresh map play the completion
        // animations of an earlier test.
        GalaxyManager.PerformAnimationAfterSystemComplete = false;
        GalaxyManager.PerformAnimationAfterPlanetComplete = false;
        GalaxyUIHandler.IsUILocked = false;

        var config = ScriptableObject.CreateInstance<GalaxyConfig>();
        config.GalaxyNameGenerator = ScriptableObject.CreateInstance<RandomNameGenerator>();
        config.SectorNames = new System.Collections.Generic.List<string> { "Orion", "Vega" };
        // One genre is made for every PlanetIds value, so any planet type a sector names finds
        // both its normal and high-poly prefab.
        config.PlanetGenres = Enum.GetValues(typeof(PlanetIds)).Cast<PlanetIds>().Select(p => new GalaxyConfig.PlanetGenre
        {
            PlanetType = p, PlanetPrefab = Prefab("Planet_" + p), HighPolyPrefab = Prefab("PlanetHighPoly_" + p)
        }).ToList();
        var star = Prefab("Star");
        // The only system genre shares its star prefab with every constant system built below.
        config.SystemGenres.Add(new GalaxyConfig.SystemGenre { SystemStarPrefab = star });
        config.NebulaGeners.Add("Textures/Nebula_1");
        config.IntSystemsPerSector = new IntRange { Min = 2, Max = 4 };
        config.RandomSectorColorPalette.Add(Color.magenta);
        // Each outer Planets array becomes one SectorInfo, each inner array one SectorSystemInfo,
        // and each planet type one PlanetInfo, all in Planets order.
        foreach (var sectorPlanets in Planets)
        {
            var sector = new SectorInfo { NebulaBackground = "Textures/Nebula_1", Color = Color.cyan };
            foreach (var systemPlanets in sectorPlanets)
            {
                var system = new SectorSystemInfo { SystemStarPrefab = star };
                system.Planets.AddRange(systemPlanets.Select(p => new PlanetInfo { PlanetType = p }));
                sector.Systems.Add(system);
            }
            config.ConstantSectors.Add(sector);
        }
        GameData.Instance.GalaxyConfigPrefab = config;

        var campaign = ScriptableObject.CreateInstance<Campaign>();
        campaign.BossObjective = Prefab("BossObjective");
        campaign.Missions = Enumerable.Range(0, 12).Select(level =>
        {
            var mission = ScriptableObject.CreateInstance<Mission>();
            // level % 3 == 2 picks the third planet of each system: levels 2, 5, 8 and 11. Each of
            // these gets one objective whose MainPrefab is the campaign's BossObjective. No
            // objective is added to the other levels here.
            if (level % 3 == 2) mission.Objectives.Add(new Objective { MainPrefab = campaign.BossObjective });
            return mission;
        }).ToList();
        // Authored fights for the constant systems and the first generated ones.
        campaign.BossFights = Enumerable.Range(0, 12).Select(system =>
        {
            // One fight is made per system index from 0 to 11. Its name carries the index, so
            // tests can tell which fight was chosen.
            var fight = ScriptableObject.CreateInstance<BossFightConfig>();
            fight.name = "BossFight" + system;
            fight.EnemyType = Bosses[system % Bosses.Length];
            return fight;
        }).ToList();
        // This fight is kept outside BossFights and always uses the ultra boss enemy type.
        campaign.EndlessUltraBossFight = ScriptableObject.CreateInstance<BossFightConfig>();
        campaign.EndlessUltraBossFight.EnemyType = EnemyIds.ENEMY_ULTRA_BOSS;
        GameData.Instance.campaign = campaign;

        // The enemy list with the boss holograms (child 0 is the hologram shown).
        var enemies = new GameObject("EnemyConfig");
        // The object stays inactive while EnemyConfig is added and its specs are filled. Unity
        // delays the component's Awake until SetActive(true) below, so Awake sees the full list.
        enemies.SetActive(false);
        enemies.AddComponent<EnemyConfig>().specs = Enum.GetValues(typeof(EnemyIds)).Cast<EnemyIds>().Select(id =>
        {
            // One spec is made per EnemyIds value. Each hologram prefab gets exactly one child,
            // the MeshRenderer object.
            var hologram = Prefab("Hologram_" + id);
            Prefab("Hologram", typeof(MeshRenderer)).transform.SetParent(hologram.transform);
            return new EnemySpecs { id = id, HologramIndicatorPrefab = hologram };
        }).ToArray();
        enemies.SetActive(true);

        // Registers prefabs under the Resources paths the galaxy loads, so a load of that path
        // returns them.
        Resources.StandInAdd("Models/galaxy/Prefabs/Galaxy_Map_Glow", Prefab("Galaxy_Map_Glow", typeof(MeshRenderer)));
        Resources.StandInAdd("Models/galaxy/Prefabs/Star_small", Prefab("Star_small"));
        foreach (var flag in new[] { "Complete_System_Indicator_Empty", "Complete_System_Indicator_Full" })
        {
            // Both indicator prefabs have the same shape: a SystemIndicator whose FlagImage is an
            // Image on a RectTransform child.
            var indicator = Prefab(flag, typeof(SystemIndicator));
            var flagImage = Prefab("FlagImage", typeof(RectTransform));
            flagImage.transform.SetParent(indicator.transform);
            indicator.GetComponent<SystemIndicator>().FlagImage = flagImage.AddComponent<Image>();
            Resources.StandInAdd("Models/galaxy/Prefabs/" + flag, indicator);
        }
    }

    // Builds the galaxy map (3D objects and its UI) in the active scene and lets it start.
    public static GalaxyScene Create()
    {
        // The world and the canvas start inactive, so no component's Awake or OnEnable runs until
        // every reference below is assigned. Activation at the end of Create then starts them all
        // with full wiring.
        var scene = new GalaxyScene();
        var world = new GameObject("Galaxy");
        world.SetActive(false);
        var canvasObject = new GameObject("GalaxyCanvas", typeof(RectTransform));
        canvasObject.SetActive(false);
        var canvas = canvasObject.AddComponent<Canvas>();
        var ui = canvasObject.transform;

        // First in the scene: its Start reads the stars the ultra boss needs, which the star counters show in theirs.
        scene.Manager = Add<GalaxyManager>("GalaxyManager", world.transform);
        var cameraObject = Go("Camera3D", world.transform);
        var camera = cameraObject.AddComponent<Camera>();
        var cameraLogic = cameraObject.AddComponent<CameraLogic>();
        Go("Camera_galaxy_bg", world.transform);
        // The canvas renders through the same camera that carries CameraLogic and is handed to the
        // sectors and the UI handler.
        canvas.worldCamera = camera;

        scene.Sectors = Add<Sector3DHandler>("Sector3D", world.transform);
        scene.Sectors.MainCamera = cameraLogic;
        scene.Sectors.SunCopyParent = Go("SunCopy", world.transform);

        var handler = scene.Ui = Go("GalaxyUI", ui, typeof(RectTransform)).AddComponent<GalaxyUIHandler>();
        handler.Camera3D = camera;
        handler.SectorNameText = Add<Text>("SectorName", ui);
        handler.SystemNameText = Add<Text>("SystemName", ui);
        handler.PlanetNameText = Add<Text>("PlanetName", ui);
        handler.PlanetScoreText = Add<Text>("PlanetScore", ui);
        handler.SectorInformation = Go("SectorInformation", ui);
        handler.PlanetInformation = Go("PlanetInformation", ui);
        handler.NeedMoreStarsPopup = Go("NeedMoreStarsPopup", ui);
        handler.MultiplayerMissionPanel = Go("MultiplayerMissionPanel", ui);

        var zoom = Go("ZoomButton", ui);
        scene.ZoomButton = zoom.AddComponent<ZoomButton>();
        scene.ZoomButton.ButtonObject = zoom.AddComponent<Button>();
        scene.ZoomButton.Lock = Add<Image>("Lock", zoom.transform);
        // Clicking the zoom button calls the handler's ZoomIntoPlanet. handler.ZoomButton refers
        // to the same object, so the handler can show or hide the button it listens to.
        scene.ZoomButton.ButtonObject.onClick.AddListener(handler.ZoomIntoPlanet);
        handler.ZoomButton = zoom;
        handler.PlayButton = Go("PlayButton", ui);
        // Each button's click is bound to a handler method, so a test that invokes onClick drives
        // the same path as a tap: Play to PlayPressed, Back to ZoomOutOfSystem, Planet to
        // SetActualPlanetWithScreenFade.
        handler.PlayButton.AddComponent<Button>().onClick.AddListener(handler.PlayPressed);
        handler.BackButton = Go("BackButton", ui);
        handler.BackButton.AddComponent<Button>().onClick.AddListener(handler.ZoomOutOfSystem);
        handler.PlanetButton = Go("PlanetButton", ui);
        handler.PlanetButton.AddComponent<Button>().onClick.AddListener(handler.SetActualPlanetWithScreenFade);

        var fade = Go("ScreenFade", ui);
        fade.AddComponent<Image>();
        handler.ScreenFade = fade.AddComponent<FadeInOut>();
        var fog = Go("FogOfWar", ui);
        handler.FogOfWarImage = fog.AddComponent<Image>();
        fog.AddComponent<FOWController>();
        fog.AddComponent<AudioSource>();

        var bossPanel = Go("BossPanel", ui);
        // Kept hidden until the handler shows it.
        bossPanel.SetActive(false);
        handler.bossPanel = bossPanel.AddComponent<BossStarConditionsPanelHandler>();
        handler.bossPanel.bossName = Add<Text>("BossName", bossPanel.transform);
        // Assigning index i requires starConditionRows to already hold at least three entries.
        // Each row's six elements are parented straight to the panel, so the panel ends up with
        // three siblings of each name.
        for (int i = 0; i < 3; i++)
        {
            var row = bossPanel.transform;
            handler.bossPanel.starConditionRows[i] = new BossStarConditionsPanelHandler.StarConditionRow
            {
                description = Add<Text>("Description", row), starIcon = Add<Image>("Star", row), ribbon = Add<Image>("Ribbon", row),
                ribbonEnd = Add<Image>("RibbonEnd", row), ribbonCor = Add<Image>("RibbonCor", row), ribbonHighlight = Add<Image>("Highlight", row)
            };
        }
        var ultraBossPanel = Go("UltraBossPanel", ui);
        ultraBossPanel.SetActive(false);
        handler.UltraBossPanel = ultraBossPanel.AddComponent<UltraBossRewardsPanelHandler>();
        // The chest panel sits in the 3D world rather than under the canvas.
        handler.UltraBossPanel.WeaponChest3DPanel = Go("WeaponChest3D", world.transform);
        handler.UltraBossPanel.ChestReward = Add<UltraBossRewardsPanelReward>("ChestReward", ultraBossPanel.transform);
        handler.UltraBossPanel.ChestReward.RewardText = Add<Text>("RewardText", ultraBossPanel.transform);

        var planets = Go("PlanetProgress", ui, typeof(RectTransform), typeof(HorizontalBrowser)).AddComponent<PlanetProgressIndicator>();
        planets.ContentPanel = Go("Content", planets.transform, typeof(RectTransform)).GetComponent<RectTransform>();
        planets.StandardElementPrefab = Marker("Mission");
        planets.BossElementPrefab = Marker("BossMission");
        planets.UltraBossElementPrefab = Marker("UltraBossMission");
        // The connector is a prefab that goes between markers; the layout keeps the markers at the
        // left.
        planets.ConnectorPrefab = Prefab("Connector", typeof(ProgressIndicatorElement)).GetComponent<ProgressIndicatorElement>();
        planets.BossReminder = Go("BossReminder", planets.transform).transform;
        // The reminder line stands right of the markers, which the layout keeps at the left.
        planets.BossReminder.localPosition = new Vector3(1000f, 0f, 0f);
        Add<ProgressIndicatorElement>("BossMarker", planets.BossReminder);
        Add<ProgressIndicatorElement>("UltraBossMarker", planets.BossReminder);
        planets.CompletedColor = Color.green;
        handler.PlanetProgressIndicator = planets;
        var sectors = Go("SectorProgress", ui, typeof(RectTransform), typeof(HorizontalBrowser)).AddComponent<SectorProgressIndicator>();
        sectors.ContentPanel = Go("Content", sectors.transform, typeof(RectTransform)).GetComponent<RectTransform>();
        // The sector bar reuses the planet bar's standard marker and connector prefabs, so both
        // bars use the same marker and connector prefabs.
        sectors.StandardElementPrefab = planets.StandardElementPrefab;
        sectors.ConnectorPrefab = planets.ConnectorPrefab;
        sectors.BossIndicatorLine = Go("BossLine", sectors.transform, typeof(RectTransform)).GetComponent<RectTransform>();
        handler.SectorProgressIndicator = sectors;

        // The star ribbons: locked (stars / stars needed) and unlocked (the planet to go to).
        var ribbons = Add<StarsRibbonsHandler>("StarsRibbons", ui);
        // The same builder makes both ribbons; only IsUnlockedCounter differs, false for the
        // locked ribbon and true for the unlocked one.
        scene.LockedStars = ribbons.LockedRibbonStarCounter = StarCounter("LockedRibbon", ribbons.transform, false);
        scene.UnlockedStars = ribbons.UnLockedRibbonStarCounter = StarCounter("UnlockedRibbon", ribbons.transform, true);

        scene.Manager.GalaxyUiHandler = handler;
        scene.Manager.Sector3DHandler = scene.Sectors;
        scene.Manager.LockerPrefab = Prefab("Locker");
        // Distinct keeps the first occurrence of each id, giving three objects in this order:
        // JUNGLE_BOSS, ULTRA_BOSS, ICE_BOSS. Each is tagged with its type through BossTypeHint.
        scene.Manager.bosses3D = Bosses.Distinct().Select(id =>
        {
            var boss = Go("Boss3D_" + id, world.transform);
            boss.AddComponent<BossTypeHint>().EnemyType = id;
            return boss;
        }).ToArray();

        var ultraBoss = Add<UltraBossGaalxyController>("UltraBoss", world.transform);
        ultraBoss.MainXeldarPrefab = Prefab("Xeldar", typeof(Animator));
        Add<CinemaStripes>("CinemaStripes", ui);
        Add<GalaxyWarp>("GalaxyWarp", world.transform);
        var background = Add<GalaxyMapBackgroundGenerator>("Background", world.transform);
        // The background generator's renderers and anchor points are assigned by field name
        // through ShopScene.SetField.
        ShopScene.SetField(background, "galaxyMapBackgroundRenderer", Add<MeshRenderer>("Nebula", world.transform));
        ShopScene.SetField(background, "galaxyMapSectorTravelRendererRight", Add<MeshRenderer>("TravelRight", world.transform));
        ShopScene.SetField(background, "galaxyMapSectorTravelRendererLeft", Add<MeshRenderer>("TravelLeft", world.transform));
        ShopScene.SetField(background, "decorativeObjectPositions", Go("DecorativePosition", world.transform).transform);
        ShopScene.SetField(background, "cameraGlowObjectPosition", Go("GlowPosition", world.transform).transform);

        // The world is activated before the canvas, so the GalaxyManager, placed first under it,
        // wakes before any UI handler.
        world.SetActive(true);
        canvasObject.SetActive(true);
        return scene;
    }

    // A progress marker prefab: its image and its label.
    static ProgressIndicatorElement Marker(string name)
    {
        // A progress marker carries its own Image in ImageReferences and a child Label whose Text
        // becomes CustomText.
        var marker = Prefab(name, typeof(RectTransform), typeof(ProgressIndicatorElement)).GetComponent<ProgressIndicatorElement>();
        marker.ImageReferences.Add(marker.gameObject.AddComponent<Image>());
        var label = Prefab("Label", typeof(RectTransform));
        label.transform.SetParent(marker.transform);
        marker.CustomText = label.AddComponent<Text>();
        return marker;
    }

    static StarCounterHandler StarCounter(string name, Transform parent, bool unlocked)
    {
        var counter = Add<StarCounterHandler>(name, parent);
        var ribbon = Go("Ribbon", counter.transform);
        counter.IsUnlockedCounter = unlocked;
        // ParentObject is the Ribbon child, not the counter's own object. The star text, proceed
        // text and fill bar all sit under that ribbon.
        counter.ParentObject = ribbon;
        counter.starCounterText = Add<Text>("Stars", ribbon.transform);
        counter.proceedToPlanetText = Add<Text>("ProceedToPlanet", ribbon.transform);
        counter.fillBar = Add<Image>("Fill", ribbon.transform);
        return counter;
    }

    public ProgressIndicatorElement[] MissionMarkers
    {
        // Returns a copy taken at call time, so markers the indicator rebuilds later do not appear
        // in an array that was already returned.
        get { return Ui.PlanetProgressIndicator.CurrentElements.ToArray(); }
    }
}
