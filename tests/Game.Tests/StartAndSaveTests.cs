using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

// J1: the first scene starts the game, creates or loads the save and reaches the main menu.
public class StartAndSaveTests : GameTest
{
    static void StartGame()
    {
        FirstScene.Create();
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 600));
    }

    [Fact]
    public void StartCreatesTheSaveAndARestartLoadsTheSameData()
    {
        StartGame();
        Assert.True(File.Exists(Path.Combine(DataPath, GameData.SAVE_FILE_NAME)));
        string name = GameData.Instance.getPlayerName();
        GameData.Instance.addCoins(123, "test", false);
        GameData.Instance.savePlayerData();
        int coins = GameData.Instance.getCoins();
        int sessions = GameData.Instance.getSessionCount();

        Engine.Reset();
        StartGame();

        Assert.Equal(coins, GameData.Instance.getCoins());
        Assert.Equal(name, GameData.Instance.getPlayerName());
        Assert.Equal(sessions + 1, GameData.Instance.getSessionCount());
        Assert.Empty(Engine.Exceptions);
    }
}
