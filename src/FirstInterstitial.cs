/*
 * Shows one menu interstitial per app run in the configured scene, right after it loads. Update
 * requires the Swrve resources to be downloaded, the menu switch on, the overall cap not reached
 * and enough sessions. It then checks the scene, tutorial, load time, ad availability, paying
 * status and the first-session block. A scene load with the ultra boss drop animation pending
 * disables the component, and nothing here enables it again.
 */
using UnityEngine;

public class FirstInterstitial : MonoBehaviour
{
    public float MaximumTimeToShow = 1f;
    public string SceneToShowIn = "MainMenu";

    private int freqCapOverall = 10;
    private bool menuActive = true;

    private int menuActiveAfterSessions;
    /// <summary>
    /// Static, so once it is set no instance shows another menu interstitial for the rest of the
    /// run.
    /// </summary>
    private static bool interstitialShown;

    private bool wasResourcesLoaded = false;

    private void Start()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    private void OnDestroy()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    private void SceneManager_sceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode loadMode)
    {
        if (GameData.Instance.GetShouldUltraBossDropAnimationPlay())
        {
            enabled = false;
        }
    }

    void Update()
    {
        var isCriteriaFulfilled = menuActive &&
            AdvertisementManager.NumberOfInterstitialsShownThisSession < freqCapOverall &&
            GameData.Instance.getSessionCount() >= menuActiveAfterSessions;
        if (wasResourcesLoaded && isCriteriaFulfilled && !interstitialShown)
        {
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == SceneToShowIn &&
                GameData.Instance.isTutorialCompleted() &&
                Time.timeSinceLevelLoad < MaximumTimeToShow &&
                AdvertisementManager.Instance != null &&
                AdvertisementManager.Instance.HasInterstitial() &&
                !GameData.Instance.IsPayingUser()&&
                !AdvertisementManager.Instance.InterstitialsDisabledForFirstSession())
            {
                // Set before showing, so later frames skip this block even while the ad is open.
                interstitialShown = true;
                ShowInterstitial();
            }
        }

        // Read once. Until then the field defaults apply but showing is blocked, so the earliest
        // show is on the next frame.
        if (!wasResourcesLoaded && Utils.isSwrveInitializedAndDownloadedResources())
        {
            wasResourcesLoaded = true;

            freqCapOverall = SWRVE.GetPlatformSpecificResourceAttribute("AdsInterstitial", "FreqCapOverall", 5);
            menuActive = SWRVE.GetPlatformSpecificResourceAttribute("AdsInterstitial", "MenuActive", true);
            menuActiveAfterSessions = SWRVE.GetPlatformSpecificResourceAttribute("AdsInterstitial", "MenuActiveAfterSessions", 1);
        }
    }

    static void ShowInterstitial()
    {
        var param = new SWRVE.EventBuilder();
        param.AddParam("where", "menu");
        SWRVE.SendEvent("ads.interstitialShow", param);

        // The close callback reuses the same parameters, so the closed event also carries
        // where=menu.
        AdvertisementManager.Instance.ShowInterstitial(x => {
            SWRVE.SendEvent("ads.interstitialClosed", param);
        });
    }
}
