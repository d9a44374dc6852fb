/*
 * Puts the FPS counter into the scene in background mode as a child of this object. In debug
 * builds it also registers a "stats" console command whose handler makes the counter visible.
 */
using UnityEngine;
using CodeStage.AdvancedFPSCounter;

public class AFPSCounterContainer : MonoBehaviour
{
    [Tooltip("Time interval between FPS record")]
    public float delayTime;

    public virtual void Start()
    {
        if (UnityEngine.Debug.isDebugBuild)
        {
            AFPSCounter.AddToScene(true);
            AFPSCounter.Instance.OperationMode = CodeStage.AdvancedFPSCounter.OperationMode.Background;
            ConsoleCommandManager.RegisterConsoleCommand("stats", toggleAFPSCounterVisibility, "Show/Hide FPS and memory stats");
            AFPSCounter.Instance.transform.SetParent(transform);
        }
        else
        {
            AFPSCounter.AddToScene(true);
            AFPSCounter.Instance.OperationMode = CodeStage.AdvancedFPSCounter.OperationMode.Background;
            AFPSCounter.Instance.transform.SetParent(transform);
        }
    }

    public void toggleAFPSCounterVisibility()
    {
        // Acts only when the counter is not already in Normal mode, so a second call leaves it
        // shown. It switches on device info, FPS rendering and auto scaling, then reparents the
        // counter here again.
        if (AFPSCounter.Instance.OperationMode != CodeStage.AdvancedFPSCounter.OperationMode.Normal)
        {
            AFPSCounter.Instance.OperationMode = CodeStage.AdvancedFPSCounter.OperationMode.Normal;

            AFPSCounter.Instance.deviceInfoCounter.Enabled = true;
            AFPSCounter.Instance.fpsCounter.Render = true;
            AFPSCounter.Instance.AutoScale = true;

            AFPSCounter.Instance.transform.SetParent(transform);
        }
    }
}
