using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// The menu's live-event controller schedules a local reminder for the next event once the player has
// allowed notifications; the shop's free-coins badge (and the counter of badges scrolled out of view)
// shows while the daily free coins can be claimed.
public class NotificationsTests : GameTest
{
    // The menu's live-events panel; its Start schedules the reminder.
    static void OpenMenuWithLiveEvents()
    {
        new GameObject("LiveEvents").AddComponent<LiveEventsController>();
        Engine.Run(2);
    }

    [Fact]
    public void TheLiveEventReminderIsScheduledOnceTheFirstTimeItIsAllowed()
    {
        ReachMenu();
        OpenMenuWithLiveEvents();
        Assert.Empty(PushNotificationsManager.Instance.ScheduledNotifications);

        // The daily reward tutorial's last step asks the player to allow notifications.
        PushNotificationsManager.Instance.Register();
        GameData.Instance.allowedNotifications = true;
        Engine.Quit();
        Engine.Reset();
        ReachMenu();
        OpenMenuWithLiveEvents();
        var reminder = Assert.Single(PushNotificationsManager.Instance.ScheduledNotifications);
        Assert.Equal(LocalPushNotificationIds.NOTIFY_LIVE_EVENTS, reminder.Id);
        Assert.Equal("A new live event has started. Come and play!", reminder.Body);
        // The upcoming event of the remote schedule starts on 2099-06-01.
        Assert.Equal(new DateTime(2099, 6, 1), reminder.FireTime.Date);

        Engine.Quit();
        Engine.Reset();
        ReachMenu();
        OpenMenuWithLiveEvents();
        Assert.Empty(PushNotificationsManager.Instance.ScheduledNotifications);
        Assert.Empty(Engine.Exceptions);
    }

    class ShopRow
    {
        public ShopOfferwallTileHandler FreeCoinsTile;
        public GameObject Badge;
        public GameObject RightCounter;
        public Text RightCounterText;
    }

    static T Ui<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    // The shop's scroll view: a 600 wide viewport, the free-coins tile beyond its right edge with its
    // badge, and the counter of badges out of view.
    static ShopRow OpenShop()
    {
        var row = new ShopRow();
        var view = new GameObject("ShopScrollView", typeof(RectTransform));
        view.SetActive(false);
        var viewport = Ui<RectTransform>("Viewport", view.transform);
        viewport.sizeDelta = new Vector2(600f, 200f);
        var content = Ui<RectTransform>("Content", viewport);

        row.FreeCoinsTile = ShopScene.OfferwallTile(ShopScene.Item("FREE_COINS", coins: 100), content);
        var tile = (RectTransform)row.FreeCoinsTile.transform;
        tile.localPosition = new Vector3(900f, 0f, 0f);

        var badge = Ui<FreeCoinsNotificationHandler>("FreeCoinsBadge", tile);
        row.Badge = badge.NotificationImage = Ui<Image>("Image", badge.transform).gameObject;

        var counter = Ui<NotificationCounter>("NotificationCounter", view.transform);
        counter.Viewport = viewport;
        counter.ScrollContent = content;
        counter.Notifications = new NotificationHandler[] { badge };
        counter.ShopTiles = new[] { tile };
        counter.LeftCounter = Ui<Image>("LeftCounter", counter.transform).gameObject;
        counter.LeftCounterText = Ui<Text>("Text", counter.LeftCounter.transform);
        row.RightCounter = Ui<Image>("RightCounter", counter.transform).gameObject;
        row.RightCounterText = counter.RightCounterText = Ui<Text>("Text", row.RightCounter.transform);
        counter.RightCounter = row.RightCounter;

        view.SetActive(true);
        Engine.Run(30);
        return row;
    }

    [Fact]
    public void TheFreeCoinsBadgeShowsUntilTheDailyCoinsAreClaimed()
    {
        ReachMenu();
        ShopRow shop = OpenShop();
        Assert.True(shop.Badge.activeSelf);
        Assert.Equal("1", shop.RightCounterText.text);
        Assert.Equal(Vector3.one, shop.RightCounter.transform.localScale);

        shop.FreeCoinsTile.ClaimButtonClicked();
        Engine.Run(30);
        Assert.Equal(100, GameData.Instance.getCoins());
        Assert.False(shop.Badge.activeSelf);
        Assert.Equal(Vector3.zero, shop.RightCounter.transform.localScale);

        Engine.Quit();
        Engine.Reset();
        ReachMenu();
        shop = OpenShop();
        Assert.False(shop.Badge.activeSelf);
        Assert.True(shop.FreeCoinsTile.FreeCoinsTimerFade.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }
}
