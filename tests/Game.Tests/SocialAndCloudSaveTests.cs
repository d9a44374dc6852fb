/*
 * Runs the menu on one or two devices and checks check-in, Facebook linking, profile upload and
 * restore, sign-in after a restart, and Play Games achievements. Environment variables select the
 * server store file, the device id and, for the second device, its own persistent data folder.
 * Engine.Quit followed by Engine.Reset ends one device's session before the next starts. RunUntil
 * with a frame limit turns a wait that never ends into a failed assertion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Swim.Social;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

// The first scene's social managers check the device in to the game's server (SWIMManager with the
// Swim stand-in) and sign in to Facebook and Play Games (SocialManager, FBManager). The menu's Facebook
// button links the account and a trip to a mission uploads the profile; a second device that signs in
// with the same Facebook user is offered that progress and downloads it.
public class SocialAndCloudSaveTests : GameTest
{
    /// <summary>
    /// Loads the menu as a returning player with the given number of wins, then waits up to 300
    /// frames for check-in so that AccountID can be read.
    /// </summary>
    static MenuScene OpenMenu(int wonMissions)
    {
        MenuScene.StartGame();
        MenuScene.ReturningPlayer(wonMissions);
        MenuScene menu = MenuScene.Load();
        Assert.True(Engine.RunUntil(() => SocialSDK.Instance != null && SocialSDK.Instance.IsCheckedIn, 300));
        return menu;
    }

    /// <summary>
    /// Waits up to 600 frames for the scene to be active and the transition to finish.
    /// </summary>
    static void GoTo(string scene)
    {
        TransitionManager.Instance.transitionTo(scene);
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == scene && !TransitionManager.Instance.isTransitioning(), 600));
    }

    [Fact]
    public void SigningInUploadsTheProfileAndASecondDeviceRestoresIt()
    {
        // Both devices reach the same server.
        Environment.SetEnvironmentVariable("SWIM_STANDIN_STORE", Path.Combine(DataPath, "server.json"));
        try
        {
            // The first device links Facebook with 500 extra coins and then enters the Game scene,
            // after which its profile is expected on the server.
            Environment.SetEnvironmentVariable("SWIM_STANDIN_DEVICE_ID", "phone-1");
            MenuScene menu = OpenMenu(3);
            int account = SocialSDK.Instance.AccountID;
            GameData.Instance.addCoins(500, "test", false);
            menu.State.ToggleFacebookLoginLogout();
            Engine.Run(30);
            Assert.True(FBManager.IsLoggedIn);
            Assert.Equal("local-user", GameData.Instance.GetPlayerFaceBookID());
            GoTo("Game");
            Engine.Run(10);
            Assert.Empty(Engine.Exceptions);

            Engine.Quit();
            Engine.Reset();
            string secondDevice = Path.Combine(DataPath, "phone-2");
            Directory.CreateDirectory(secondDevice);
            // The second device gets its own data folder and device id, so it starts with a
            // different account and no coins.
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", secondDevice);
            Environment.SetEnvironmentVariable("SWIM_STANDIN_DEVICE_ID", "phone-2");
            menu = OpenMenu(0);
            Assert.NotEqual(account, SocialSDK.Instance.AccountID);
            Assert.Equal(0, GameData.Instance.getCoins());

            menu.State.ToggleFacebookLoginLogout();
            Engine.Run(30);
            Assert.True(menu.Popup.IsOpened());
            Assert.Equal("This Facebook account already has saved progress. Continue with that progress?", menu.Popup.MessageText.text);
            MenuScene.Tap(menu.Popup.PositiveButton);
            // Accepting the prompt downloads the first device's profile: its 500 coins, highest
            // completed level 2 for three won missions, and its account id. The game then returns
            // to MainMenu.
            Assert.True(Engine.RunUntil(() => GameData.Instance.getCoins() == 500, 300));
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && !TransitionManager.Instance.isTransitioning(), 600));
            Assert.Equal(2, GameData.Instance.getHighestCompletedLevel());
            Assert.Equal(account, SocialSDK.Instance.AccountID);
            Assert.Empty(Engine.Exceptions);
        }
        finally
        {
            Environment.SetEnvironmentVariable("SWIM_STANDIN_STORE", null);
            Environment.SetEnvironmentVariable("SWIM_STANDIN_DEVICE_ID", null);
        }
    }

    [Fact]
    public void APlayerStaysSignedInAfterARestartUntilLoggingOut()
    {
        MenuScene menu = OpenMenu(3);
        int account = SocialSDK.Instance.AccountID;
        menu.State.ToggleFacebookLoginLogout();
        Engine.Run(30);

        Engine.Quit();
        Engine.Reset();
        // After the restart, the Facebook sign-in and the account come back without another tap.
        menu = OpenMenu(3);
        Assert.True(FBManager.IsLoggedIn);
        Assert.Equal(account, SocialSDK.Instance.AccountID);

        // A second tap within a second of the first is ignored.
        menu.State.ToggleFacebookLoginLogout();
        menu.State.ToggleFacebookLoginLogout();
        Engine.Run(5);
        // The two taps count as a single logout, which leaves no Facebook id.
        Assert.False(FBManager.IsLoggedIn);
        Assert.Equal(string.Empty, GameData.Instance.GetPlayerFaceBookID());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AchievementsAreReportedForThePlayGamesUser()
    {
        ReachMenu();
        // The achievements list that Play Games shows is written to the log here.
        var shown = new List<string>();
        // Collects every log message, so the last one can be compared.
        Application.LogCallback listen = (message, stack, type) => shown.Add(message);
        Application.logMessageReceived += listen;
        try
        {
            ConsoleCommandManager.ExecuteCommand("unlockAchievement rookie");
            SocialManager.Instance.ShowAchievements();
            Assert.Equal("PlayGamesServicesManager: achievements: ACHIEVEMENT_ID_ROOKIE", shown[shown.Count - 1]);

            // After logging out of Play Games, the hunter unlock does not reach the list, and the
            // last log line stays the rookie one.
            SocialManager.Instance.LogoutPlayGameServices();
            ConsoleCommandManager.ExecuteCommand("unlockAchievement hunter");
            SocialManager.Instance.ShowAchievements();
            Assert.Equal("PlayGamesServicesManager: achievements: ACHIEVEMENT_ID_ROOKIE", shown[shown.Count - 1]);
        }
        finally
        {
            // Removed in finally so the listener does not outlive the test.
            Application.logMessageReceived -= listen;
        }
        Assert.Empty(Engine.Exceptions);
    }
}
