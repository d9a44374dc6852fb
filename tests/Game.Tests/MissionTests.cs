/*
 * Each test starts a game with MissionScene.StartGame, sets the campaign progress in
 * GameData.Instance, loads a level with MissionScene.PlayLevel and then advances the engine frame
 * by frame with Engine.Run or Engine.RunUntil while checking what the scene's screens and the
 * saved data show. A test that calls Engine.Reset and StartGame again reads back what the first
 * run saved, because the persistent data directory set up by the base class stays the same for the
 * whole test. RobotsFromAirDrop and EnemyHitAt reset the engine themselves, so one test can call
 * each of them twice. Every test ends by checking that the engine recorded no exceptions.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static MissionScene.Configs;

// A mission, a skill used from its slot and difficulty, played in the "Game" scene
// that MissionScene builds, from the galaxy map's hand-off.
public class MissionTests : GameTest
{
    /// <summary>
    /// Returns the scene of the level just loaded, with the given number of levels already marked
    /// as completed.
    /// </summary>
    static MissionScene PlayWithCompleted(int completedLevels, int level)
    {
        // GameData.Instance is used only after StartGame, and the progress is set before PlayLevel
        // so that the level loads with it.
        MissionScene.StartGame();
        // Enemies come once a first mission has been won.
        GameData.Instance.setCompletedLevels(completedLevels);
        MissionScene.PlayLevel(level);
        return MissionScene.Current;
    }

    /// <summary>
    /// Only a pointer-down is sent and no pointer-up ever follows, so the button stays held for the
    /// rest of the test.
    /// </summary>
    static void HoldAttack(MissionScene scene)
    {
        scene.AttackButton.OnPointerDown(new PointerEventData(null));
    }

    [Fact]
    public void KillingTheEnemiesCompletesTheMissionAndItsResultsCreditCoinsAndXpThatAreSaved()
    {
        MissionScene scene = PlayWithCompleted(1, 1);
        // The objectives list's row of the mission's one objective (the headers have no name).
        ObjectiveDisplay row = scene.Objectives.GetComponentsInChildren<ObjectiveDisplay>().Single(r => r.NameText != null);
        // The row reads "Kill N enemies", where N is MissionScene.KillsToWin.
        Assert.Equal("Kill " + MissionScene.KillsToWin + " enemies", row.NameText.text);
        Assert.Equal("0%", row.ProgressText.text);
        HoldAttack(scene);

        // RunUntil gives up after 1200 frames, so a mission that never ends fails here and does
        // not hang the test.
        Assert.True(Engine.RunUntil(() => scene.Results.successScreen.activeSelf, 1200));
        Assert.True(row.FinishedMark.activeSelf);
        int coins = GameData.Instance.getCoins();
        // The coin column's total is waited for rather than read at once, and it has to match the
        // coins the player now holds.
        Assert.True(Engine.RunUntil(() => scene.Results.resultCols[1].totalText.text == "+" + coins, 120));
        Assert.Equal(MissionScene.KillsToWin, GameData.Instance.getSessionKillCount());
        Assert.True(coins > 0);
        Assert.Equal(GameData.Instance.getSessionMandatoryObjectivesCoins(), coins);
        // XP is the objective's XP plus one EnemyXp for each kill.
        Assert.Equal(MissionScene.ObjectiveXp + MissionScene.KillsToWin * MissionScene.EnemyXp, GameData.Instance.getPlayerXp());
        Assert.Equal(1, GameData.Instance.getHighestCompletedLevel());
        Assert.Empty(Engine.Exceptions);

        // After the reset only saved data remains, so the three values below show that the results
        // were written to disk.
        Engine.Reset();
        MissionScene.StartGame();
        Assert.Equal(coins, GameData.Instance.getCoins());
        Assert.Equal(MissionScene.ObjectiveXp + MissionScene.KillsToWin * MissionScene.EnemyXp, GameData.Instance.getPlayerXp());
        Assert.Equal(1, GameData.Instance.getHighestCompletedLevel());
    }

    [Fact]
    public void DeathShowsTheFailureScreenWithNothingCreditedAndARetryPlaysTheMissionAgain()
    {
        MissionScene scene = PlayWithCompleted(1, 1);

        // The player does not fire: the enemies close in and kill them.
        Assert.True(Engine.RunUntil(() => scene.Failure.gameObject.activeInHierarchy, 1200));
        Assert.False(scene.Results.successScreen.activeSelf);
        Assert.Equal(0, GameData.Instance.getHighestCompletedLevel());
        Assert.Equal(0, GameData.Instance.getCoins());
        Assert.Equal(1, GameData.Instance.getTotalDeaths());

        // A retry loads a new MissionScene, so the wait below watches for Current to change and
        // for the new level to have a player.
        scene.Failure.retryMission();
        Assert.True(Engine.RunUntil(() => MissionScene.Current != scene && MissionScene.Current.Level.getPlayers().Count > 0, 900));
        MissionScene retry = MissionScene.Current;
        Assert.Equal("OBJECTIVE_KILL_X_ENEMIES", retry.Mission.getCurrentObjectiveName());
        Assert.Equal(0f, retry.Mission.getCurrentObjectiveProgress());

        HoldAttack(retry);
        Assert.True(Engine.RunUntil(() => retry.Results.successScreen.activeSelf, 1200));
        Assert.Equal(1, GameData.Instance.getHighestCompletedLevel());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ADeadPlayerIsRevivedForGemsOrOnceForAVideoAndTheMissionGoesOn()
    {
        MissionScene.StartGame();
        GameData.Instance.setCompletedLevels(1);
        // The AdvertisementManager is in place before the level loads, and both video revives
        // below run with it present.
        new GameObject("AdvertisementManager").AddComponent<AdvertisementManager>();
        MissionScene.PlayLevel(1);
        MissionScene scene = MissionScene.Current;
        FailureScreenHandler failure = scene.Failure;
        HealthHandler health = scene.Player.GetComponent<HealthHandler>();
        Assert.True(Engine.RunUntil(() => failure.gameObject.activeInHierarchy, 1200));

        // Too few gems: nothing is spent and the player stays dead.
        GameData.Instance.addGems(failure.GemsForRevive - 1, "Test", false);
        // One gem short of GemsForRevive: the check below shows that no gems were taken.
        failure.reviveForHC();
        Assert.Equal(failure.GemsForRevive - 1, GameData.Instance.getGems());
        Assert.True(failure.gameObject.activeInHierarchy);

        failure.reviveForVideo();
        // Two frames are enough for the revive to hide the failure screen and bring the player
        // back at full health.
        Engine.Run(2);
        Assert.False(failure.gameObject.activeInHierarchy);
        Assert.True(scene.Player.activeSelf);
        Assert.Equal(health.getMaxHealth(), health.getHealth());

        // The enemies fight on and kill the player again: the video revive is spent, the gems revive.
        Assert.True(Engine.RunUntil(() => failure.gameObject.activeInHierarchy, 1200));
        // A second video revive in the same mission does nothing, and the failure screen stays up.
        failure.reviveForVideo();
        Engine.Run(2);
        Assert.True(failure.gameObject.activeInHierarchy);
        // One more gem brings the balance to exactly GemsForRevive, so the paid revive spends it
        // all and leaves 0.
        GameData.Instance.addGems(1, "Test", false);
        failure.reviveForHC();
        Assert.Equal(0, GameData.Instance.getGems());
        Assert.False(failure.gameObject.activeInHierarchy);
        Assert.True(scene.Level.gameRunning);
        Assert.Equal(health.getMaxHealth(), health.getHealth());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PausingFreezesTheFightUntilResumedAndExitingLeavesForTheMenu()
    {
        MissionScene scene = PlayWithCompleted(1, 1);
        HealthHandler health = scene.Player.GetComponent<HealthHandler>();
        // Waits for the first hit so the pause is tested while the player's health is actually
        // falling.
        Assert.True(Engine.RunUntil(() => health.getHealth() < health.getMaxHealth(), 600));

        scene.Pause.togglePause();
        float paused = health.getHealth();
        // 150 frames with no loss of health show that the enemies' attacks are frozen.
        Engine.Run(150);
        Assert.True(scene.Pause.gameObject.activeSelf);
        Assert.Equal(paused, health.getHealth());

        scene.Pause.togglePause();
        // After resuming, health has to fall below the paused value within 300 frames.
        Assert.True(Engine.RunUntil(() => health.getHealth() < paused, 300));
        Assert.False(scene.Pause.gameObject.activeSelf);

        // Exit is called from the paused state, and the check below shows that leaving for the
        // menu puts Time.timeScale back to 1.
        scene.Pause.togglePause();
        scene.Pause.exitGame();
        Assert.True(Engine.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainMenu", 600));
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Engine.Exceptions);
    }

    // The air drop objective's prefab: a capture circle; once captured a pod lands and three helper robots come out.
    static GameObject AirDropPrefab()
    {
        // The robot gets a collider, a rigidbody, friendly health, chasing and a melee weapon, so
        // it can fight next to the player.
        GameObject robot = GameObject.StandInPrefab("RoboBuddy");
        robot.AddComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
        robot.AddComponent<Rigidbody>();
        var robotHealth = robot.AddComponent<HealthHandler>();
        robotHealth.type = HealthType.TYPE_FRIENDLY;
        robotHealth.maxHealth = 100;
        robot.AddComponent<TargetChaseHandler>().speed = 3f;
        robot.AddComponent<AttackHandler>().weaponId = WeaponIds.WEAPON_NPC_SPIDER_MELEE;
        robot.AddComponent<RobotFriendController>().commentDeltaTime = -1f;

        GameObject prefab = GameObject.StandInPrefab("ObjectiveActivateAirDrop");
        // The trigger's radius of 4 matches the circle's Radius of 4, so the circle drawn is the
        // area that captures.
        prefab.AddComponent<CapsuleCollider>().radius = 4f;
        var text = prefab.AddComponent<IngameTextHandler>();
        text.textBase = Part("TextBase", prefab).transform;
        text.text = Part("Text", text.textBase.gameObject).AddComponent<Text>();
        GameObject circle = Part("Circle", prefab);
        circle.AddComponent<LineRenderer>();
        circle.AddComponent<ObjectiveCircle>().Radius = 4f;
        var drop = prefab.AddComponent<ObjectiveActivateAirDrop>();
        drop.NameText = "OBJECTIVE_AIR_DROP";
        drop.collectTime = 1f;
        // The constant curve of 0 from 0 to 100 means the drop gives no XP at any level.
        drop.ExpCurve = AnimationCurve.Constant(0f, 100f, 0f);
        drop.ProgressBar = Part("ProgressBar", prefab);
        drop.ProgressFill = Part("Fill", drop.ProgressBar).AddComponent<Image>();
        drop.EscapePod = Part("EscapePod", prefab);
        // The pod starts hidden and appears only once the circle has been captured.
        drop.EscapePod.SetActive(false);
        drop.Doors = new GameObject[0];
        drop.RoboBuddy = robot;
        drop.SpawnEffect = GameObject.StandInPrefab("SpawnEffect");
        drop.ExplosionEffect = GameObject.StandInPrefab("Explosion");
        return prefab;
    }

    // The robots an air drop brings in a new player's first mission, with or without rocks around most of it.
    static int RobotsFromAirDrop(bool rocks)
    {
        // The reset gives each call its own fresh game, so the test can call this helper twice.
        Engine.Reset();
        MissionScene.StartGame();
        // The first mission's first objective is replaced before PlayLevel(0), so the level is
        // built with the air drop.
        GameData.Instance.campaign.Missions[0].Objectives[0].MainPrefab = AirDropPrefab();
        MissionScene.PlayLevel(0);
        var drop = UnityEngine.Object.FindObjectOfType<ObjectiveActivateAirDrop>();
        if (rocks)
        {
            // Only six of the points around it where a robot can land stay clear.
            var box = new GameObject("Rocks").AddComponent<BoxCollider>();
            // The box spans x from -1 to 22, y from 0 to 2 and z from -1 to 18.5, half its size on
            // each side of the centre.
            box.center = new Vector3(10.5f, 1f, 8.75f);
            box.size = new Vector3(23f, 2f, 19.5f);
        }
        // The player walks into the circle.
        MissionScene.Current.Player.GetComponent<MovementHandler>().setTarget(drop.transform.position);
        Assert.True(Engine.RunUntil(() => drop.IsFinished(), 300));
        // The 120 frames after the capture give the pod time to land and the robots time to appear
        // before they are counted.
        Engine.Run(120);
        Assert.Empty(Engine.Exceptions);
        return UnityEngine.Object.FindObjectsOfType<RobotFriendController>().Length;
    }

    [Fact]
    public void AnAirDropLandsItsRobotsOnlyWhereAllOfThemHaveRoom()
    {
        Assert.Equal(3, RobotsFromAirDrop(rocks: false));
        // Six clear landing points are not enough for three robots to land, so none come at all.
        Assert.Equal(0, RobotsFromAirDrop(rocks: true));
    }

    [Fact]
    public void TheHealthPackUsedFromItsSlotHealsAndTheSlotWaitsForItsCooldown()
    {
        MissionScene.StartGame();
        // Only slot 0 is given a skill, which is why slot 2 is expected to stay hidden.
        GameData.Instance.setActiveSkill(0, SkillIds.PLAYER_SKILL_HEALTH_PACK);
        // A new player's first mission: no enemies come.
        MissionScene.PlayLevel(0);
        MissionScene scene = MissionScene.Current;
        SkillSlot slot = scene.SkillSlots[0];
        Button button = slot.GetComponent<Button>();
        HealthHandler health = scene.Player.GetComponent<HealthHandler>();
        Assert.True(slot.gameObject.activeSelf);
        Assert.False(scene.SkillSlots[2].gameObject.activeSelf);
        // The 70 damage leaves 30 of the 100 maximum, and half the maximum healed gives 30 + 50 =
        // 80.
        health.getHit(Vector3.zero, 70f, DamageType.TYPE_DEFAULT);

        MenuScene.Tap(button);
        Engine.Run(90);
        // Half the maximum health, healed over the pack's healing time.
        Assert.Equal(80f, health.getHealth(), 2);
        Assert.True(slot.cooldownBase.activeSelf);
        Assert.Equal(1, GameData.Instance.getItemUsed(0));

        // A tap during the cooldown neither heals nor counts as a use.
        MenuScene.Tap(button);
        Engine.Run(90);
        Assert.Equal(80f, health.getHealth(), 2);
        Assert.Equal(1, GameData.Instance.getItemUsed(0));

        Assert.True(Engine.RunUntil(() => !slot.cooldownBase.activeSelf, 300));
        MenuScene.Tap(button);
        Engine.Run(90);
        // 80 + 50 would be 130, but health stops at its maximum of 100.
        Assert.Equal(100f, health.getHealth(), 2);
        Assert.Equal(2, GameData.Instance.getItemUsed(0));
        Assert.Empty(Engine.Exceptions);
    }

    // One enemy hit on the player in a mission of the given level.
    static float EnemyHitAt(int level)
    {
        Engine.Reset();
        // With `level` levels completed and that same level played, the mission is the one right
        // after the player's progress.
        HealthHandler health = PlayWithCompleted(level, level).Player.GetComponent<HealthHandler>();
        float before = health.getHealth();
        float hit = 0f;
        // Each frame stores how much health fell since the last frame, and the wait stops at the
        // first fall, which is the size of one hit.
        Engine.RunUntil(() =>
        {
            float drop = before - health.getHealth();
            before = health.getHealth();
            hit = drop;
            return drop > 0f;
        }, 900);
        Assert.Empty(Engine.Exceptions);
        return hit;
    }

    [Fact]
    public void EnemiesHitHarderAsTheCampaignProgresses()
    {
        // Level 1 is the second mission and level 5 the sixth, each played right after the
        // missions before it.
        float second = EnemyHitAt(1);
        float sixth = EnemyHitAt(5);

        Assert.True(second > MissionScene.EnemyHit);
        Assert.True(sixth > second);
        // GameData.Instance still holds the sixth mission's game here, so the hit is EnemyHit
        // times that game's multiplier.
        Assert.Equal(MissionScene.EnemyHit * GameData.Instance.getDamageDifficultyMultiplier(), sixth, 3);
    }

    [Fact]
    public void PerformanceIsRecordedInLaterGalaxySectorsAndAStrongSectorRaisesTheDamageByAtMostHalfTheCurve()
    {
        MissionScene.StartGame();
        GameData.Instance.setCompletedLevels(6);
        // Level 6 opens the galaxy's second sector: its third system, after two finished ones.
        DifficultyData difficulty = GameData.Instance.GetDifficultyData();
        // Index 2 marks the third system of the sector, after two that are already finished.
        difficulty.CurrentSectorIndex = 2;
        MissionScene.PlayLevel(6);
        MissionScene scene = MissionScene.Current;
        HoldAttack(scene);
        Assert.True(Engine.RunUntil(() => scene.Results.successScreen.activeSelf, 1200));

        // The single win counts as one attempt, and its performance is the lowest health
        // percentage the player reached.
        Assert.Equal(1, difficulty.CurrentSectorMissionAttempts);
        Assert.Equal(GameData.Instance.getLowestHealthPercentage(), difficulty.CurrentSectorAveragePerformance);
        Assert.True(difficulty.CurrentSectorAveragePerformance > GameData.Instance.GetDifficultyManager().PlayerTargetPerformanceMax);

        float usual = GameData.Instance.getDamageDifficultyMultiplier();
        // The system's boss fight ends the sector of the difficulty tracker.
        difficulty.RegisterSectorFinished();
        Assert.Equal(1, difficulty.AmountOfGoodSectors);
        // A good sector raises the part of the multiplier above 1 by half: for example, 1.2
        // becomes (0.2 × 1.5) + 1 = 1.3.
        Assert.Equal((usual - 1f) * 1.5f + 1f, GameData.Instance.getDamageDifficultyMultiplier(), 4);

        // A weak sector next cancels it out.
        difficulty.RegisterPlayerPerformance(0.1f);
        difficulty.RegisterSectorFinished();
        Assert.Equal(usual, GameData.Instance.getDamageDifficultyMultiplier(), 4);
        Assert.Empty(Engine.Exceptions);
    }
}
