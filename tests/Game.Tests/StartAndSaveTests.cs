/*
 * Reaches the menu twice, around an Engine.Reset, to check that the first start writes the save
 * file and that a restart reads back the coins and player name and counts one more session.
 */
using System.IO;
using UnityEngine.StandIn;
using Xunit;

// The first scene starts the game, creates or loads the save and reaches the main menu.
public class StartAndSaveTests : GameTest
{
    [Fact]
    public void StartCreatesTheSaveAndARestartLoadsTheSameData()
    {
        ReachMenu();
        Assert.True(File.Exists(Path.Combine(DataPath, GameData.SAVE_FILE_NAME)));
        string name = GameData.Instance.getPlayerName();
        GameData.Instance.addCoins(123, "test", false);
        // The save is written explicitly before the values are read and the engine is reset.
        GameData.Instance.savePlayerData();
        int coins = GameData.Instance.getCoins();
        int sessions = GameData.Instance.getSessionCount();

        Engine.Reset();
        ReachMenu();

        Assert.Equal(coins, GameData.Instance.getCoins());
        Assert.Equal(name, GameData.Instance.getPlayerName());
        Assert.Equal(sessions + 1, GameData.Instance.getSessionCount());
        Assert.Empty(Engine.Exceptions);
    }
}
