using UnityEngine.StandIn;
using Xunit;

// J2: the main menu of a returning player opens on the galaxy map's panel, shows its queued popup,
// switches panels from the navigation bar, and the back key closes the top window or asks to quit.
public class MainMenuTests : GameTest
{
    [Fact]
    public void MenuShowsItsPanelAndQueuedPopupSwitchesPanelsAndBackKeyClosesOrAsksToQuit()
    {
        MenuScene.StartGame();
        MenuScene.ReturningPlayer(5);
        var menu = MenuScene.Load();
        Assert.True(menu.MainPanel.gameObject.activeSelf);
        Assert.False(menu.GearPanel.gameObject.activeSelf);

        // The rate-us popup is queued for a player who has just won mission 5; the back key closes it.
        Assert.True(menu.RateUsPopup.activeSelf);
        MenuScene.PressBack();
        Assert.False(menu.RateUsPopup.activeSelf);
        Assert.True(GameData.Instance.SawRateUsPopup);

        MenuScene.Tap(menu.GearButton);
        Engine.Run(10);
        Assert.True(menu.GearPanel.gameObject.activeSelf);
        Assert.False(menu.MainPanel.gameObject.activeSelf);

        // Back on another panel returns to the map, where it first leaves the system view.
        MenuScene.PressBack();
        Assert.True(menu.MainPanel.gameObject.activeSelf);
        Assert.False(menu.GearPanel.gameObject.activeSelf);
        MenuScene.PressBack();
        Engine.RunUntil(() => GalaxyManager.Instance.GetCurrentViewType() == GalaxyManager.ViewType.SectorView && !GalaxyUIHandler.IsUILocked, 200);
        Assert.False(menu.Popup.IsOpened());

        MenuScene.PressBack();
        Assert.True(menu.Popup.IsOpened());
        Assert.Equal("Quit", menu.Popup.TitleText.text);
        Assert.Equal("Do you want to quit the game?", menu.Popup.MessageText.text);
        MenuScene.Tap(menu.Popup.NegativeButton);
        Assert.False(menu.Popup.IsOpened());
        Assert.Empty(Engine.Exceptions);
    }

    // Each queued popup shows only once and only for its mission: the rate-us prompt after mission 5
    // and not again once seen.
    [Fact]
    public void QueuedPopupShowsOnlyAtItsMissionAndOnce()
    {
        MenuScene.StartGame();
        MenuScene.ReturningPlayer(4);
        var menu = MenuScene.Load();
        MenuScene.Wait(1);
        Assert.False(menu.RateUsPopup.activeSelf);

        Engine.Reset();
        MenuScene.StartGame();
        GameData.Instance.setCompletedLevels(5);
        GameData.Instance.SawRateUsPopup = true;
        menu = MenuScene.Load();
        MenuScene.Wait(1);
        Assert.False(menu.RateUsPopup.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }
}
