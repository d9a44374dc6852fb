using System;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

// Each test starts a fresh engine with its own empty persistentDataPath (tests run one at a time).
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath;

    protected GameTest()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        Engine.Reset();
    }

    // The first scene starts the game and reaches the main menu.
    protected static void ReachMenu()
    {
        FirstScene.Create();
        Xunit.Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && !TransitionManager.Instance.isTransitioning(), 600));
    }

    public void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
