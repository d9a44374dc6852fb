using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static HordeScene;

// Horde mode (entered from the menu's live-events panel) and the live events of the remote
// schedule: the running one and the next), in the scenes that HordeScene builds.
public class HordeAndLiveEventsTests : GameTest
{
    // The remote schedule's upcoming event starts on 2099-06-01 00:00.
    static readonly long NextEventStart = new DateTimeOffset(2099, 6, 1, 0, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds();

    // A player who entered the running event before (so the next entry costs its fee), with gems.
    static void EnteredTheEventBefore(int gems)
    {
        GameData.Instance.increaseLiveEventPlayedCount();
        GameData.Instance.setHordeEndTimestamp(RunningEventEnd);
        GameData.Instance.addGems(gems, "Test", false);
    }

    // The running event entered from its tile and the popup's start button.
    static HordeGame Enter(LiveEventsMenu menu)
    {
        Tap(menu.PlayButton(0));
        Tap(menu.StartButton);
        return WaitForHorde();
    }

    class Run
    {
        public List<string> CountDown = new List<string>();
        public List<string> Banners = new List<string>();
        public List<int> KillsAtWaveEnds = new List<int>();
        public bool TurretAimed;
    }

    // The horde fought with the attack button held until its results panel shows: the countdown and the
    // wave-cleared banners as the player saw them, the kills when each wave ended, and whether the turret
    // took aim at an enemy.
    static Run FightToResults(HordeGame game)
    {
        var run = new Run();
        game.Mission.AttackButton.OnPointerDown(new PointerEventData(null));
        Text countDown = game.CountDown.GetComponent<Text>();
        TurretShootingHandler turret = UnityEngine.Object.FindObjectOfType<TurretShootingHandler>();
        bool bannerShown = false, resultsShown = false;
        Assert.True(Engine.RunUntil(() =>
        {
            if (countDown.text != "" && run.CountDown.LastOrDefault() != countDown.text) run.CountDown.Add(countDown.text);
            if ((game.WaveCleared.gameObject.activeSelf && !bannerShown) || (game.Results.gameObject.activeSelf && !resultsShown))
                run.KillsAtWaveEnds.Add(GameData.Instance.getSessionKillCount());
            if (game.WaveCleared.gameObject.activeSelf && !bannerShown)
                run.Banners.Add(game.WaveCleared.RewardAmountText.text + (game.WaveCleared.AlreadyClaimedMark.activeSelf ? " claimed" : ""));
            bannerShown = game.WaveCleared.gameObject.activeSelf;
            resultsShown = game.Results.gameObject.activeSelf;
            run.TurretAimed |= turret.getTarget() != null;
            return game.Results.resultsPanel.activeSelf;
        }, 3000));
        return run;
    }

    static string[] Rewards(RewardProgressBar bar)
    {
        return bar.rewardContainers.Where(c => c.rewardContainer.activeSelf).Select(c => c.rewardAmount.text + (c.checkmark.activeSelf ? " done" : "")).ToArray();
    }

    [Fact]
    public void TheRunningEventChargesItsFeeAndItsWavesPayTheirRewardsWithAChestAtTheResults()
    {
        StartGame();
        EnteredTheEventBefore(50);
        LiveEventsMenu menu = OpenLiveEvents();
        Tap(menu.PlayButton(0));
        Assert.Equal("20", menu.EntrancePopup.entranceFeeValue.text);
        Tap(menu.StartButton);
        Assert.Equal(30, GameData.Instance.getGems());

        HordeGame game = WaitForHorde();
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<HordeEnemySpawner>().Length);
        Run run = FightToResults(game);
        Assert.Equal(new[] { "3", "2", "1", "Wave 1", "3", "2", "1", "Wave 2", "3", "2", "1", "Wave 3" }, run.CountDown);
        Assert.Equal(new[] { "x500", "x10" }, run.Banners);
        Assert.True(run.TurretAimed);
        // A wave ends once all its enemies are dead.
        Assert.Equal(new[] { 2, 4, 6 }, run.KillsAtWaveEnds);
        Assert.True(game.Results.successHeader.activeSelf);
        Assert.Equal(new[] { "x500 done", "x10 done", "x1 done" }, Rewards(game.Results.resultsScreenRewards));
        // 60 XP do not reach level 2: no level-up reward.
        Assert.False(game.Results.LevelUpRewardPanel.gameObject.activeSelf);

        Tap(game.ContinueButton);
        Assert.Equal(500, GameData.Instance.getCoins());
        Assert.Equal(40, GameData.Instance.getGems());
        Assert.True(game.ChestOpening.gameObject.activeSelf);
        Assert.Equal("EVENT_CHEST", game.ChestOpening.ChestsConfigs[0].ChestName);
        Tap(game.ChestOpening.TapToOpen.GetComponent<Button>());
        Assert.True(Engine.RunUntil(() => game.ChestOpening.ContinueButton.activeSelf, 600));
        Tap(game.ChestOpening.ContinueButton.GetComponent<Button>());
        menu = WaitForMenu();
        Assert.Equal(800, GameData.Instance.getCoins());
        Tap(menu.InfoButton(0));
        Assert.Equal(new[] { "x500 done", "x10 done", "x1 done" }, Rewards(menu.InfoPanel.RewardProgressBarHandler));
        Assert.Empty(Engine.Exceptions);

        Engine.Quit();
        Engine.Reset();
        StartGame();
        Assert.Equal(800, GameData.Instance.getCoins());
        Assert.Equal(1, GameData.Instance.getHordeHighestCompletedLevel());
        Assert.Equal(Waves * EnemiesPerWave * MissionScene.EnemyXp, GameData.Instance.getPlayerXp());
    }

    // The text a tile shows for a time that ends at end, read within the last second.
    static string[] TimeTexts(string format, long end)
    {
        long left = end - Utils.getSystemTimestamp();
        return new[] { left, left + 1 }.Select(s => string.Format(format, Utils.timeInSecondsToHMS(s))).ToArray();
    }

    [Fact]
    public void TheRemoteScheduleShowsTheRunningEventWithItsTimeLeftAndTheNextWithItsStartAndTheReminderIsSetForIt()
    {
        StartGame();
        GameData.Instance.allowedNotifications = true;
        LiveEventsMenu menu = OpenLiveEvents();

        LiveEventsHordeTileHandler running = menu.Tiles[0], next = menu.Tiles[1];
        Assert.Equal("Horde Mode", running.TitleText.text);
        Assert.Contains(running.TimeText.text, TimeTexts("Ends in {0}", RunningEventEnd));
        Assert.Equal("Horde Mode", next.TitleText.text);
        Assert.Contains(next.TimeText.text, TimeTexts("Starts in {0}", NextEventStart));

        Tap(menu.InfoButton(0));
        Assert.True(menu.InfoPanel.gameObject.activeSelf);
        Assert.Contains(menu.InfoPanel.TimeLeftText.text, TimeTexts("Ends in {0}", RunningEventEnd));
        Assert.Equal(new[] { "x500", "x10", "x1" }, Rewards(menu.InfoPanel.RewardProgressBarHandler));
        Tap(menu.InfoPanel.transform.Find("Close").GetComponent<Button>());
        Tap(menu.InfoButton(1));
        Assert.Equal(new[] { "x1000", "x20", "x2000" }, Rewards(menu.InfoPanel.RewardProgressBarHandler));

        // The next event cannot be entered before it starts; its start is the reminder's time.
        Tap(menu.PlayButton(1));
        Assert.False(menu.EntrancePopup.gameObject.activeSelf);
        var reminder = Assert.Single(PushNotificationsManager.Instance.ScheduledNotifications);
        Assert.InRange(new DateTimeOffset(reminder.FireTime).ToUnixTimeSeconds(), NextEventStart - 1, NextEventStart + 1);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheFirstEntryIsFreeTheNextCostsTheFeeAndWithTooFewGemsTheEventDoesNotStart()
    {
        StartGame();
        GameData.Instance.addGems(10, "Test", false);
        LiveEventsMenu menu = OpenLiveEvents();
        Tap(menu.PlayButton(0));
        Assert.Equal("0", menu.EntrancePopup.entranceFeeValue.text);
        Tap(menu.StartButton);
        Assert.NotNull(WaitForHorde());
        Assert.Equal(10, GameData.Instance.getGems());

        Engine.Quit();
        Engine.Reset();
        StartGame();
        menu = OpenLiveEvents();
        bool told = false;
        GameData.Instance.NotEnoughGems += () => told = true;
        Tap(menu.PlayButton(0));
        Assert.Equal("20", menu.EntrancePopup.entranceFeeValue.text);
        Tap(menu.StartButton);
        Engine.Run(60);
        Assert.True(told);
        Assert.True(menu.EntrancePopup.gameObject.activeSelf);
        Assert.Null(Game);
        Assert.Equal(10, GameData.Instance.getGems());
        Assert.Equal(1, GameData.Instance.getLiveEventPlayedCount());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void OnceThePlayedEventHasEndedItsHordeProgressIsClearedAndTheFirstEntryIsFreeAgain()
    {
        StartGame();
        // The player finished a horde level of an event that ended an hour ago.
        GameData data = GameData.Instance;
        data.increaseLiveEventPlayedCount();
        data.setHordeHighestCompletedLevel(1);
        data.setHordeEndTimestamp(Utils.getSystemTimestamp() - 3600);
        LiveEventsMenu menu = OpenLiveEvents();

        Tap(menu.InfoButton(0));
        Assert.Equal(new[] { "x500", "x10", "x1" }, Rewards(menu.InfoPanel.RewardProgressBarHandler));
        Tap(menu.PlayButton(0));
        Assert.Equal("0", menu.EntrancePopup.entranceFeeValue.text);
        Assert.Equal(0, data.getHordeHighestCompletedLevel());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AWaveWhoseSpawnersCanPlaceOnlyPartOfItsEnemiesStillEndsOnceThoseThatSpawnedAreDead()
    {
        StartGame();
        // Nearer than the enemies' collider radius of 1.1, a spawner's ring has room for one point only,
        // while the first wave asks each spawner for two.
        GameData.Instance.hordeMission.Objectives[0].MainPrefab.GetComponent<HordeModeController>().hordeSpawnerPrefab.spawnMinDistance = 0.5f;
        GameData.Instance.hordeLevelConfigs[0].waves[0].numberOfEnemiesPerSubwave = 2;

        Run run = FightToResults(Enter(OpenLiveEvents()));
        Assert.Equal(new[] { 2, 4, 6 }, run.KillsAtWaveEnds);
        Assert.Empty(Engine.Exceptions);
    }

    // Waves that double the enemies' damage: the pooled enemies back in each later wave hit twice as
    // hard too, not four or eight times.
    [Fact]
    public void EachWaveSetsItsDamageMultiplierOnThePooledEnemiesItSpawnsAgain()
    {
        StartGame();
        GameData.Instance.hordeLevelConfigs[0].waves.ForEach(wave => wave.damageMultiplier = 2f);
        HordeGame game = Enter(OpenLiveEvents());
        game.Mission.AttackButton.OnPointerDown(new PointerEventData(null));
        var modifiers = new HashSet<float>();
        Assert.True(Engine.RunUntil(() =>
        {
            foreach (HealthHandler enemy in UnityEngine.Object.FindObjectsOfType<HealthHandler>().Where(h => h.type == HealthType.TYPE_HOSTILE))
                modifiers.Add(enemy.GetComponent<AttackHandler>().dmgModifier);
            return game.Results.resultsPanel.activeSelf;
        }, 3000));
        Assert.Equal(new[] { 2f }, modifiers);
        Assert.Empty(Engine.Exceptions);
    }

    // The chest at the results opened once more with the another-chest video, while a second chest
    // waits: the first opening pays its coins and the gems refunded for draws on the skills it
    // completed, the video's opening its own, and the waiting chest still follows.
    [Fact]
    public void TheAnotherChestVideoPaysTheShownChestAndKeepsTheOneWaitingAfterIt()
    {
        StartGame();
        GameData.Instance.completeTutorial();
        new GameObject("AdvertisementManager").AddComponent<AdvertisementManager>();
        HordeGame game = Enter(OpenLiveEvents());
        // Every skill one token short of complete: a card's first token completes it, and the chest's
        // other draws are refunded as gems.
        foreach (Skill skill in GameData.Instance.getSkills().SkillsDictionary.Values)
        {
            int missing = skill.GetAmountOfTokensNeededToMax() - skill.GetAggregatedAmountOfTokens();
            if (missing > 1) GameData.Instance.addTokens(skill.Id, missing - 1);
        }
        ChestOpeningPanelHandler panel = game.ChestOpening;
        panel.ChestsConfigs = new List<TokenCurrencyChest> { Configs.Chest, Configs.Chest };
        panel.gameObject.SetActive(true);
        Tap(panel.TapToOpen.GetComponent<Button>());
        Assert.True(Engine.RunUntil(() => panel.DoubleChestButton.activeSelf, 600));
        int refunded = int.Parse(panel.BonusGemsAmountText.text);
        Assert.True(refunded > 0);

        panel.AnotherChestClicked();
        Assert.True(Engine.RunUntil(() => panel.TapToOpen.activeSelf, 300));
        Assert.Equal(300, GameData.Instance.getCoins());
        Assert.Equal(refunded, GameData.Instance.getGems());
        Assert.Equal(2, panel.ChestsConfigs.Count);
        Tap(panel.TapToOpen.GetComponent<Button>());
        Assert.True(Engine.RunUntil(() => panel.ContinueButton.activeSelf, 600));
        refunded += int.Parse(panel.BonusGemsAmountText.text);
        Tap(panel.ContinueButton.GetComponent<Button>());
        Assert.Equal(600, GameData.Instance.getCoins());
        Assert.Equal(refunded, GameData.Instance.getGems());
        Assert.Single(panel.ChestsConfigs);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AFinishedHordeLevelPlayedAgainPaysNoWaveRewardsAgain()
    {
        StartGame();
        EnteredTheEventBefore(50);
        GameData.Instance.setHordeHighestCompletedLevel(1);
        HordeGame game = Enter(OpenLiveEvents());

        Run run = FightToResults(game);
        Assert.Equal(new[] { "x500 claimed", "x10 claimed" }, run.Banners);
        Tap(game.ContinueButton);
        Assert.False(game.ChestOpening.gameObject.activeSelf);
        Assert.Equal(0, GameData.Instance.getCoins());
        Assert.Equal(30, GameData.Instance.getGems());
        Assert.Equal(1, GameData.Instance.getHordeHighestCompletedLevel());
        WaitForMenu();
        Assert.Empty(Engine.Exceptions);
    }
}
