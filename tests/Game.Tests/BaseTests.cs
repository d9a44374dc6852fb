/*
 * Drives the space base through BaseScene helpers and checks the results in the GameData
 * singleton: building, timed construction, collecting and upgrading a generator, paying shortfalls
 * in gems, a level-gated turret, the tutorial's free build, and attacks settled either from the
 * menu tab or by fighting a defence. Tests that need a base under attack pass BaseUnderAttack as
 * StartGame's save setup, so the buildings and owed attacks are in the save from the start. Game
 * time is moved with BaseScene.TimePasses and frames with Engine.Run or RunUntil; timed slot
 * states change only after both. Every test ends by asserting the engine logged no exceptions.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Base building and base defence, in the space base that BaseScene builds: the menu's space
// base tab, and the "BaseBuilding" scene entered from it.
public class BaseTests : GameTest
{
    /// <summary>
    /// Shorthand for the GameData singleton, read afresh on each access so it follows the instance
    /// of the current test's game.
    /// </summary>
    static GameData Data { get { return GameData.Instance; } }

    [Fact]
    public void AGeneratorIsBuiltAndUpgradedForCoinsAndCrystalsOverTimeAndGrindsUpToTheStorageCap()
    {
        BaseScene.StartGame();
        BaseScene b = BaseScene.Enter();

        b.TapSlot(0);
        // Slot 0 offers exactly one building; Assert.Single fails the test if the list shows none
        // or several.
        BaseBuildingPanel generator = Assert.Single(b.ListedBuildings());
        Assert.Equal("CRYSTAL GENERATOR", generator.BuildingName.text);
        BaseScene.Tap(generator.BuildUpgradeButton);
        // Building charges BuildCoins and BuildCrystals at once, and the crystals label shows the
        // new balance after the same tap.
        Assert.Equal(BaseScene.StartCoins - BaseScene.BuildCoins, Data.getCoins());
        Assert.Equal(BaseScene.StartCrystals - BaseScene.BuildCrystals, Data.getCrystals());
        Assert.Equal((BaseScene.StartCrystals - BaseScene.BuildCrystals).ToString(), b.CrystalsText.text);
        Assert.False(b.BuildingList.gameObject.activeSelf);

        // The time gate: done once its build time has passed.
        Engine.Run(60);
        // Sixty frames alone leave the slot building: construction waits on the game clock, which
        // only TimePasses moves, and one more frame then lets the slot see the elapsed time and
        // complete at level 1.
        Assert.Equal(BaseSlotState.STATE_BUILDING, b.Controller.SlotList[0].State);
        BaseScene.TimePasses(BaseScene.BuildSeconds);
        Engine.Run(1);
        Assert.Equal(BaseSlotState.STATE_COMPLETE, b.Controller.SlotList[0].State);
        Assert.Equal(1, b.Controller.SlotList[0].Level);

        // Two hours later it has ground 120 crystals, of which the base stores 50; a tap collects them
        // and opens the upgrade.
        BaseScene.TimePasses(2 * 3600);
        b.TapSlot(0);
        Assert.Equal(BaseScene.StartCrystals - BaseScene.BuildCrystals + BaseScene.StorageCap, Data.getCrystals());
        Assert.True(b.UpgradePanel.gameObject.activeSelf);
        // The upgrade panel shows its coin cost in the second resource field.
        Assert.Equal(BaseScene.UpgradeCoins.ToString(), b.UpgradePanel.Resource2Amount.text);
        BaseScene.Tap(b.UpgradePanel.BuildUpgradeButton);
        Assert.Equal(BaseScene.StartCoins - BaseScene.BuildCoins - BaseScene.UpgradeCoins, Data.getCoins());
        // Crystals end at what the build left, plus the StorageCap collected by the tap, minus the
        // upgrade's crystals; coins are down by both the build and the upgrade price.
        Assert.Equal(BaseScene.StartCrystals - BaseScene.BuildCrystals + BaseScene.StorageCap - BaseScene.UpgradeCrystals, Data.getCrystals());

        BaseScene.TimePasses(BaseScene.UpgradeSeconds);
        Engine.Run(1);
        Assert.Equal(2, b.Controller.SlotList[0].Level);
        Assert.Empty(Engine.Exceptions);
    }

    // A generator (and a turret), and the day's attack going on since a minute; the last one was
    // settled so many days and two hours ago, so that many daily attacks are owed.
    static void BaseUnderAttack(int owedAttacks, bool withTurret = true)
    {
        BaseScene.SavedBuilding(0, BaseBuildingType.BUILDING_STANDARD_B, 1);
        if (withTurret) BaseScene.SavedBuilding(2, BaseBuildingType.BUILDING_DEFENCE_A, 1);
        // The second argument is how long ago attacks were last settled: with owedAttacks 2 it is
        // 24*2+2 = 50 hours, two full days plus the running one, which the menu badge counts as 3.
        // AddMinutes(-1) makes today's attack already a minute old.
        BaseScene.AttackDailyAt(DateTime.Now.AddMinutes(-1), TimeSpan.FromHours(24 * owedAttacks + 2));
    }

    [Fact]
    public void AttacksResolvedFromTheMenuAreWonAndPayTheirRewards()
    {
        // The setup is passed as StartGame's save argument, so the generator, turret and owed
        // attacks are in the save the game starts from.
        BaseScene.StartGame(save: () => BaseUnderAttack(2));
        BaseScene.MenuTab tab = BaseScene.Tab;
        Assert.Equal("3", tab.Badge.text);
        Assert.True(tab.Badge.transform.parent.gameObject.activeSelf);

        // QuickResult settles every owed attack at once from the menu; with the turret built all
        // three are won, so only the win line and rewards show.
        MenuSpaceBaseAttackPopupHandler results = BaseScene.QuickResult();
        Assert.Equal("Your base was attacked <color=yellow>3</color> times", results.popupTitle.text);
        Assert.Equal("You won <color=green>3</color> battles", results.youWonText.text);
        Assert.False(results.youLostText.gameObject.activeSelf);
        Assert.False(results.damageInfo.activeSelf);
        Assert.Equal((3 * BaseScene.RewardCoins).ToString(), results.rewardCoinsAmount.text);
        Assert.Equal((3 * BaseScene.RewardCrystals).ToString(), results.rewardResourcesAmount.text);
        // Each won attack pays RewardCoins and RewardCrystals, so three wins add three times each
        // to the starting balances.
        Assert.Equal(BaseScene.StartCoins + 3 * BaseScene.RewardCoins, Data.getCoins());
        Assert.Equal(BaseScene.StartCrystals + 3 * BaseScene.RewardCrystals, Data.getCrystals());
        // Once settled, the badge hides and the controller reports no attack and no outstanding
        // results.
        Assert.False(tab.Badge.transform.parent.gameObject.activeSelf);
        Assert.False(tab.Controller.IsBaseUnderAttack());
        Assert.Equal(0, tab.Controller.GetOutstandingAttackResultsCount());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ADefenceFoughtInTheBaseEndsInItsResultsWithRewardsAndXp()
    {
        BaseScene.StartGame(save: () => BaseUnderAttack(0));
        BaseScene b = BaseScene.Defend();
        int xp = Data.getPlayerXp();

        // The attack button acts on pointer down; an event built with no event system is enough to
        // trigger it.
        b.AttackButton.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null));
        // RunUntil returns false if the success screen has not shown within its limit of 1800,
        // which fails the test.
        Assert.True(Engine.RunUntil(() => b.Results.successScreen.activeInHierarchy, 1800));
        Assert.Equal((2 * BaseScene.RewardCrystals).ToString(), b.Results.ResourcesAmountText.text);
        // With BaseUnderAttack(0) the results show twice the per-attack reward; the coins line and
        // the balance also include the coins enemies dropped this session.
        Assert.Equal((2 * BaseScene.RewardCoins + Data.getSessionEnemyCoins()).ToString(), b.Results.CoinsAmountText.text);
        Assert.Equal(BaseScene.StartCoins + 2 * BaseScene.RewardCoins + Data.getSessionEnemyCoins(), Data.getCoins());
        Assert.Equal(BaseScene.StartCrystals + 2 * BaseScene.RewardCrystals, Data.getCrystals());
        Assert.Equal(BaseScene.PlayerLevel.ToString(), b.Results.currentLevelText.text);
        // XP grows by DefenceXp plus EnemyXp for each of the AttackEnemies enemies; it was read
        // before the fight, so its starting value does not matter.
        Assert.Equal(xp + BaseScene.DefenceXp + BaseScene.AttackEnemies * MissionScene.EnemyXp, Data.getPlayerXp());
        // The XP label counts up over frames, so the test waits until it begins with the new
        // total.
        Assert.True(Engine.RunUntil(() => b.Results.playerXpText.text.StartsWith(Data.getPlayerXp() + " / "), 120));
        Assert.False(b.Controller.IsBaseUnderAttack());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheDefencesEnemiesGetTheConfigsHealthMultiplierAtThePlayersLevel()
    {
        BaseScene.StartGame(save: () => BaseUnderAttack(0));
        // The middle key pins the curve to exactly 3 at the player's level, so the result does not
        // depend on interpolating between the end keys; it is replaced after StartGame and before
        // Defend so the defence reads it.
        BaseBuildingConfig.Instance.enemyHealthMultiplier = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(BaseScene.PlayerLevel, 3f), new Keyframe(100f, 10f));
        BaseScene.Defend();

        HealthHandler enemy = null;
        // The assignment inside the predicate keeps the first hostile HealthHandler found, so it
        // can be checked once the wait ends.
        Assert.True(Engine.RunUntil(() => (enemy = UnityEngine.Object.FindObjectsOfType<HealthHandler>().FirstOrDefault(h => h.type == HealthType.TYPE_HOSTILE)) != null, 600));
        Assert.Equal(300, enemy.getMaxHealth());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void WithTooFewCrystalsTheMissingOnesAreBoughtWithGemsOrTheGemsShopOpens()
    {
        BaseScene.StartGame();
        // Leaves BuildCrystals / 2 crystals (integer division), short of the build price, while
        // coins stay at the start amount.
        Data.spendCrystals(BaseScene.StartCrystals - BaseScene.BuildCrystals / 2);
        BaseScene b = BaseScene.Enter();
        b.TapSlot(0);
        BaseScene.Tap(b.ListedBuildings()[0].BuildUpgradeButton);
        Assert.Equal("Not enough resources", b.Popup.TitleText.text);
        // The shortfall is priced at 1 gem; nothing is charged and the slot stays empty until the
        // player accepts.
        Assert.Equal("Buy what is missing for 1 gems?", b.Popup.MessageText.text);
        Assert.Equal(BaseScene.StartCoins, Data.getCoins());
        Assert.Equal(BaseBuildingType.BUILDING_NONE, b.Controller.SlotList[0].BuildingType);

        // Without gems, the gems shop opens.
        BaseScene.Tap(b.Popup.PositiveButton);
        // With no gems, accepting opens the gems shop instead and still builds nothing.
        Assert.True(b.GemsShop.activeSelf);
        Assert.Equal(BaseBuildingType.BUILDING_NONE, b.Controller.SlotList[0].BuildingType);

        Data.addGems(5, "Test", false);
        // Gems are granted directly and the base is resumed as after a purchase, then the same
        // build is tried again.
        b.Controller.UnPauseGameAfterPurchaseinBase();
        BaseScene.Tap(b.ListedBuildings()[0].BuildUpgradeButton);
        BaseScene.Tap(b.Popup.PositiveButton);
        // The retry spends 1 of the 5 gems for the missing crystals, uses up the crystals left so
        // they end at 0, and takes the full coin price.
        Assert.Equal(4, Data.getGems());
        Assert.Equal(0, Data.getCrystals());
        Assert.Equal(BaseScene.StartCoins - BaseScene.BuildCoins, Data.getCoins());
        Assert.Equal(BaseSlotState.STATE_BUILDING, b.Controller.SlotList[0].State);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheTurretCannotBeBuiltBelowItsPlayerLevel()
    {
        BaseScene.StartGame();
        BaseScene b = BaseScene.Enter();
        b.TapSlot(2);
        BaseBuildingPanel turret = Assert.Single(b.ListedBuildings());
        Assert.Equal("TURRET", turret.BuildingName.text);
        // Below TurretPlayerLevel the button is not interactable, so the tap below neither builds
        // nor charges.
        Assert.False(turret.BuildUpgradeButton.interactable);
        BaseScene.Tap(turret.BuildUpgradeButton);
        Assert.Equal(BaseBuildingType.BUILDING_NONE, b.Controller.SlotList[2].BuildingType);
        Assert.Equal(BaseScene.StartCoins, Data.getCoins());

        // At its level, the list shown again lets it be built.
        Data.addXp(Data.getRemainingXpToLevelUp());
        // Adding exactly the remaining XP raises the player one level, which must be the turret's
        // level.
        Assert.Equal(BaseScene.TurretPlayerLevel, Data.getPlayerLevel());
        // Back closes the list; reopening it from the slot builds the panel again, which is where
        // the new level makes the button interactable.
        MenuScene.PressBack();
        Assert.False(b.BuildingList.gameObject.activeSelf);
        b.TapSlot(2);
        turret = Assert.Single(b.ListedBuildings());
        Assert.True(turret.BuildUpgradeButton.interactable);
        BaseScene.Tap(turret.BuildUpgradeButton);
        Assert.Equal(BaseBuildingType.BUILDING_DEFENCE_A, b.Controller.SlotList[2].BuildingType);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AConstructionFinishesBeforeItsTimeOnlyForGems()
    {
        BaseScene.StartGame();
        BaseScene b = BaseScene.Enter();
        b.TapSlot(0);
        BaseScene.Tap(b.ListedBuildings()[0].BuildUpgradeButton);

        b.TapSlot(0);
        Assert.True(b.InProgressPanel.gameObject.activeSelf);
        // The remaining build time is shown in minutes, and finishing now is priced at 1 gem.
        Assert.Equal("2M", b.InProgressPanel.BuildingTime.text);
        Assert.Equal("1", b.InProgressPanel.GemsAmount.text);
        BaseScene.Tap(b.InProgressPanel.InstantUpgradeButton);
        Assert.True(b.GemsShop.activeSelf);
        Assert.Equal(BaseSlotState.STATE_BUILDING, b.Controller.SlotList[0].State);

        Data.addGems(5, "Test", false);
        b.Controller.UnPauseGameAfterPurchaseinBase();
        BaseScene.Tap(b.InProgressPanel.InstantUpgradeButton);
        // The instant finish spends 1 gem and completes the slot at level 1 with no time passing,
        // closing the in-progress panel.
        Assert.Equal(4, Data.getGems());
        Assert.Equal(BaseSlotState.STATE_COMPLETE, b.Controller.SlotList[0].State);
        Assert.Equal(1, b.Controller.SlotList[0].Level);
        Assert.False(b.InProgressPanel.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheTutorialsFirstBuildingIsFreeAndDoneAtOnce()
    {
        BaseScene.StartGame(baseTutorialSeen: false);
        BaseScene b = BaseScene.Enter();
        // A tutorial run shows the hint, and tapping slot 1 does not open the building list, so
        // only slot 0 can be built.
        Assert.True(b.Controller.Tutorial.Hint.activeSelf);
        b.TapSlot(1);
        Assert.False(b.BuildingList.gameObject.activeSelf);

        b.TapSlot(0);
        BaseScene.Tap(b.ListedBuildings()[0].BuildUpgradeButton);
        Engine.Run(1);
        // One frame is enough: the tutorial build completes at once and costs neither coins nor
        // crystals, after which the hint hides and the save marks the tutorial seen.
        Assert.Equal(1, b.Controller.SlotList[0].Level);
        Assert.Equal(BaseScene.StartCoins, Data.getCoins());
        Assert.Equal(BaseScene.StartCrystals, Data.getCrystals());
        Assert.False(b.Controller.Tutorial.Hint.activeSelf);
        Assert.True(Data.GetBaseBuilderData().TutorialSeen);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AttacksLostFromTheMenuDisableTheGeneratorWhichStopsGrinding()
    {
        BaseScene.StartGame(save: () => BaseUnderAttack(2, withTurret: false));
        MenuSpaceBaseAttackPopupHandler results = BaseScene.QuickResult();
        Assert.Equal("You lost <color=red>3</color> battles", results.youLostText.text);
        Assert.False(results.youWonText.gameObject.activeSelf);
        Assert.False(results.rewardsInfo.activeSelf);
        // Without a turret all three attacks are lost: no rewards, and the first building entry
        // names the disabled generator while the second is hidden.
        Assert.True(results.buildingInfo[0].activeSelf);
        Assert.False(results.buildingInfo[1].activeSelf);
        Assert.Equal("CRYSTAL GENERATOR", results.buildingInfo[0].transform.Find("Name").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(BaseScene.StartCoins, Data.getCoins());
        Assert.True(Data.GetBaseBuilderData().Slots.Single(s => s.Id == 0).IsDisabled);

        BaseScene.TimePasses(3600);
        // An hour later the disabled generator has ground nothing offline.
        Assert.Equal(0, BaseScene.Tab.Controller.GetGrindedOffline(BuildingResourceType.RESOURCE_CRYSTAL));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ADefenceLeftAfterDyingIsLostAndDisablesABuilding()
    {
        BaseScene.StartGame(save: () => BaseUnderAttack(0));
        BaseScene.MenuTab tab = BaseScene.Tab;
        // The menu tab is captured before the defence so its controller can be told apart from the
        // one present when the menu is shown again.
        BaseScene b = BaseScene.Defend();

        // The player does not fire: the enemies kill them, and the revive is declined.
        Assert.True(Engine.RunUntil(() => b.Failure.gameObject.activeInHierarchy, 1800));
        b.Failure.BackToMenuPressed();
        // A different menu controller and an ended transition show the menu was loaded again after
        // leaving the lost defence.
        Assert.True(Engine.RunUntil(() => BaseScene.Tab.Controller != tab.Controller && !TransitionManager.Instance.isTransitioning(), 300));
        Assert.Equal(BaseScene.StartCoins, Data.getCoins());
        // Exactly one saved slot is disabled, no coins were paid and no attack remains.
        Assert.Single(Data.GetBaseBuilderData().Slots.Where(s => s.IsDisabled));
        Assert.False(BaseScene.Tab.Controller.IsBaseUnderAttack());
        Assert.Empty(Engine.Exceptions);
    }
}
