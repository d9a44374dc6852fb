/*
 * Plays boss fights built by BossScene.Fight from weighted action containers and star-goal assets,
 * started either straight away with BossScene.Play or through MissionScene.PlayLevel after the
 * save has been prepared. The player is driven by WalkTo, which sets a tap-to-move target, and by
 * pointer events on the attack button. Engine.Run and Engine.RunUntil step frames, and RunUntil
 * fails the check once its frame limit passes. Each test then reads the HUD goal rows, the results
 * panel and GameData's saved stars, gems and coins, and finally asserts that the engine logged no
 * exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using Xunit;

// The boss fight of the first system, played in the "Game" scene that BossScene builds.
public class BossFightTests : GameTest
{
    /// <summary>
    /// The system index under which GameData.isStarObtained and setStar keep this boss's three
    /// stars.
    /// </summary>
    const int Boss = BossScene.BossSystem;

    // The boss shoots a spread of bullets, then a triangle of bullets, at the player.
    static BossActionContainer[] Shooting(float bulletDamage = 1f)
    {
        // bulletDamage is passed to both actions alike; the lost-fight case uses 30 so that the
        // player dies.
        return new[]
        {
            BossScene.Action(BossScene.Asset<BulletSpreadShootAction>(a => { a.PatternBulletsCount = new[] { 3, 5 }; a.ShootInterval = 0.5f; a.BulletDamage = bulletDamage; }), 1f,
                BossScene.Asset<CooldownCondition>(c => c.CooldownSeconds = 2f)),
            BossScene.Action(BossScene.Asset<BulletPatternShootAction>(a => { a.NumberOfShots = 2; a.BulletDamage = bulletDamage; }), 1f,
                BossScene.Asset<CooldownCondition>(c => c.CooldownSeconds = 3f)),
        };
    }

    /// <summary>
    /// Row order matters: the tests read star i of the boss system as the goal in row i, e.g.
    /// {true, false, true} means the fight was won in time and above half health, but the player
    /// was hit.
    /// </summary>
    static StarConditionScript[] UsualGoals()
    {
        return new StarConditionScript[]
        {
            BossScene.Asset<DefeatBossUnderGivenTime>(c => c.timeLimit = 60f),
            BossScene.Asset<AvoidGettingHitStarCondition>(),
            BossScene.Asset<LifeMaintainStarCondition>(c => c.minimumLifeLevel = 0.5f),
        };
    }

    // The player walks up to the boss (a tap on the ground near it) and holds the attack button.
    static void Attack(BossScene scene)
    {
        // The attack button is pressed only after 30 frames of walking, so the player is already
        // near the boss when firing starts.
        WalkTo(scene, 2.2f);
        Engine.Run(30);
        scene.Mission.AttackButton.OnPointerDown(new PointerEventData(null));
    }

    static void WalkTo(BossScene scene, float distanceFromBoss)
    {
        Transform player = scene.Mission.Player.transform;
        Vector3 boss = BossScene.Boss().transform.position;
        // The target lies on the line from the boss to the player, distanceFromBoss from the boss:
        // a boss at the origin and a player at (10,0,0) with 2.2 give (2.2,0,0).
        player.GetComponent<TapToMove>().setTarget(boss + (player.position - boss).normalized * distanceFromBoss);
    }

    static bool[] SavedStars()
    {
        // One entry per star slot 0..2 of the boss system, read back from the save data.
        return Enumerable.Range(0, 3).Select(i => GameData.Instance.isStarObtained(Boss, i)).ToArray();
    }

    [Fact]
    public void TheBossAttacksThePlayerIsKilledAndTheStarGoalsItMetAreSavedWithTheirGems()
    {
        BossScene scene = BossScene.Play(BossScene.Fight(Shooting(), UsualGoals()));
        HealthHandler player = scene.Mission.Player.GetComponent<HealthHandler>();
        GameObject boss = BossScene.Boss();
        // The boss gorilla is expected to be scaled to 2.5 during the fight; the check at the end
        // of the fight expects scale 1 again.
        Assert.Equal(Vector3.one * 2.5f, boss.transform.localScale);
        Assert.Equal("Defeat the boss in under 60 seconds", scene.StarGoals.starConditionRows[0].description.text);

        Attack(scene);
        // Allows up to 1800 frames for the boss to be beaten, which deactivates it.
        Assert.True(Engine.RunUntil(() => !boss.activeSelf, 1800));
        // Hit by the boss's bullets, but kept above half health.
        Assert.InRange(player.getHealth(), 50f, 99f);
        // The dead boss is a normal gorilla again; the HUD shows the goals met.
        Assert.Equal(Vector3.one, boss.transform.localScale);
        // Compares the HUD star icons row by row with the expected goals before the results panel
        // appears.
        Assert.Equal(new[] { true, false, true }, scene.StarGoals.starConditionRows.Select(r => r.Star.gameObject.activeSelf));

        Assert.True(Engine.RunUntil(() => scene.Results.gameObject.activeInHierarchy, 600));
        // 90 more frames pass before the save, the result icons and the gem total are read.
        Engine.Run(90);
        Assert.Equal(new[] { true, false, true }, SavedStars());
        Assert.Equal(new[] { true, false, true }, scene.Results.starContainers.Select(c => c.starIconSuccess.gameObject.activeSelf));
        Assert.True(scene.Results.starContainers[1].starIconFail.gameObject.activeSelf);
        Assert.True(scene.Results.replayButton.activeSelf);
        // Two goals met give "+2" and two gems: one gem for each new star.
        Assert.Equal("+2", scene.Results.totalGems.text);
        Assert.StartsWith("2 /", scene.StarCounter.starCounterText.text);
        Assert.Equal(2, GameData.Instance.getGems());
        Assert.Equal(BossScene.BossCoins, GameData.Instance.getCoins());
        Assert.Empty(Engine.Exceptions);

        // After the engine is reset and the game is started again, the stars and gems must come
        // back from the save alone.
        Engine.Reset();
        MissionScene.StartGame();
        Assert.Equal(new[] { true, false, true }, SavedStars());
        Assert.Equal(2, GameData.Instance.getStarsCount());
        Assert.Equal(2, GameData.Instance.getGems());
    }

    // The player lets go of the attack button halfway through the fight: the rifle cools down
    // meanwhile, though this HUD has no cooling meter.
    [Fact]
    public void TheRifleCoolsDownWhileTheAttackButtonIsReleasedWithoutACoolingMeter()
    {
        BossScene scene = BossScene.Play(BossScene.Fight(Shooting(), UsualGoals()));
        OverheatHandler rifle = scene.Mission.Player.GetComponent<OverheatHandler>();
        Attack(scene);
        // The rifle must pass 30 degrees within 600 frames of holding the button before the
        // release is tested.
        Assert.True(Engine.RunUntil(() => rifle.WeaponTemperature > 30f, 600));

        scene.Mission.AttackButton.OnPointerUp(new PointerEventData(null));
        // Within 120 frames of the release the temperature must reach exactly 0 and cooling must
        // have stopped.
        Assert.True(Engine.RunUntil(() => rifle.WeaponTemperature == 0f && !rifle.IsCooling, 120));
        Assert.True(BossScene.Boss().activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AReplayOffersOnlyTheStarsStillMissingAndEarningTheLastHidesTheReplayButton()
    {
        BossScene.StartGame(BossScene.Fight(new[]
            {
                BossScene.Action(BossScene.Asset<GetTiredAction>(a => a.TimeSeconds = 1f), 1f),
            }, UsualGoals()));
        // An earlier fight won stars 0 and 2.
        GameData.Instance.setStar(Boss, 0);
        // Stars 0 and 2 are already saved, and completed levels are set past the boss, so this
        // play counts as a replay.
        GameData.Instance.setStar(Boss, 2);
        GameData.Instance.setCompletedLevels(BossScene.BossLevel + 1);
        MissionScene.PlayLevel(BossScene.BossLevel);
        BossScene scene = BossScene.Current;
        var rows = scene.StarGoals.starConditionRows;
        // Only star 1 (not getting hit) is still missing, and the HUD shows it alone in the first
        // row while the other two rows are hidden.
        Assert.Equal(new[] { true, false, false }, rows.Select(r => r.rowContainer.activeSelf));
        Assert.Equal("Defeat the boss without getting hit", rows[0].description.text);

        // The boss only gets tired: the player wins untouched.
        Attack(scene);
        Assert.True(Engine.RunUntil(() => scene.Results.gameObject.activeInHierarchy, 1800));
        Engine.Run(90);
        Assert.Equal(new[] { true, true, true }, SavedStars());
        Assert.Equal(3, GameData.Instance.getStarsCount());
        Assert.False(scene.Results.replayButton.activeSelf);
        // Only the one new star is paid: "+1" and a single gem, and all three stars are now saved.
        Assert.Equal("+1", scene.Results.totalGems.text);
        Assert.Equal(1, GameData.Instance.getGems());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void MissedStarGoalsAndALostFightSaveNoStar()
    {
        // Remote config sets the fight's goals, loaded from Config/StarConditions with its values.
        BossScene.StartGame(BossScene.Fight(Shooting(), UsualGoals()));
        // The remote resource names the three goal types and their values in the same order: "3"
        // becomes 3 seconds, "0.1" becomes 10% and "0.99" becomes 99%, as the description checks
        // below confirm.
        SwrveComponent.Instance.SDK.ResourceManager.UserResources["JungleBoss"] = new Dictionary<string, string>
        {
            { "StarConditions", "DefeatBossUnderGivenTime,DealDamageWithGearStarCondition,FinalDamageStarCondition" },
            { "StarConditionValues", "3,0.1,0.99" },
        };
        // Completed levels equal BossLevel, so the boss is played for the first time and all goals
        // are shown.
        GameData.Instance.setCompletedLevels(BossScene.BossLevel);
        MissionScene.PlayLevel(BossScene.BossLevel);
        BossScene scene = BossScene.Current;
        var rows = scene.StarGoals.starConditionRows;
        Assert.Equal("Defeat the boss in under 3 seconds", rows[0].description.text);
        Assert.Equal("Deal at least 10% of the boss damage with gear", rows[1].description.text);
        Assert.Equal("Finish the boss with at least 99% health", rows[2].description.text);

        Attack(scene);
        Assert.True(Engine.RunUntil(() => scene.Results.gameObject.activeInHierarchy, 1800));
        Engine.Run(90);
        Assert.Equal(new[] { false, false, false }, SavedStars());
        // Missed goals are expected to be dimmed, with text alpha below 0.5.
        Assert.True(rows.All(r => r.description.color.a < 0.5f));
        Assert.True(scene.Results.replayButton.activeSelf);
        Assert.Equal("+0", scene.Results.totalGems.text);
        Assert.Equal(0, GameData.Instance.getGems());
        Assert.Empty(Engine.Exceptions);

        // The boss kills the player before the time goal runs out.
        Engine.Reset();
        // Bullets that deal 30 damage are expected to kill the player before the boss falls: the
        // failure screen shows, the results panel never does and no star is saved.
        scene = BossScene.Play(BossScene.Fight(Shooting(bulletDamage: 30f), UsualGoals()));
        Assert.True(Engine.RunUntil(() => scene.Mission.Failure.gameObject.activeInHierarchy, 1800));
        Engine.Run(90);
        Assert.False(scene.Results.gameObject.activeInHierarchy);
        Assert.Equal(new[] { false, false, false }, SavedStars());
        Assert.Equal(0, GameData.Instance.getStarsCount());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PistolsFireOnTheirAnimationEventsAndTheBossTakesItsNextActionOnlyOnceTheyEnd()
    {
        // Pistols at a player farther than 5; a player closer than that finds the boss tired.
        BossScene scene = BossScene.Play(BossScene.Fight(new[]
            {
                BossScene.Action(BossScene.Asset<PistolsShotAction>(a => { a.NumberOfDoubleShots = 2; a.SingleShotBullets = 3; }), 1f,
                    BossScene.Asset<DistanceToPlayerCondition>(c => { c.ComparisonOperator = EComparisonOperator.Greater; c.TargetDistance = 5f; })),
                BossScene.Action(BossScene.Asset<GetTiredAction>(a => a.TimeSeconds = 1f), 1f,
                    BossScene.Asset<DistanceToPlayerCondition>(c => { c.ComparisonOperator = EComparisonOperator.Less; c.TargetDistance = 5f; })),
            }, UsualGoals()));
        GameObject boss = BossScene.Boss();
        Animator animator = boss.GetComponent<Animator>();
        BossBehaviour behaviour = boss.GetComponent<BossBehaviour>();
        // Counts the boss's bullets still present in the scene, found by the "BossBullet" name
        // prefix.
        int Bullets() => Object.FindObjectsOfType<BulletHandler>().Count(b => b.name.StartsWith("BossBullet"));

        Engine.Run(15);
        Assert.True(animator.GetBool("ShootPistolsOn"));
        Engine.Run(30);
        // After 45 frames the pistol animation is on but there are no bullets yet, because shots
        // come only from the animation events.
        Assert.Equal(0, Bullets());

        // The player closes in while the pistol clip plays; its events fire the shots.
        WalkTo(scene, 3f);
        behaviour.AnimationEvent("RightPistolShot");
        behaviour.AnimationEvent("LeftPistolShot");
        // One right and one left pistol event, each firing SingleShotBullets = 3, give 6 bullets.
        Assert.Equal(6, Bullets());
        Engine.Run(30);
        // After the first of NumberOfDoubleShots = 2 double shots the action has not ended, so no
        // next action has begun.
        Assert.False(animator.GetBool("ShootPistolsOff"));
        Assert.False(animator.GetBool("TiredOn"));
        behaviour.AnimationEvent("RightPistolShot");
        behaviour.AnimationEvent("LeftPistolShot");

        // After the second double shot the boss moves on; the player, now 3 from the boss, meets
        // the "closer than 5" condition, so the tired action is chosen.
        Assert.True(Engine.RunUntil(() => animator.GetBool("TiredOn"), 60));
        Assert.True(animator.GetBool("ShootPistolsOff"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ASystemPastTheAuthoredFightsGetsARepeatableGeneratedFightWhoseStarGoalsTheBossMissionShows()
    {
        MissionScene.StartGame();
        GameData data = GameData.Instance;
        Campaign campaign = data.campaign;
        // An empty BossFights list leaves no authored fight, so every system is past the authored
        // ones.
        campaign.BossFights = new List<BossFightConfig>();
        var spread = BossScene.Action(BossScene.Asset<BulletSpreadShootAction>(), 1f);
        var pattern = BossScene.Action(BossScene.Asset<BulletPatternShootAction>(), 1f);
        var pistols = BossScene.Action(BossScene.Asset<PistolsShotAction>(), 1f);
        var tired = BossScene.Action(BossScene.Asset<GetTiredAction>(), 1f);
        campaign.BossActionsGoupA = new List<BossActionContainer> { spread, pattern };
        campaign.BossActionsGoupB = new List<BossActionContainer> { pistols };
        campaign.BossActionsGoupC = new List<BossActionContainer> { tired };
        // Four candidate goals are offered, and the generated fight is expected to pick three
        // different ones.
        data.randomStarConditions = new List<StarConditionScript>(UsualGoals()) { BossScene.Asset<AvoidOverheatStarCondition>() };

        // The third system's boss mission is level 8; the mission and the system ask for its fight.
        data.setSessionDataForLevel(8, PlanetIds.PLANET_JUNGLE);
        BossFightConfig fight = data.getBossFightConfig();
        BossFightConfig shown = data.getBossFightConfigForSystem(data.getCurrentGalaxyAbsoluteSystemIndex());

        Assert.Equal(EnemyIds.ENEMY_JUNGLE_INFANTRY, fight.EnemyType);
        Assert.Contains(fight.ActionContainers[0], campaign.BossActionsGoupA);
        // The generated fight is expected to take one action from group A, followed by the single
        // actions of groups B and C in that order.
        Assert.Equal(new[] { pistols, tired }, fight.ActionContainers.Skip(1));
        Assert.Equal(3, fight.starConditions.Distinct().Count());
        // The two requests must give the same actions and goals, so the fight shown on the map is
        // the one that is played.
        Assert.Equal(fight.ActionContainers, shown.ActionContainers);
        Assert.Equal(fight.starConditions, shown.starConditions);
        Assert.Empty(Engine.Exceptions);
    }
}
