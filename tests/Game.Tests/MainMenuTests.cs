using UnityEngine.StandIn;
using Xunit;

// The main menu of a returning player opens on the galaxy map's panel, shows its queued popup,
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

    [Fact]
    public void ASecondBackClosesTheQuitPopup()
    {
        MenuScene.StartGame();
        MenuScene.ReturningPlayer(4);
        var menu = MenuScene.Load();
        // Back leaves the system view, then asks to quit.
        MenuScene.PressBack();
        Engine.RunUntil(() => GalaxyManager.Instance.GetCurrentViewType() == GalaxyManager.ViewType.SectorView && !GalaxyUIHandler.IsUILocked, 200);

        MenuScene.PressBack();
        Assert.True(menu.Popup.IsOpened());
        MenuScene.PressBack();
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

    // The name popup: accept saves the typed name (trimmed; under 3 letters it falls back to the old
    // one) and the top bar shows it; randomize offers a new one; only the close button closes it.
    [Fact]
    public void NamePopupSavesTheTypedNameAndStaysOpenUntilClosed()
    {
        MenuScene.StartGame();
        MenuScene.ReturningPlayer(2);
        var menu = MenuScene.Load();
        string oldName = GameData.Instance.getPlayerName();
        menu.State.ShowPopupChooseName();
        PopupHandler popup = menu.Popup;
        Assert.Equal(oldName, popup.mainInputField.text);

        MenuScene.Tap(popup.NegativeButton);
        Assert.NotEqual(oldName, popup.mainInputField.text);
        Type(popup, "Ze");
        Assert.Equal(oldName, popup.mainInputField.text);
        Type(popup, "  Zed ");
        MenuScene.Tap(popup.PositiveButton);
        Assert.Equal("Zed", GameData.Instance.getPlayerName());
        Assert.Equal("Zed", menu.TopBar.playerNameText.text);
        Assert.True(popup.IsOpened());

        MenuScene.Tap(popup.CloseButton);
        Assert.False(popup.IsOpened());
        Assert.Empty(Engine.Exceptions);

        Engine.Reset();
        MenuScene.StartGame();
        Assert.Equal("Zed", GameData.Instance.getPlayerName());
    }

    static void Type(PopupHandler popup, string text)
    {
        popup.mainInputField.text = text;
        popup.mainInputField.onEndEdit.Invoke(text);
    }
}
