using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the debug console's commands by name and runs a typed command line: the first word names
/// the command and the rest of the line is its argument. A command registered again under the same
/// name replaces the earlier one, so a scene's objects re-register theirs each time it loads.
/// </summary>
public static class ConsoleCommandManager
{
    private static readonly Dictionary<string, Action<string>> commands = new Dictionary<string, Action<string>>();

    public static void RegisterConsoleCommand(string name, Action<string> action, string description)
    {
        commands[name] = action;
    }

    public static void RegisterConsoleCommand(string name, Action action, string description)
    {
        RegisterConsoleCommand(name, args => action(), description);
    }

    /// <summary>Runs a typed line such as "addCoins 100"; false when no such command exists.</summary>
    public static bool ExecuteCommand(string line)
    {
        line = (line ?? string.Empty).Trim();
        if (line.Length == 0)
        {
            return false;
        }
        int space = line.IndexOf(' ');
        string name = space < 0 ? line : line.Substring(0, space);
        string args = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
        Action<string> command;
        if (!commands.TryGetValue(name, out command))
        {
            Debug.LogWarning("Unknown console command: " + name);
            return false;
        }
        command(args);
        return true;
    }
}
