// A boss fight: MissionScene's "Game" scene and configs, with what a boss level adds as the scene file,
// the Campaign asset and the prefabs would hold them (not written, so this builds them): the first
// system's last planet (BossLevel) is a boss mission whose authored fight is the one a test passes in;
// the boss is a jungle gorilla; the HUD shows the star goals, and the boss results screen shows the
// stars with its star counter. BossScene.Current holds the objects tests act on.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static MissionScene;

public class BossScene
{
    public const int BossLevel = 2;
    public const int BossSystem = 0;
    public const int BossCoins = 10;
    public const string BossPrefab = "Prefabs/Enemies/JungleGorilla";

    public static BossScene Current;

    public MissionScene Mission;
    public StarConditionsIngameHandler StarGoals;
    public BossResultsScreenHandler Results;
    public StarCounterHandler StarCounter;

    /// <summary>The game started with the boss level's configs; the campaign's first system fights fight.</summary>
    public static void StartGame(BossFightConfig fight)
    {
        Current = null;
        MissionScene.StartGame();
        Configs(GameData.Instance, fight);
        // The galaxy map the player comes from: once "Game" is loaded GalaxyManager.Instance still names
        // the map's manager, as in Unity (the results' star counter reads its star requirement).
        var map = new GameObject("GalaxyManager");
        map.AddComponent<GalaxyManager>();
        UnityEngine.Object.DestroyImmediate(map);
        // Subscribed after MissionScene's own handler, so its scene is built first.
        SceneManager.activeSceneChanged += (previous, scene) => { if (scene.name == "Game") Current = Build(MissionScene.Current); };
    }

    /// <summary>Starts the game and plays the boss level, the system's other planets won, as the galaxy map's Play does.</summary>
    public static BossScene Play(BossFightConfig fight)
    {
        StartGame(fight);
        GameData.Instance.setCompletedLevels(BossLevel);
        MissionScene.PlayLevel(BossLevel);
        return Current;
    }

    public static GameObject Boss()
    {
        BossEnemyHandler boss = UnityEngine.Object.FindObjectOfType<BossEnemyHandler>();
        return boss ? boss.gameObject : null;
    }

    // ---- the Campaign asset's fight ----

    public static BossFightConfig Fight(BossActionContainer[] actions, params StarConditionScript[] starConditions)
    {
        var fight = ScriptableObject.CreateInstance<BossFightConfig>();
        fight.name = "JungleBoss";
        fight.EnemyType = EnemyIds.ENEMY_JUNGLE_TANK;
        fight.ActionContainers = actions.ToList();
        fight.starConditions = starConditions;
        return fight;
    }

    public static BossActionContainer Action(BossAction action, float frequency, params ActionCondition[] conditions)
    {
        return new BossActionContainer { BossAction = action, Frequency = frequency, ActionConditions = conditions.ToList() };
    }

    /// <summary>A boss action, action condition or star condition asset with its inspector fields.</summary>
    public static T Asset<T>(Action<T> fill = null) where T : ScriptableObject
    {
        var asset = ScriptableObject.CreateInstance<T>();
        asset.name = typeof(T).Name;
        fill?.Invoke(asset);
        return asset;
    }

    // ---- the scene ----

    static BossScene Build(MissionScene mission)
    {
        var s = new BossScene { Mission = mission };
        GameObject canvas = mission.Results.transform.parent.gameObject;
        mission.Mission.BossHealthBar = Child("Fill", mission.Mission.BossHealthUI).AddComponent<Image>();

        // The star goals in the HUD
        GameObject goals = Child("StarConditions", canvas);
        s.StarGoals = goals.AddComponent<StarConditionsIngameHandler>();
        s.StarGoals.starConditionsPanel = goals;
        for (int i = 0; i < s.StarGoals.starConditionRows.Length; i++)
        {
            GameObject row = Child("Row" + i, goals);
            s.StarGoals.starConditionRows[i] = new StarConditionsIngameHandler.StarConditionRow
            {
                rowContainer = row,
                description = Child("Description", row).AddComponent<Text>(),
                Star = Child("Star", row).AddComponent<Image>(),
                Progress = Child("Progress", row).AddComponent<Image>(),
                Color = Child("Dot", row).AddComponent<Image>(),
            };
            s.StarGoals.starConditionRows[i].Star.gameObject.SetActive(false);
        }

        // The boss results screen: flag 0 is styled inactive, flag 1 active, as the handler reads them.
        GameObject screen = mission.Results.bossSuccessScreen;
        s.Results = screen.AddComponent<BossResultsScreenHandler>();
        for (int i = 0; i < s.Results.starContainers.Length; i++)
        {
            GameObject flag = Child("Flag" + i, screen);
            s.Results.starContainers[i] = new BossResultsScreenHandler.StarContainer
            {
                flagImage = flag.AddComponent<Image>(),
                flagCenterImage = Child("Center", flag).AddComponent<Image>(),
                starIconSuccess = Child("StarSuccess", flag).AddComponent<Image>(),
                starIconFail = Child("StarFail", flag).AddComponent<Image>(),
                description = Child("Description", flag).AddComponent<Text>(),
            };
            bool active = i == 1;
            s.Results.starContainers[i].flagImage.color = active ? Color.yellow : Color.gray;
            s.Results.starContainers[i].flagCenterImage.color = active ? Color.white : Color.black;
            s.Results.starContainers[i].description.color = active ? Color.white : Color.gray;
        }
        s.Results.replayButton = Child("ReplayButton", screen);
        s.Results.totalGems = Child("TotalGems", screen).AddComponent<Text>();
        GameObject counter = Child("StarCounter", screen);
        s.StarCounter = counter.AddComponent<StarCounterHandler>();
        s.StarCounter.ParentObject = counter;
        s.StarCounter.starCounterText = Child("Count", counter).AddComponent<Text>();
        s.StarCounter.fillBar = Child("Fill", counter).AddComponent<Image>();
        s.StarCounter.proceedToPlanetText = Child("ProceedToPlanet", counter).AddComponent<Text>();
        return s;
    }

    // ---- the configs a boss level adds ----

    static void Configs(GameData data, BossFightConfig fight)
    {
        data.bossCoinsAmountCurve = AnimationCurve.Constant(0f, 100f, BossCoins);

        var enemies = UnityEngine.Object.FindObjectOfType<EnemyConfig>();
        enemies.specs = enemies.specs.Concat(new[] { Gorilla() }).ToArray();
        var pools = UnityEngine.Object.FindObjectOfType<PoolConfig>();
        pools.specs = pools.specs.Concat(new[] { BossBullet(), MissionScene.Configs.Pool(PoolIds.POOLED_SCALEABLE_EXPLOSION, "Effects/Particles/ScaleableExplosion", 30, typeof(ParticleSystem)) }).ToArray();
        GameObject gem = MissionScene.Configs.Prefab("Prefabs/3dgem", typeof(CapsuleCollider), typeof(Rigidbody));
        var gemHandler = gem.AddComponent<CollectibleHandler>();
        gemHandler.currencyType = GameCurrency.GEMS;
        gemHandler.currencyAmount = 1;

        // The boss objective; the first system's last planet is its boss mission.
        GameObject objective = GameObject.StandInPrefab("ObjectiveKillBoss");
        var killBoss = objective.AddComponent<ObjectiveKillBoss>();
        killBoss.ObjectiveName = "OBJECTIVE_KILL_BOSS";
        killBoss.objectiveExp = 200;
        killBoss.expCurve = AnimationCurve.Constant(0f, 100f, 0f);
        Campaign campaign = data.campaign;
        campaign.BossObjective = objective;
        campaign.Missions[BossLevel].Objectives = new List<Objective> { new Objective { MainPrefab = objective } };
        campaign.BossFights = new List<BossFightConfig> { fight };
    }

    // A jungle gorilla: an enemy of the planet whose AI derives from AIHandler.
    static EnemySpecs Gorilla()
    {
        GameObject prefab = MissionScene.Configs.Prefab(BossPrefab);
        prefab.layer = LayerMask.NameToLayer("Enemy");
        var box = prefab.AddComponent<BoxCollider>();
        box.size = new Vector3(1f, 2f, 1f);
        box.center = new Vector3(0f, 1f, 0f);
        prefab.AddComponent<Rigidbody>();
        var health = prefab.AddComponent<HealthHandler>();
        health.type = HealthType.TYPE_HOSTILE;
        health.maxHealth = 200;
        prefab.AddComponent<Animator>();
        var ai = prefab.AddComponent<GorillaAI>();
        ai.enemyId = EnemyIds.ENEMY_JUNGLE_TANK;
        ai.isAnimationControllerActive = true;
        ai.spawnEffect = PoolIds.POOLED_UNNASSIGNED;
        foreach (string bone in new[] { "Body", "Spine4", "PistolEnd_L", "PistolEnd_R" }) MissionScene.Configs.Part(bone, prefab, new Vector3(0f, 1f, 0.5f));
        prefab.transform.Find("Body").gameObject.AddComponent<SkinnedMeshRenderer>();
        return new EnemySpecs
        {
            id = EnemyIds.ENEMY_JUNGLE_TANK, name = "Jungle gorilla", planet = PlanetIds.PLANET_JUNGLE, type = EnemyType.ENEMY_TYPE_TANK,
            weight = 0f, xp = 50, expCurve = AnimationCurve.Constant(0f, 100f, 0f), resourcePath = BossPrefab, poolSize = 1,
        };
    }

    static PoolSpecs BossBullet()
    {
        PoolSpecs specs = MissionScene.Configs.Pool(PoolIds.POOLED_BOSS_DESERT_BULLET, "Prefabs/Bullets/BossBullet", 30, typeof(Rigidbody), typeof(LinearMovementHandler), typeof(BulletHandler));
        GameObject bullet = Resources.Load<GameObject>(specs.resourcePath);
        bullet.GetComponent<BulletHandler>().type = HealthType.TYPE_HOSTILE;
        bullet.GetComponent<Rigidbody>().isKinematic = true;
        var collider = bullet.AddComponent<SphereCollider>();
        collider.radius = 0.3f;
        collider.isTrigger = true;
        return specs;
    }
}
