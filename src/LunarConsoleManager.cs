/*
 * Registers two console commands that switch the Lunar Console on or off. The console also opens
 * when four or more fingers touch down together.
 */
using UnityEngine;
using LunarConsolePlugin;

public class LunarConsoleManager : MonoBehaviour
{
    protected virtual void Start()
    {
        ConsoleCommandManager.RegisterConsoleCommand("enableConsole", delegate (string args)
        {
            LunarConsole.SetConsoleEnabled(true);
        }, "Enables lunar console");
        ConsoleCommandManager.RegisterConsoleCommand("disableConsole", delegate (string args)
        {
            LunarConsole.SetConsoleEnabled(false);
        }, "Disables lunar console");
    }

    protected virtual void Update()
    {
        if (checkTouchGesture())
        {
            LunarConsole.Show();
        }
    }

    private static bool checkTouchGesture()
    {
        // Every touch must be in the Began phase, so four fingers do not count if any of them was
        // already resting or moving.
        if (Input.touchCount >= 4)
        {
            Touch[] touches = Input.touches;
            foreach (Touch touch in touches)
            {
                if (touch.phase != TouchPhase.Began)
                {
                    return false;
                }
            }

            return true;
        }

        return false;
    }
}
