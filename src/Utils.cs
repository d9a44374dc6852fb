using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;

/// <summary>
/// Small helpers shared by the whole game: time stamps and their text, random picks, circle points
/// for line renderers, child searches and a few device fixes.
/// </summary>
public static class Utils {
	private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// Lerp factor for this frame, scaled so that a factor tuned at 60 frames per second gives the
	/// same speed at any frame rate; it uses unscaled time, so it keeps going while paused. Kept
	/// up to date by the object passed to Initialize.
	/// </summary>
	public static float UnscaledDeltaLerp;

	/// <summary>
	/// Seconds since 1970-01-01 UTC.
	/// </summary>
	public static long getSystemTimestamp() {
		return (long)(DateTime.UtcNow - UnixEpoch).TotalSeconds;
	}

	public static DateTime getDateTimeFromTimestamp(long timestamp) {
		return UnixEpoch.AddSeconds(timestamp);
	}

	/// <summary>
	/// "HH:MM:SS", e.g. 3725 gives "01:02:05"; hours run past 24. Negative times show as zero.
	/// </summary>
	public static string timeInSecondsToHMS(long seconds) {
		seconds = Math.Max(0, seconds);

		return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, (seconds / 60) % 60, seconds % 60);
	}

	/// <summary>
	/// Days, hours, minutes and seconds in the style of the base building times, e.g. "1D 2H 5M":
	/// at most maxUnits units, largest first. Units that are zero are skipped unless includeZeroUnits
	/// is set; zero seconds in all gives "0S".
	/// </summary>
	public static string timeInSecondsToDHMS(long seconds, int maxUnits, bool includeZeroUnits) {
		seconds = Math.Max(0, seconds);

		long[] values = { seconds / 86400, (seconds / 3600) % 24, (seconds / 60) % 60, seconds % 60 };
		string[] units = { "D", "H", "M", "S" };
		List<string> parts = new List<string>();

		for(int i = 0; i < values.Length && parts.Count < maxUnits; i++) {
			// Leading zero units are never shown, so 65 seconds reads "1M 5S" and not "0D 0H 1M".
			if(values[i] > 0 || (includeZeroUnits && parts.Count > 0)) {
				parts.Add(values[i] + units[i]);
			}
		}

		if(parts.Count == 0) {
			return "0S";
		}

		return string.Join(" ", parts.ToArray());
	}

	/// <summary>
	/// A random int from 0 to max - 1.
	/// </summary>
	public static int random(int max) {
		return UnityEngine.Random.Range(0, max);
	}

	/// <summary>
	/// A random float from 0 to max, both included.
	/// </summary>
	public static float random(float max) {
		return UnityEngine.Random.Range(0f, max);
	}

	public static T randomFromArray<T>(T[] array) {
		return array[UnityEngine.Random.Range(0, array.Length)];
	}

	/// <summary>
	/// Picks an index with chances in proportion to the given frequencies: { 1, 3 } gives 1 three
	/// times as often as 0. Zero frequencies are never picked.
	/// </summary>
	public static int PickRandomIndex(List<float> frequencies) {
		float total = 0f;

		for(int i = 0; i < frequencies.Count; i++) {
			total += frequencies[i];
		}

		float picked = UnityEngine.Random.Range(0f, total);
		float threshold = 0f;
		int lastPickable = 0;

		for(int i = 0; i < frequencies.Count; i++) {
			if(frequencies[i] <= 0f) {
				continue;
			}

			threshold += frequencies[i];
			lastPickable = i;

			if(picked < threshold) {
				return i;
			}
		}

		// Random.Range may return total itself.
		return lastPickable;
	}

	/// <summary>
	/// Maps value from [inMin, inMax] onto [outMin, outMax] without clamping.
	/// </summary>
	public static float ScaleValue(this float value, float inMin, float inMax, float outMin, float outMax) {
		return outMin + (value - inMin) * (outMax - outMin) / (inMax - inMin);
	}

	public static Vector3 v2To3(Vector2 v) {
		return new Vector3(v.x, 0f, v.y);
	}

	public static Vector2 v3To2(Vector3 v) {
		return new Vector2(v.x, v.z);
	}

	/// <summary>
	/// Points of a flat circle around center, for a line renderer: segments + 1 points, the last
	/// one closing the circle on the first.
	/// </summary>
	public static Vector3[] getCirclePoints(Vector3 center, float radius, int segments) {
		Vector3[] points = new Vector3[segments + 1];

		for(int i = 0; i <= segments; i++) {
			float angle = i * 2f * Mathf.PI / segments;
			points[i] = center + new Vector3(Mathf.Cos(angle) * radius, 0f, Mathf.Sin(angle) * radius);
		}

		return points;
	}

	public static bool isInArray<T>(T value, T[] array) {
		return Array.IndexOf(array, value) >= 0;
	}

	public static bool isHealthTypeInArray(HealthType type, HealthType[] types) {
		return isInArray(type, types);
	}

	/// <summary>
	/// Runs the trials in order until one returns true; a trial that throws counts as failed.
	/// False when none succeeds.
	/// </summary>
	public static bool SequencedTrials<T>(T data, params Func<T, bool>[] trials) {
		foreach(Func<T, bool> trial in trials) {
			try {
				if(trial(data)) {
					return true;
				}
			} catch(Exception e) {
				Debug.Log("Trial " + trial.Method.Name + " failed: " + e.Message);
			}
		}

		return false;
	}

	/// <summary>
	/// The first object tagged tag among root and all its descendants, depth first; null if none.
	/// </summary>
	public static GameObject findGameObjectWithTagRecursively(Transform root, string tag) {
		if(root.CompareTag(tag)) {
			return root.gameObject;
		}

		for(int i = 0; i < root.childCount; i++) {
			GameObject found = findGameObjectWithTagRecursively(root.GetChild(i), tag);

			if(found != null) {
				return found;
			}
		}

		return null;
	}

	/// <summary>
	/// Like GetComponentInChildren, but also searches inactive children.
	/// </summary>
	public static T getComponentInInactiveChildren<T>(Transform root) where T : Component {
		T[] found = root.GetComponentsInChildren<T>(true);

		return found.Length > 0 ? found[0] : null;
	}

	/// <summary>
	/// Destroys every child of parent (at the end of the frame, as Destroy does).
	/// </summary>
	public static void RemoveChildren(GameObject parent) {
		foreach(Transform child in parent.transform) {
			UnityEngine.Object.Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// An AudioSource for music or UI sounds on target: not positional, routed to group.
	/// </summary>
	public static AudioSource add2DAudioSource(GameObject target, AudioMixerGroup group, AudioClip clip, bool loop) {
		AudioSource source = target.AddComponent<AudioSource>();
		source.outputAudioMixerGroup = group;
		source.clip = clip;
		source.loop = loop;
		source.playOnAwake = false;
		source.spatialBlend = 0f;

		return source;
	}

	public static bool isSwrveInitializedAndDownloadedResources() {
		SwrveComponent swrve = SwrveComponent.Instance;

		return swrve != null && swrve.SDK != null && swrve.SDK.Initialised
			&& swrve.SDK.ResourceManager != null && swrve.SDK.ResourceManager.UserResources != null;
	}

	/// <summary>
	/// Shows the device's own dialog with one button; closing it without the button runs
	/// negativeButtonAction. Either action may be null.
	/// </summary>
	public static void showNativePopup(string title, string message, string button, Action positiveButtonAction = null, Action negativeButtonAction = null) {
		MNPopup popup = new MNPopup(title, message);
		popup.AddAction(button, () => {
			if(positiveButtonAction != null) {
				positiveButtonAction();
			}
		});
		popup.AddDismissListener(() => {
			if(negativeButtonAction != null) {
				negativeButtonAction();
			}
		});
		popup.Show();
	}

	/// <summary>
	/// Runs again the restore that the store does by itself at start: every kept product that the
	/// store holds a receipt for goes through ShopManager.RestorePurchase, e.g. after a profile
	/// downloaded from the server replaced the local one. Does nothing until the shop is initialized.
	/// </summary>
	public static void repeatAutoRestore() {
		if(ShopManager.Instance == null || !ShopManager.Instance.IsShopInitialized) {
			return;
		}

		foreach(string suffix in ShopManager.nonConsumableSuffixes) {
			string productId = ShopManager.ProductIdPrefix + suffix;
			Product product = ShopManager.Instance.GetProduct(productId);

			if(product != null && product.hasReceipt) {
				ShopManager.Instance.RestorePurchase(productId);
			}
		}
	}

	public static void ForceQuit() {
		Application.Quit();
	}

	/// <summary>
	/// Scales the drag threshold of the event system with the screen density, so on dense screens
	/// a tap that moves a few pixels still counts as a tap and not as a swipe. The base is Unity's
	/// default of 10 pixels at 160 dpi, so calling it again gives the same threshold.
	/// </summary>
	public static void FixTapSwipeProblem() {
		const int defaultThreshold = 10;
		const float referenceDpi = 160f;

		if(Screen.dpi > 0f) {
			EventSystem.current.pixelDragThreshold = Mathf.Max(defaultThreshold, (int)(defaultThreshold * Screen.dpi / referenceDpi));
		}
	}

	/// <summary>
	/// Keeps UnscaledDeltaLerp up to date for as long as host lives (the galaxy map's UI). Adding it
	/// again to the same object does nothing.
	/// </summary>
	public static void Initialize(GameObject host) {
		if(host.GetComponent<DeltaLerpUpdater>() == null) {
			host.AddComponent<DeltaLerpUpdater>();
		}

		UnscaledDeltaLerp = Time.unscaledDeltaTime * 60f;
	}

	private class DeltaLerpUpdater : MonoBehaviour {
		void Update() {
			UnscaledDeltaLerp = Time.unscaledDeltaTime * 60f;
		}
	}
}
