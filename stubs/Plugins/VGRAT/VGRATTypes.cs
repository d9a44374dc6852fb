// Stand-in for the pieces of the VGRAT test-automation SDK that src/VGRATSDK (its no-op managed
// side) names but does not hold: the listener delegates and two enums. Nothing calls them.
namespace VGRATSDK
{
    public delegate void ExecCommandCallback(string Command);
    public delegate void GetScreenInfoCallback();
    public delegate string GetPlayerProfileCallback();

    public enum LogLevel { }
    public enum ScreenshotType { }
}
