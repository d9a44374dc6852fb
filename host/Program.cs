// The short example that does the engine's part: it creates the first scene's objects, runs the engine
// loop until the game reaches the main menu, then hands each line of standard input to the game's
// console as a typed command (e.g. "addCoins 100", "setLang fr").
using System;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

public static class Program
{
    public static int Main(string[] args)
    {
        Engine.Reset();
        FirstScene.Create();
        if (!Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 3000))
        {
            Console.WriteLine("The game did not reach MainMenu.");
            return 1;
        }
        Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line);
            // As in Unity, a command that throws is logged and the game goes on.
            try { ConsoleCommandManager.ExecuteCommand(line); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
            Engine.RunUntil(() => TransitionManager.Instance == null || !TransitionManager.Instance.isTransitioning(), 3000);
            Engine.Run(30);
            Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name);
        }
        Engine.Quit();
        return 0;
    }
}
