using UnityEngine;

/// <summary>
/// Chooses the graphics quality for the device and applies it; GetSelectedQuality tells the other
/// systems (e.g. render texture sizes) what was chosen.
/// </summary>
public static class QualityManager {
	private const int LowMemoryMb = 1536;
	private const int MediumMemoryMb = 3072;
	private const int LowCpuCount = 4;
	private const long MediumCpuFreqHz = 2000000000L;

	private static Quality _selectedQuality = Quality.High;
	private static bool _calculated;

	private static int _nativeWidth;
	private static int _nativeHeight;

	public static Quality GetSelectedQuality() {
		return _selectedQuality;
	}

	/// <summary>
	/// On the first call, picks the quality from the device's memory and processor: under 1.5 GB or
	/// fewer than 4 cores is Low, under 3 GB or under 2 GHz is Medium, anything better is High.
	/// Later calls (every scene's camera) apply the level already chosen, so a level set from the
	/// console stays.
	/// </summary>
	public static void CalculateQualitySettings() {
		if(!_calculated) {
			_calculated = true;

			int memoryMb = SystemInfo.systemMemorySize;
			CPUInfo.InfoData cpu = CPUInfo.Info;

			if(memoryMb < LowMemoryMb || cpu.CPUCount < LowCpuCount) {
				_selectedQuality = Quality.Low;
			} else if(memoryMb < MediumMemoryMb || cpu.CPUFreqHz < MediumCpuFreqHz) {
				_selectedQuality = Quality.Medium;
			} else {
				_selectedQuality = Quality.High;
			}
		}

		SetQualitySettings((int)_selectedQuality);
	}

	/// <summary>
	/// Applies quality level 0 (Low) to 2 (High); other values are clamped into that range.
	/// </summary>
	public static void SetQualitySettings(int level) {
		_calculated = true;
		_selectedQuality = (Quality)Mathf.Clamp(level, (int)Quality.Low, (int)Quality.High);
		QualitySettings.SetQualityLevel((int)_selectedQuality, true);
	}

	/// <summary>
	/// Renders at half the screen's own resolution when lowResolution is set, and at the full one
	/// otherwise.
	/// </summary>
	public static void SetLowResolution(bool lowResolution) {
		if(_nativeWidth == 0) {
			_nativeWidth = Screen.width;
			_nativeHeight = Screen.height;
		}

		if(lowResolution) {
			Screen.SetResolution(_nativeWidth / 2, _nativeHeight / 2, true);
		} else {
			Screen.SetResolution(_nativeWidth, _nativeHeight, true);
		}
	}
}
