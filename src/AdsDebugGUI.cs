using UnityEngine;

/// <summary>
/// Debug overlay (console command "adsdebug"): the state of the ad system and buttons to show an
/// interstitial or a rewarded video, or to create an ads manager when the scene has none.
/// </summary>
public class AdsDebugGUI : MonoBehaviour {
	private const float ButtonWidth = 300f;
	private const float ButtonHeight = 60f;

	private string _lastResult = string.Empty;

	/// <summary>
	/// Creates an AdvertisementManager with its default settings when there is none; it then sets
	/// itself up and starts loading ads.
	/// </summary>
	public static void CreateMinimalAdsManager() {
		if(AdvertisementManager.Instance != null) {
			return;
		}

		new GameObject("AdvertisementManager").AddComponent<AdvertisementManager>();
	}

	void OnGUI() {
		AdvertisementManager ads = AdvertisementManager.Instance;

		if(ads == null) {
			GUI.Label(new Rect(10f, 10f, Screen.width - 20f, 30f), "No AdvertisementManager");
			if(GUI.Button(new Rect(10f, 50f, ButtonWidth, ButtonHeight), "Create ads manager")) {
				CreateMinimalAdsManager();
			}
		} else {
			GUI.Label(new Rect(10f, 10f, Screen.width - 20f, 60f), ads.LogAdvertisementSystemState());
			if(GUI.Button(new Rect(10f, 80f, ButtonWidth, ButtonHeight), "Show interstitial")) {
				ads.ShowInterstitial(success => _lastResult = "Interstitial: " + success);
			}
			if(GUI.Button(new Rect(10f, 150f, ButtonWidth, ButtonHeight), "Show rewarded video")) {
				ads.ShowRewardedVideo(success => _lastResult = "Rewarded video: " + success);
			}
			GUI.Label(new Rect(10f, 220f, Screen.width - 20f, 30f), _lastResult);
		}

		if(GUI.Button(new Rect(10f, 260f, ButtonWidth, ButtonHeight), "Close")) {
			Destroy(gameObject);
		}
	}
}
