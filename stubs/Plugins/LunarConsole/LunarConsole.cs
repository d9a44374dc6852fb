// Stand-in for the Lunar Mobile Console plugin (LunarConsolePlugin): the on-device log overlay.
// Its commands live in the game's ConsoleCommandManager; here only enabling and showing are kept.
using UnityEngine;

namespace LunarConsolePlugin
{
    public static class LunarConsole
    {
        private static bool enabled = true;

        public static void SetConsoleEnabled(bool consoleEnabled)
        {
            enabled = consoleEnabled;
            Debug.Log("LunarConsole stand-in: " + (enabled ? "enabled" : "disabled"));
        }

        public static void Show()
        {
            if (enabled) Debug.Log("LunarConsole stand-in: shown");
        }
    }
}
