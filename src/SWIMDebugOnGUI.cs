using UnityEngine;

/// <summary>
/// Debug overlay (console command "swimdebug") with the SWIM social server state: account, device, server,
/// connection state, last social event and the latest SWIM log lines, refreshed every second.
/// </summary>
public class SWIMDebugOnGUI : MonoBehaviour {
	private const float RefreshInterval = 1f;
	private const float LineHeight = 20f;

	public int maxLogMessages = 10;

	private SWIMDebugInfo _info;
	private float _nextRefresh;

	void OnEnable() {
		_info = new SWIMDebugInfo();
		_info.MaxLogMessageCount = maxLogMessages;

		if(SWIMManager.Instance != null) {
			SWIMManager.Instance.RegisterDebugInfo(_info);
		}
		_nextRefresh = 0f;
	}

	void OnDisable() {
		if(SWIMManager.Instance != null) {
			SWIMManager.Instance.UnregisterDebugInfo();
		}
	}

	void Update() {
		if(Time.unscaledTime >= _nextRefresh && SWIMManager.Instance != null) {
			_nextRefresh = Time.unscaledTime + RefreshInterval;
			SWIMManager.Instance.UpdateDebugInfo();
		}
	}

	void OnGUI() {
		float y = 10f;

		label(ref y, "SWIM " + _info.EnvironmentType + " " + _info.ServerAddress + ":" + _info.ServerPort);
		label(ref y, "State: " + _info.SWIMConnectionState + "  Last event: " + _info.LastSWIMSocialEvent);
		label(ref y, "Account: " + _info.AccountID + "  Device: " + _info.DeviceID);
		label(ref y, "UDID: " + _info.UDID);
		label(ref y, "Server time: " + _info.ServerTime);

		foreach(string line in _info.SWIMLog) {
			label(ref y, line);
		}
	}

	private void label(ref float y, string text) {
		GUI.Label(new Rect(10f, y, Screen.width - 20f, LineHeight), text);
		y += LineHeight;
	}
}
