using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// The tutorials lead the player one step at a time (the hand points at the next button, and only
// pressing it moves on) and are saved as done.
public class TutorialTests : GameTest
{
    static TutorialHandHandler Hand(MenuScene menu) { return menu.Tutorial.TutorialHandHandler; }

    static void AssertHandOn(MenuScene menu, Component target) { AssertHandOn(menu, target.gameObject); }

    static void AssertHandOn(MenuScene menu, GameObject target)
    {
        Assert.True(Hand(menu).gameObject.activeSelf);
        Assert.Equal(target.transform.position, Hand(menu).transform.position);
    }

    // The last menu tutorial: open the store, claim the free chest, open it, continue and press play.
    [Fact]
    public void DailyRewardTutorialAdvancesOnEachTapAndIsSavedAsDone()
    {
        MenuScene.StartGame();
        GameData data = GameData.Instance;
        data.tutorialFirstGameplayCompleted = data.tutorialSecondGameplayCompleted = data.tutorialMedkitGameplayCompleted = true;
        data.tutorialAbilityUpgradeCompleted = data.tutorialGearUpgradeCompleted = true;
        data.setCompletedLevels(3);
        var menu = MenuScene.Load();
        Assert.True(menu.TutorialDailyReward.gameObject.activeSelf);
        AssertHandOn(menu, menu.ShopButton);

        MenuScene.Tap(menu.ShopButton);
        MenuScene.Wait(1.2f);
        AssertHandOn(menu, menu.FreeChests.Slots[0].OpenButton);

        MenuScene.Tap(menu.FreeChests.Slots[0].OpenButton);
        Assert.False(Hand(menu).gameObject.activeSelf);
        MenuScene.Tap(menu.ChestOpening.TapToOpen);
        MenuScene.Wait(4.2f);
        AssertHandOn(menu, menu.ChestOpening.ContinueButton);
        // The tutorial's chest holds the health skill's first card.
        Assert.Equal(data.getSkills().PassiveIncreasedHealth, menu.ChestOpening.CardsGrid.GetComponentsInChildren<SkillCardHandler>()[0].Skill);

        MenuScene.Tap(menu.ChestOpening.ContinueButton);
        Engine.Run(5);
        Assert.True(data.allowedNotifications);
        AssertHandOn(menu, menu.PlayButton);
        Assert.False(data.isTutorialCompleted());

        MenuScene.Tap(menu.PlayButton);
        Assert.True(data.isTutorialCompleted());
        Assert.False(menu.Tutorial.BackgroundFade.gameObject.activeSelf);
        Assert.False(Hand(menu).gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);

        Engine.Reset();
        MenuScene.StartGame();
        Assert.True(GameData.Instance.isTutorialCompleted());
    }

    // After the first mission: open the skills, upgrade the health skill (the tutorial gives the coins it
    // costs) and press play; a tap elsewhere does not move the tutorial on.
    [Fact]
    public void AbilityUpgradeTutorialWaitsForTheButtonItPointsAt()
    {
        MenuScene.StartGame();
        GameData data = GameData.Instance;
        string health = data.getSkills().PassiveIncreasedHealth.Id;
        data.tutorialFirstGameplayCompleted = true;
        data.setCompletedLevels(1);
        var menu = MenuScene.Load();
        Assert.Equal(100, data.getCoins());
        Assert.Equal(1, data.getTokenCount(health));
        Assert.Equal(SkillIds.PLAYER_SKILL_HEALTH_PACK, data.getActiveSkills()[2]);
        AssertHandOn(menu, menu.SkillsButton);

        MenuScene.Tap(menu.GearButton);
        Engine.Run(2);
        AssertHandOn(menu, menu.SkillsButton);

        MenuScene.Tap(menu.SkillsButton);
        Engine.Run(2);
        AssertHandOn(menu, menu.Skills.DisableableButtons[0]);
        MenuScene.Tap(menu.Skills.DisableableButtons[0]);
        AssertHandOn(menu, menu.Skills.SkillUpgradePopup.UpgradeButton);
        Assert.Equal("Tap Upgrade to boost your health.", menu.Tutorial.TutorialHintText.text);

        MenuScene.Tap(menu.Skills.SkillUpgradePopup.UpgradeButton);
        Assert.Equal(1, data.getSkillLevel(health));
        Assert.Equal(0, data.getCoins());
        Assert.Equal("Health upgraded! Now tap Play.", menu.Tutorial.TutorialHintText.text);
        MenuScene.Tap(menu.Skills.SkillUpgradePopup.transform.Find("CloseButton").gameObject);
        Engine.Run(2);
        AssertHandOn(menu, menu.PlayButton);
        MenuScene.Tap(menu.PlayButton);
        Engine.Run(2);
        AssertHandOn(menu, menu.PlayBigButton);
        Assert.Empty(Engine.Exceptions);
    }

    // In a mission after the first one, the medkit lesson stops the game once the player is hurt and
    // asks for the medkit, wherever it is equipped; using it marks the lesson done and saves it.
    [Fact]
    public void MedkitLessonAsksForTheMedkitInAnySlotAndIsSavedAsDone()
    {
        MissionScene.StartGame();
        GameData data = GameData.Instance;
        data.tutorialFirstGameplayCompleted = true;
        data.setCompletedLevels(1);
        data.setActiveSkill(0, SkillIds.PLAYER_SKILL_HEALTH_PACK);
        MissionScene.PlayLevel(1);
        InGameTutorial tutorial = AddInGameTutorial();
        Engine.Run(2);

        var player = MissionScene.Current.Player.GetComponent<PlayerHealthHandler>();
        player.getHit(Vector3.zero, player.getMaxHealth() * 0.5f, DamageType.TYPE_DEFAULT, null, false);
        MenuScene.Wait(2);
        Assert.Equal("Use your medkit to heal!", tutorial.talkingPortraits.BottomFadeText.text);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(MissionScene.Current.SkillSlots[0].transform.position, tutorial.handIndicator.transform.position);

        MenuScene.Tap(MissionScene.Current.SkillSlots[0]);
        Engine.Run(2);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(data.tutorialMedkitGameplayCompleted);
        Assert.Empty(Engine.Exceptions);

        Engine.Reset();
        MissionScene.StartGame();
        Assert.True(GameData.Instance.tutorialMedkitGameplayCompleted);
    }

    // A new profile's first mission starts with the grenade and the turret in the lesson's slots; at the
    // nest the lesson pauses the game on the turret slot and a tap on it places the turret and goes on.
    [Fact]
    public void TheFirstMissionsTurretStepGoesOnOnceTheTurretSlotIsTapped()
    {
        MissionScene.StartGame();
        MissionScene.PlayLevel(0);
        SkillSlot[] slots = MissionScene.Current.SkillSlots;
        Assert.Equal(SkillIds.PLAYER_SKILL_GRENADE, slots[0].id);
        Assert.Equal(SkillIds.PLAYER_SKILL_TURRET_BASIC, slots[1].id);

        InGameTutorial tutorial = AddInGameTutorial();
        new GameObject("OBJECTIVE_DESTROY_NEST").transform.position = MissionScene.Current.Player.transform.position;
        Engine.Run(1);
        // The lesson's earlier steps (moving, the arrow, the first ambush, shooting) are skipped.
        typeof(InGameTutorial).GetField("_tutorialState", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(tutorial, 8);
        MenuScene.Wait(2);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(slots[1].gameObject.activeSelf);
        Assert.Equal(slots[1].transform.position, tutorial.handIndicator.transform.position);

        MenuScene.Tap(slots[1]);
        Engine.Run(2);
        Assert.Equal(1, slots[1].getInstanceCount());
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Engine.Exceptions);
    }

    // Rocks cover the ground ahead of (and all around) the player when the first mission's lesson reaches
    // its second ambush, the grenade one: with no free ground in front, its enemies stand by the player and
    // the lesson goes on (the frames run under a time limit, so a search for free ground that never ends
    // fails the test).
    [Fact]
    public void TheSecondAmbushSpawnsItsEnemiesEvenWhenRocksCoverTheGroundAheadOfThePlayer()
    {
        MissionScene.StartGame();
        MissionScene.PlayLevel(0);
        // The ambush's enemy kind, which the test map's planet does not have.
        var enemies = Object.FindObjectOfType<EnemyConfig>();
        enemies.specs = enemies.specs.Append(new EnemySpecs { id = EnemyIds.ENEMY_DESERT_INFANTRY, resourcePath = MissionScene.EnemyPrefab, poolSize = 5 }).ToArray();
        EnemyConfig.createPools(new[] { EnemyIds.ENEMY_DESERT_INFANTRY });
        InGameTutorial tutorial = AddInGameTutorial();
        Engine.Run(1);
        // The rocks (default layer) cover the whole map, so no spot in front of the player is free ground.
        var rocks = new GameObject("Rocks").AddComponent<BoxCollider>();
        rocks.center = Vector3.up;
        rocks.size = new Vector3(200f, 2f, 200f);
        int spawned = GameData.Instance.GetSessionEnemySpawnCount();
        // The lesson's earlier steps, up to the arrow to the second objective, are skipped.
        FieldInfo state = typeof(InGameTutorial).GetField("_tutorialState", BindingFlags.Instance | BindingFlags.NonPublic);
        state.SetValue(tutorial, 18);

        var run = System.Threading.Tasks.Task.Run(() => Engine.Run(2));
        Assert.True(run.Wait(System.TimeSpan.FromSeconds(10)));
        Assert.Equal(19, state.GetValue(tutorial));
        Assert.Equal(spawned + 5, GameData.Instance.GetSessionEnemySpawnCount());
        Assert.Empty(Engine.Exceptions);
    }

    // The Game scene's tutorial object, and the robot buddy whose speech bubble it quiets (the buddy's
    // own behaviour is left off: the lesson only reads its bubble).
    static InGameTutorial AddInGameTutorial()
    {
        var robot = new GameObject("RobotFriend");
        robot.SetActive(false);
        robot.tag = "RobotFriend";
        var bubble = robot.AddComponent<IngameTextHandler>();
        bubble.textBase = Child("TextBase", robot).transform;
        bubble.text = Child("Text", bubble.textBase.gameObject).AddComponent<Text>();
        robot.AddComponent<BoxCollider>();
        robot.AddComponent<RobotFriendController>().enabled = false;
        robot.SetActive(true);

        var go = new GameObject("InGameTutorial");
        go.SetActive(false);
        var tutorial = go.AddComponent<InGameTutorial>();
        tutorial.cameraScript = Object.FindObjectOfType<CameraFollow>();
        tutorial.handIndicator = Child("Hand", go);
        tutorial.handIndicator.AddComponent<TutorialHandHandler>();
        tutorial.handIndicator.SetActive(false);
        tutorial.joystick = Child("Joystick", go);
        tutorial.joystickTutorialArrow = Child("JoystickArrow", go);
        tutorial.attackButton = Child("AttackButton", go);
        tutorial.attackButton.AddComponent<Button>();
        tutorial.pauseButton = Child("PauseButton", go).AddComponent<DelayedButton>();
        tutorial.objectivesTracker = Child("ObjectivesTracker", go).GetComponent<RectTransform>();
        var portraits = Child("TalkingPortraits", go).AddComponent<TalkingPortraits>();
        portraits.BottomStripe = Child("BottomStripe", portraits.gameObject).AddComponent<CanvasGroup>();
        portraits.TopStripe = Child("TopStripe", portraits.gameObject).AddComponent<CanvasGroup>();
        portraits.BottomFadeText = Child("Text", portraits.gameObject).AddComponent<Text>();
        tutorial.talkingPortraits = portraits;
        go.SetActive(true);
        return tutorial;
    }

    static GameObject Child(string name, GameObject parent)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // Tapping the talking box's confirm button while a text types shows the rest of the sentence at
    // once, or the whole text when it has no sentence end left.
    [Fact]
    public void TappingConfirmShowsTheTextAtOnce()
    {
        MenuScene.StartGame();
        var go = new GameObject("Typewriter", typeof(RectTransform));
        go.SetActive(false);
        var typewriter = go.AddComponent<Typewriter>();
        typewriter.targetText = Child("Text", go).AddComponent<Text>();
        typewriter.confirmButton = Child("Confirm", go).AddComponent<Button>();
        go.SetActive(true);

        typewriter.setText("Now face me, pioneer");
        Engine.Run(5);
        Assert.Equal("Now face", typewriter.targetText.text);
        MenuScene.Tap(typewriter.confirmButton);
        Engine.Run(1);
        Assert.Equal("Now face me, pioneer", typewriter.targetText.text);
        Assert.True(typewriter.isReady());

        typewriter.setText("At last. We meet.");
        Engine.Run(2);
        MenuScene.Tap(typewriter.confirmButton);
        Assert.Equal("At last.", typewriter.targetText.text);
        Engine.Run(1);
        Assert.StartsWith("At last. ", typewriter.targetText.text);
        Assert.Empty(Engine.Exceptions);
    }
}
