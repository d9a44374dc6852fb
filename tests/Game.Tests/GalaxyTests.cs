using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

// The galaxy map shows the save's progress and Play takes the chosen level to the game.
public class GalaxyTests : GameTest
{
    // The first scene starts the game (loading the save) and reaches the main menu.
    internal static void StartGame()
    {
        ReachMenu();
        GalaxyScene.SetConfigs();
    }

    // The main menu's galaxy map, opened after the player has done the tutorial and completedLevels levels.
    internal static GalaxyScene OpenGalaxy(int completedLevels)
    {
        StartGame();
        GameData.Instance.completeTutorial();
        GameData.Instance.setCompletedLevels(completedLevels);
        return OpenMap();
    }

    internal static GalaxyScene OpenMap()
    {
        var galaxy = GalaxyScene.Create();
        Engine.Run(60);
        return galaxy;
    }

    // The player presses Play; the game scene is reached once the transition ends.
    internal static bool PlayReachesTheGame(GalaxyScene galaxy)
    {
        MenuScene.Tap(galaxy.Ui.PlayButton);
        return Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Game" && !TransitionManager.Instance.isTransitioning(), 300);
    }

    // Back to the main menu, whose galaxy map the scene file builds again.
    static GalaxyScene BackToTheMap()
    {
        GameData.Instance.exitToMenu();
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 300));
        return OpenMap();
    }

    static string[] Markers(GalaxyScene galaxy)
    {
        return galaxy.MissionMarkers.Select(m => m.CustomText.text + (m.IsBrowsable() ? "" : " locked")).ToArray();
    }

    // A tap on a marker, handed by the event system to the handler above the touched object.
    static void TapMarker(ProgressIndicatorElement marker)
    {
        marker.GetComponentInParent<HorizontalBrowser>().OnPointerClick(new PointerEventData(EventSystem.current) { rawPointerPress = marker.gameObject });
    }

    [Fact]
    public void ATapOnAMarkerChoosesItsLevelForPlay()
    {
        // Levels 0-6 are won: the map is on level 7 of system 2 (levels 6-8).
        var galaxy = OpenGalaxy(7);
        Assert.Equal(new[] { "7", "8", "9 locked" }, Markers(galaxy));
        TapMarker(galaxy.MissionMarkers[0]);
        Assert.Equal(6, galaxy.Manager.GetCurrentLevelToPlay());
        Assert.True(PlayReachesTheGame(galaxy));
        Assert.Equal(6, GameData.Instance.getSessionLevel());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ALockedMarkerCannotBeChosen()
    {
        var galaxy = OpenGalaxy(7);
        TapMarker(galaxy.MissionMarkers[2]);
        galaxy.Ui.PlanetProgressIndicator.Browser.ActivateElement(galaxy.MissionMarkers[2]);
        Assert.Equal(7, galaxy.Manager.GetCurrentLevelToPlay());
        Assert.True(PlayReachesTheGame(galaxy));
        Assert.Equal(7, GameData.Instance.getSessionLevel());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheBossPanelShowsTheGoalsOfTheBossOnTheMap()
    {
        StartGame();
        GameData.Instance.completeTutorial();
        GameData.Instance.setCompletedLevels(8);
        var fights = GameData.Instance.campaign.BossFights;
        fights[0].starConditions[0] = BossScene.Asset<LifeMaintainStarCondition>(c => c.minimumLifeLevel = 0.5f);
        fights[2].starConditions[0] = BossScene.Asset<LifeMaintainStarCondition>(c => c.minimumLifeLevel = 0.8f);
        GameData.Instance.setStar(0, 0);

        // The map opens on level 8, system 2's boss; the session still holds level 0 of system 0.
        var galaxy = OpenMap();
        var panel = galaxy.Ui.bossPanel;
        Assert.True(panel.gameObject.activeSelf);
        Assert.Equal("Keep your health above 80%", panel.starConditionRows[0].description.text);
        Assert.False(panel.starConditionRows[0].starIcon.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheMapOpensOnTheNextLevelAndPlayStartsIt()
    {
        StartGame();
        GameData.Instance.completeTutorial();
        GameData.Instance.setCompletedLevels(4);
        GameData.Instance.setStar(0, 0);
        GameData.Instance.setStar(0, 2);
        var galaxy = OpenMap();

        // Sectors 0 and 1 are built; the map is zoomed into sector 0, system 1, on level 4 (shown as "5").
        Assert.Equal(new[] { 2, 2 }, galaxy.Sectors.AllCreatedSectors.Select(s => s.Systems.Count));
        Assert.Equal(GalaxyManager.ViewType.SystemView, galaxy.Manager.GetCurrentViewType());
        Assert.Equal(4, galaxy.Manager.GetCurrentLevelToPlay());
        Assert.Equal(new[] { "4", "5", "6 locked" }, Markers(galaxy));
        Assert.StartsWith("PLANET ", galaxy.Ui.PlanetNameText.text);
        // Sector 1 is locked; the completed boss system 0 flies its flag with the 2 stars won there.
        var systems = galaxy.Sectors.AllCreatedSectors.SelectMany(s => s.Systems).ToList();
        Assert.Equal(new[] { false, false, true, true }, systems.Select(s => s.LockerInstance.activeSelf));
        Assert.Equal(2, systems[0].CompleteSystemIndicator.transform.Find("FlagImage").childCount);
        Assert.Null(systems[1].CompleteSystemIndicator);

        Assert.True(PlayReachesTheGame(galaxy));
        Assert.Equal(4, GameData.Instance.getSessionLevel());
        Assert.Equal(PlanetIds.PLANET_DESERT, GameData.Instance.getSessionPlanet());
        Assert.False(GameData.Instance.isPlayingPreviousCompletedLevel());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PlacesPastTheProgressAreLocked()
    {
        var galaxy = OpenGalaxy(0);
        MenuScene.Tap(galaxy.Ui.BackButton);
        Engine.Run(60);
        Assert.Equal(GalaxyManager.ViewType.SectorView, galaxy.Manager.GetCurrentViewType());

        // System 1 can be looked at, but its zoom button is locked.
        galaxy.Manager.ZoomToSystem(1, GalaxyManager.AnimationType.Immediately);
        Assert.False(galaxy.ZoomButton.ButtonObject.enabled);
        MenuScene.Tap(galaxy.ZoomButton.gameObject);
        Engine.Run(60);
        Assert.Equal(GalaxyManager.ViewType.SectorView, galaxy.Manager.GetCurrentViewType());

        // Sector 1 cannot be entered before sector 0 is completed.
        galaxy.Manager.ZoomToSystem(2, GalaxyManager.AnimationType.Immediately);
        Assert.Equal(0, galaxy.Manager.GetCurrentSectorIndex());
        Assert.Equal(1, galaxy.Manager.GetCurrentSystemIndex());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BackFromAMissionTheMapShowsTheReplayedLevelOrMovesOnAfterAWin()
    {
        // Levels 0-4 are done: the map is on level 5, the last of system 1. Level 3 is chosen again.
        var galaxy = OpenGalaxy(5);
        Assert.Equal(5, galaxy.Manager.GetCurrentLevelToPlay());
        galaxy.Ui.PlanetProgressIndicator.Browser.ActivateElement(galaxy.MissionMarkers[0]);
        Assert.True(PlayReachesTheGame(galaxy));
        Assert.Equal(3, GameData.Instance.getSessionLevel());
        Assert.True(GameData.Instance.isPlayingPreviousCompletedLevel());
        galaxy = BackToTheMap();
        Assert.Equal(3, galaxy.Manager.GetCurrentLevelToPlay());

        // Level 5 is won: the map zooms out of system 1 and into the first level of sector 1.
        galaxy.Ui.PlanetProgressIndicator.Browser.ActivateElement(galaxy.MissionMarkers[2]);
        Assert.True(PlayReachesTheGame(galaxy));
        Assert.Equal(5, GameData.Instance.getSessionLevel());
        GameData.Instance.setLevelAsCompleted(5);           // the mission is won, as LevelController records it
        GalaxyManager.PerformAnimationAfterPlanetComplete = true;
        galaxy = BackToTheMap();
        Assert.True(Engine.RunUntil(() => galaxy.Manager.GetCurrentViewType() == GalaxyManager.ViewType.SystemView && !GalaxyUIHandler.IsUILocked, 300));
        Assert.Equal(1, galaxy.Manager.GetCurrentSectorIndex());
        Assert.Equal(6, galaxy.Manager.GetCurrentLevelToPlay());
        Assert.Equal(new[] { "7", "8 locked", "9 locked" }, Markers(galaxy));
        Assert.Empty(Engine.Exceptions);
    }
}

// The stars won on bosses are counted from the save; past the first sector the ultra boss waits for enough.
public class UltraBossTests : GameTest
{
    // Sector 1's ultra boss (level 11) needs 6 stars (the remote DifficultyBalance list "0,6").
    static GalaxyScene RestartAndOpenMap()
    {
        GameData.Instance.savePlayerData();
        Engine.Reset();
        GalaxyTests.StartGame();
        return GalaxyTests.OpenMap();
    }

    [Fact]
    public void StarsAreCountedAndTheUltraBossUnlocksWithEnough()
    {
        GalaxyTests.StartGame();
        GameData.Instance.completeTutorial();
        GameData.Instance.setCompletedLevels(11);
        GameData.Instance.setStar(0, 0);
        GameData.Instance.setStar(1, 2);
        GameData.Instance.setStar(2, 1);
        GameData.Instance.setStar(2, 1);                    // a star won again is not counted twice
        var galaxy = RestartAndOpenMap();

        Assert.Equal(11, galaxy.Manager.GetCurrentLevelToPlay());
        Assert.True(galaxy.LockedStars.ParentObject.activeSelf);
        Assert.False(galaxy.UnlockedStars.ParentObject.activeSelf);
        Assert.Equal("3 / 6", galaxy.LockedStars.starCounterText.text);
        Assert.Equal(0.5f, galaxy.LockedStars.fillBar.fillAmount);
        Assert.True(galaxy.Ui.NeedMoreStarsPopup.activeSelf);
        MenuScene.Tap(galaxy.Ui.PlayButton);
        Engine.Run(60);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

        GameData.Instance.setStar(0, 1);
        GameData.Instance.setStar(1, 0);
        GameData.Instance.setStar(2, 2);
        galaxy = RestartAndOpenMap();

        Assert.False(galaxy.LockedStars.ParentObject.activeSelf);
        Assert.True(galaxy.UnlockedStars.ParentObject.activeSelf);
        Assert.Equal("6", galaxy.UnlockedStars.starCounterText.text);
        Assert.Equal("Go to planet 12\nto face Xeldar", galaxy.UnlockedStars.proceedToPlanetText.text);
        Assert.False(galaxy.Ui.NeedMoreStarsPopup.activeSelf);
        Assert.True(GalaxyTests.PlayReachesTheGame(galaxy));
        Assert.Equal(11, GameData.Instance.getSessionLevel());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void OnlyTheUltraBossPastTheFirstSectorWaitsForStars()
    {
        // Sector 0's ultra boss (level 5) needs no stars.
        var galaxy = GalaxyTests.OpenGalaxy(5);
        Assert.Equal(5, galaxy.Manager.GetCurrentLevelToPlay());
        Assert.False(galaxy.Ui.NeedMoreStarsPopup.activeSelf);
        Assert.True(galaxy.UnlockedStars.ParentObject.activeSelf);

        // Without stars in sector 1, the level before its ultra boss is still played.
        GameData.Instance.setCompletedLevels(11);
        galaxy.Manager.ZoomToSector(1, GalaxyManager.AnimationType.Immediately);
        galaxy.Manager.ZoomToLevel(10, GalaxyManager.AnimationType.Immediately);
        Assert.False(galaxy.Ui.NeedMoreStarsPopup.activeSelf);
        Assert.True(GalaxyTests.PlayReachesTheGame(galaxy));
        Assert.Equal(10, GameData.Instance.getSessionLevel());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ABeatenUltraBossFliesOnOnceAndTheMapShowsTheNextSector()
    {
        GalaxyTests.StartGame();
        GameData.Instance.completeTutorial();
        GameData.Instance.setCompletedLevels(5);
        // Back from a first win over sector 0's ultra boss, as LevelController leaves the session.
        GameData.Instance.setSessionDataForLevel(5, PlanetIds.PLANET_DESERT);
        GameData.Instance.SetShouldUltraBossDropAnimationPlay(true);
        GameData.Instance.setLevelAsCompleted(5);
        GalaxyManager.PerformAnimationAfterPlanetComplete = true;
        var galaxy = GalaxyTests.OpenMap();
        var ultraBoss = Object.FindObjectOfType<UltraBossGaalxyController>();

        Assert.True(ultraBoss.IsUltraBossAnimationPlaying);
        MenuScene.Tap(galaxy.Ui.PlayButton);
        Assert.True(Engine.RunUntil(() => !ultraBoss.IsUltraBossAnimationPlaying, 1200));
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.False(GameData.Instance.GetShouldUltraBossDropAnimationPlay());
        Assert.Equal(GalaxyManager.ViewType.SectorView, galaxy.Manager.GetCurrentViewType());
        Assert.Equal(1, galaxy.Manager.GetCurrentSectorIndex());
        Assert.Equal(0, galaxy.Manager.GetCurrentSystemIndex());
        Assert.Empty(Engine.Exceptions);
    }
}
