/*
 * Builds bare UI objects for the menu's small screens and checks what each one does through the
 * opened URLs, GameData flags, popup state and sent analytics events. Objects whose fields must be
 * set first are created inactive, so their components start with those fields in place once
 * activated. The connection tests switch Application.internetReachability and set it back in
 * finally, so later tests see a reachable device.
 */
using System.Collections.Generic;
using System.Linq;
using Swim.Social;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// The menu's small screens: rate us opens the store page, the support button a mail with the
// player's ids, the credits close with the back key, the loading screen's robot says a comment, and the
// no-connection popup shows while the device is offline.
public class SmallScreensTests : GameTest
{
    /// <summary>
    /// Creates a GameObject with a RectTransform and parents it without keeping its world position.
    /// Its active state is set before T is added, so with active false, T's activation callbacks
    /// wait until the caller activates the object. Returns the new component.
    /// </summary>
    static T Ui<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go.AddComponent<T>();
    }

    [Fact]
    public void RateUsSupportCreditsAndTheLoadingRobotReachTheirResults()
    {
        ReachMenu();
        // Waits up to 300 frames for the social SDK to check in, because the support mail carries
        // its AccountID.
        Assert.True(Engine.RunUntil(() => SocialSDK.Instance != null && SocialSDK.Instance.IsCheckedIn, 300));

        var rateUs = Ui<RateUsPopupHandler>("RateUsPopup", active: false);
        // The popup uses its own object as container, so closing it deactivates the root checked
        // below.
        rateUs.PopupContainer = rateUs.gameObject;
        rateUs.gameObject.SetActive(true);
        rateUs.RateUsButtonClicked();
        Assert.StartsWith("https://play.google.com/store/apps/details?id=", Application.OpenedUrls.Last());
        Assert.False(rateUs.gameObject.activeSelf);
        Assert.True(GameData.Instance.SawRateUsPopup);

        Ui<SupportButton>("SupportButton").SupportButtonClicked();
        string mail = Application.OpenedUrls.Last();
        Assert.StartsWith("mailto:support@game-support.example?subject=Space%20Pioneer%20Feedback&body=", mail);
        Assert.Contains("UserID%3A%20" + SocialSDK.Instance.AccountID + "%0A", mail);

        var credits = Ui<CreditsPanel>("CreditsPanel", active: false);
        credits.gameObject.SetActive(true);
        // The back action returns true while it has a panel to close (the credits here) and false
        // once there is none.
        Assert.True(GameData.Instance.executeAndroidBackButtonAction());
        Assert.False(credits.gameObject.activeSelf);
        Assert.False(GameData.Instance.executeAndroidBackButtonAction());

        // The robot gets its clip registered on an Animation and a Typewriter with a Text child
        // before it is activated. Ninety frames later it must be playing the clip and showing one
        // of the localized comments ROBO_COMMENTS_0 to ROBO_COMMENTS_29.
        var robot = Ui<LoadingScreenRobot>("LoadingRobot", active: false);
        robot.LoadingAnimation = new AnimationClip { name = "RobotTalk" };
        var animation = robot.gameObject.AddComponent<Animation>();
        animation.AddClip(robot.LoadingAnimation, robot.LoadingAnimation.name);
        robot.Typewriter = Ui<Typewriter>("Speech", robot.transform);
        robot.Typewriter.targetText = Ui<Text>("Text", robot.Typewriter.transform);
        robot.gameObject.SetActive(true);
        Engine.Run(90);
        Assert.True(animation.IsPlaying("RobotTalk"));
        string comment = robot.Typewriter.targetText.text;
        Assert.Contains(comment, Enumerable.Range(0, 30).Select(i => Localizer.text("ROBO_COMMENTS_" + i)));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheNoConnectionPopupShowsWhileTheDeviceIsOffline()
    {
        ReachMenu();
        // The check sits on an inactive object, so the popup and its texts can be wired before the
        // check starts.
        var menu = new GameObject("MenuStateManager");
        menu.SetActive(false);
        var check = menu.AddComponent<CheckInternetConnection>();
        var popup = check.noConnectionPopup = Ui<PopupHandler>("Popup", active: false);
        popup.TitleText = Ui<Text>("Title", popup.transform);
        popup.MessageText = Ui<Text>("Message", popup.transform);
        popup.PositiveButton = Ui<Button>("Retry", popup.transform);
        // The retry button gets a Text child, which is where the RETRY label is expected.
        Ui<Text>("Label", popup.PositiveButton.transform);
        menu.SetActive(true);
        Engine.Run(5);
        Assert.False(popup.IsOpened());

        try
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            Engine.Run(1);
            Assert.True(popup.IsOpened());
            Assert.Equal("NO CONNECTION", popup.TitleText.text);
            Assert.Equal("RETRY", popup.PositiveButton.GetComponentInChildren<Text>().text);
            Assert.Contains(SwrveComponent.Instance.SDK.SentEvents, e => e.Name == "internet.connectionOff");

            // Retry while the device is still offline leaves the popup open.
            MenuScene.Tap(popup.PositiveButton);
            Engine.Run(1);
            Assert.True(popup.IsOpened());

            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // Retry once the device is reachable closes the popup within five frames.
            MenuScene.Tap(popup.PositiveButton);
            Engine.Run(5);
            Assert.False(popup.IsOpened());
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
        // Two connectionOff events are sent over this run, against one in the native-popup test,
        // where the device just stays offline.
        Assert.Equal(2, SwrveComponent.Instance.SDK.SentEvents.Count(e => e.Name == "internet.connectionOff"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheNativeNoConnectionPopupOpensOnceWhileTheDeviceStaysOffline()
    {
        ReachMenu();
        // This remote resource switches the check to the native popup; under it, ten offline
        // frames send the connectionOff event only once.
        SwrveComponent.Instance.SDK.ResourceManager.UserResources["InternetConnectionPopup"] = new Dictionary<string, string> { { "ShowNativePopup", "true" } };
        var check = new GameObject("MenuStateManager").AddComponent<CheckInternetConnection>();
        check.noConnectionPopup = Ui<PopupHandler>("Popup", active: false);
        Engine.Run(5);

        try
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            Engine.Run(10);
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
        Assert.Equal(1, SwrveComponent.Instance.SDK.SentEvents.Count(e => e.Name == "internet.connectionOff"));
        Assert.Empty(Engine.Exceptions);
    }
}
