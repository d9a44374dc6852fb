using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

// Lines typed into the debug console run the game's own commands (ConsoleCommandManager, as the host
// hands them on) and change the game: currencies, XP, unlocked levels, god mode in a mission, a reset.
public class DebugConsoleTests : GameTest
{
    // What the host does with a line of input.
    static bool Type(string line)
    {
        bool known = ConsoleCommandManager.ExecuteCommand(line);
        Assert.True(Engine.RunUntil(() => !TransitionManager.Instance.isTransitioning(), 600));
        return known;
    }

    [Fact]
    public void TypedCommandsChangeTheGame()
    {
        MissionScene.StartGame();
        GameData data = GameData.Instance;

        Type("addCoins 250");
        Type("addGems 7");
        Type("addXp 300");
        Assert.Equal(250, data.getCoins());
        Assert.Equal(7, data.getGems());
        Assert.Equal(2, data.getPlayerLevel());

        Type("unLvl 3");
        Assert.Equal(2, data.getHighestCompletedLevel());
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

        // God mode typed in the menu protects the player of the next mission.
        Type("god");
        MissionScene.PlayLevel(0);
        var health = MissionScene.Current.Player.GetComponent<PlayerHealthHandler>();
        float full = health.getHealth();
        Type("killPlayer");
        Assert.Equal(full, health.getHealth());

        Type("resetProfile");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(0, data.getCoins());
        Assert.Equal(-1, data.getHighestCompletedLevel());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void UnknownCommandsAndBadArgumentsChangeNothing()
    {
        ReachMenu();
        GameData data = GameData.Instance;
        Type("addCoins 10");

        Assert.False(Type("addcoins 100"));
        Assert.True(Type("addCoins lots"));
        Type("unLvl 0");
        Assert.Equal(10, data.getCoins());
        Assert.Equal(-1, data.getHighestCompletedLevel());

        Type("god 1");
        Type("god 1");
        Assert.True(ConsoleManager.Instance.godMode);
        Type("god");
        Assert.False(ConsoleManager.Instance.godMode);
        Assert.Empty(Engine.Exceptions);
    }
}
