/*
 * Runs a solo mission and then a co-op mission in one test and checks who fights beside the
 * player. The solo part waits for a RobotFriendController and for a kill. After Engine.Reset, the
 * co-op part builds the galaxy map's multiplayer panel by hand, waits for it to report players
 * found, and starts level 0 with it. It then expects two ghosts, one named after a listed partner,
 * a kill and no robot. Each wait is bounded in frames, and each part ends by asserting that
 * Engine.Exceptions is empty.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// Allies: the robot buddy joins a solo mission and co-op partners ("ghosts") matched on the galaxy
// map's multiplayer panel join a co-op mission; both fight beside the player, who does not fire.
public class AlliesTests : GameTest
{
    static Text Label(string name, GameObject parent)
    {
        // Each label is a Text on a new child of parent with the given name.
        return MissionScene.Child(name, parent).AddComponent<Text>();
    }

    // The galaxy map's multiplayer panel, as its scene holds it, for the selected level (0).
    static MultiplayerMissionPanelHandler CoopPanel()
    {
        var root = new GameObject("MultiplayerMissionPanel");
        // The root stays inactive while the handler's fields are filled, so in Unity's order its
        // Awake and OnEnable wait for the SetActive(true) below, when every reference is set.
        root.SetActive(false);
        var panel = root.AddComponent<MultiplayerMissionPanelHandler>();
        panel.GManager = MissionScene.Child("GalaxyManager", root).AddComponent<GalaxyManager>();
        panel.GManager.gameObject.SetActive(false);
        panel.PanelRoot = MissionScene.Child("Root", root);
        panel.SearchStatusText = Label("Status", root);
        // Three player rows, each with name and level labels and its icon and image children; the
        // test later reads row 1 as a partner.
        panel.PlayerElements = Enumerable.Range(0, 3).Select(i =>
        {
            GameObject row = MissionScene.Child("Player" + i, root);
            row.AddComponent<Image>();
            var line = row.AddComponent<MPMissionPlanelPlayerLineHandler>();
            line.PlayerName = Label("Name", row);
            line.PlayerLevel = Label("Level", row);
            line.CheckmarkIcon = MissionScene.Child("Check", row);
            line.LoadingIcon = MissionScene.Child("Loading", row);
            line.HighlightImage = MissionScene.Child("Highlight", row).AddComponent<Image>();
            line.CorImage = MissionScene.Child("Cor", row).AddComponent<Image>();
            line.EndImage = MissionScene.Child("End", row).AddComponent<Image>();
            return line;
        }).ToArray();
        root.SetActive(true);
        return panel;
    }

    [Fact]
    public void TheRobotBuddyAndCoopPartnersJoinTheMissionAndKillEnemiesBesideThePlayer()
    {
        MissionScene.StartGame();
        GameData.Instance.setCompletedLevels(1);
        MissionScene.PlayLevel(1);
        MissionScene solo = MissionScene.Current;
        Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<RobotFriendController>() != null, 300));
        // The wait also ends if no player remains, so a killed player fails the next assertion
        // instead of using up all 900 frames.
        Assert.True(Engine.RunUntil(() => GameData.Instance.getSessionKillCount() > 0 || solo.Level.getPlayers().Count == 0, 900));
        Assert.True(GameData.Instance.getSessionKillCount() > 0);
        Assert.Empty(solo.Ghosts.getSpawnedGhosts());
        Assert.Empty(Engine.Exceptions);

        // A co-op mission: the panel finds two partners; they land beside the player, and no robot comes.
        Engine.Reset();
        MissionScene.StartGame();
        // Mission 0 is marked co-op before the panel is built and starts searching.
        GameData.Instance.campaign.Missions[0].isMultiplayerMission = true;
        MultiplayerMissionPanelHandler panel = CoopPanel();
        Assert.True(Engine.RunUntil(() => panel.SearchStatusText.text == "PLAYERS FOUND", 300));
        // The partner listed in row 1 must come back as a ghost named "PlayerGhost_" plus that
        // name.
        string partner = panel.PlayerElements[1].PlayerName.text;
        MissionScene.PlayLevel(0, panel);
        MissionScene coop = MissionScene.Current;
        Assert.True(Engine.RunUntil(() => coop.Ghosts.getSpawnedGhosts().Count == 2, 300));
        Assert.Contains(coop.Ghosts.getSpawnedGhosts(), g => g.name == "PlayerGhost_" + partner);
        Assert.True(Engine.RunUntil(() => GameData.Instance.getSessionKillCount() > 0 || coop.Level.getPlayers().Count == 0, 900));
        Assert.True(GameData.Instance.getSessionKillCount() > 0);
        // Unlike the solo run, the co-op mission must bring no robot buddy.
        Assert.Null(Object.FindObjectOfType<RobotFriendController>());
        Assert.Empty(Engine.Exceptions);
    }
}
