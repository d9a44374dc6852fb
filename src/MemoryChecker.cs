using UnityEngine;
using UnityEngine.Profiling;

/// <summary>
/// Debug overlay (console command "memchk"): shows the memory the game has allocated, its peak and
/// the device's memory, refreshed every second.
/// </summary>
public class MemoryChecker : MonoBehaviour {
	private const float RefreshInterval = 1f;
	private const long Megabyte = 1024 * 1024;

	private static MemoryChecker _instance;

	private long _peakAllocated;
	private string _report = string.Empty;

	/// <summary>
	/// Creates the overlay, kept across scenes; a second call does nothing while it exists.
	/// </summary>
	public static void Spawn() {
		if(_instance != null) {
			return;
		}

		GameObject holder = new GameObject("MemoryChecker");
		DontDestroyOnLoad(holder);
		_instance = holder.AddComponent<MemoryChecker>();
	}

	void Start() {
		InvokeRepeating("check", 0f, RefreshInterval);
	}

	void check() {
		long allocated = Profiler.GetTotalAllocatedMemoryLong();
		_peakAllocated = System.Math.Max(_peakAllocated, allocated);

		_report = string.Format("Allocated: {0} MB  Peak: {1} MB  Device: {2} MB",
			allocated / Megabyte, _peakAllocated / Megabyte, SystemInfo.systemMemorySize);
	}

	void OnGUI() {
		GUI.Label(new Rect(10f, 10f, 600f, 30f), _report);
	}
}
