/*
 * Shows an interstitial ad on the main menu after gameplay when RequestShow is set. Each MainMenu
 * load counts a try and enables the component, unless the ultra boss drop animation is pending;
 * any other load disables the component, which stops Update. Update first tests the caps and
 * session rules, then the scene, tutorial, load time, ad availability and paying status. It reads
 * its limits from Swrve resources once they are downloaded.
 */
using UnityEngine;

public class BackFromGameplayInterstitial : MonoBehaviour
{
    /// <summary>
    /// Only cleared here; another caller must set it to true for Update to show anything.
    /// </summary>
    public static bool RequestShow;
    public float MaximumTimeToShow = 1f;
    public string SceneToShowIn = "MainMenu";

    private int freqCapOverall = 10;
    private bool afterGameplayActive = true;

    private int afterGameplayFreqCap = 10;
    private int afterGameplayActiveAfterSessions = 1;
    private int afterGameplayDisplayEachRuns = 1;
    private int afterGameplayFirstSessionActivateAfter;
    /// <summary>
    /// Static, so the try count keeps growing across scene loads and component instances for the
    /// whole run.
    /// </summary>
    private static int tryCount;

    private bool wasResourcesLoaded;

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
        if (scene.name == "MainMenu" && !GameData.Instance.GetShouldUltraBossDropAnimationPlay())
        {
            ++tryCount;

            enabled = true;
        }
        else
        {
            enabled = false;
        }
    }

    void Update()
    {
        var isCriteriaFulfilled = afterGameplayActive && AdvertisementManager.NumberOfInterstitialsShownThisSession < afterGameplayFreqCap;
        // Don't show interstitials in early sessions
        isCriteriaFulfilled &= GameData.Instance.getSessionCount() >= afterGameplayActiveAfterSessions || tryCount >= afterGameplayFirstSessionActivateAfter;
        // With AfterGameplayDisplayEachRuns at 3, only tries 3, 6, 9 and so on pass. Mathf.Max
        // keeps a configured 0 from dividing by zero.
        isCriteriaFulfilled &= tryCount % Mathf.Max(1, afterGameplayDisplayEachRuns) == 0;

        if (wasResourcesLoaded && isCriteriaFulfilled && RequestShow)
        {
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == SceneToShowIn &&
                GameData.Instance.isTutorialCompleted() &&
                Time.timeSinceLevelLoad < MaximumTimeToShow &&
                AdvertisementManager.Instance != null &&
                AdvertisementManager.Instance.HasInterstitial() &&
                !GameData.Instance.IsPayingUser())
            {
                // The request is used up before the first-session check, so a suppressed request
                // is not retried on later frames.
                RequestShow = false;

                if (AdvertisementManager.Instance.InterstitialsDisabledForFirstSession())
                {
                    return;
                }

                SWRVE.EventBuilder param = new SWRVE.EventBuilder();
                param.AddParam("where", "aftergameplay");
                SWRVE.SendEvent("ads.interstitialShow", param);

                // The same event builder is reused for the close event, so that event also carries
                // where=aftergameplay.
                AdvertisementManager.Instance.ShowInterstitial(x => { SWRVE.SendEvent("ads.interstitialClosed", param); });
            }
        }

        // Runs once. Until then wasResourcesLoaded blocks showing, so the earliest show comes on
        // the frame after the remote values arrive.
        if (!wasResourcesLoaded && Utils.isSwrveInitializedAndDownloadedResources())
        {
            wasResourcesLoaded = true;

            freqCapOverall = SWRVE.GetPlatformSpecificResourceAttribute("AdsInterstitial", "FreqCapOverall", 5);
            afterGameplayActive = SWRVE.GetPlatformSpecificResourceAttribute("AdsInterstitial", "AfterGameplayActive", true);
            afterGameplayFreqCap = SWRVE.GetPlatformSpecificResourceAttribute("AdsInterstitial", "AfterGameplayFreqCap", 5);
            afterGameplayActiveAfterSessions = SWRVE.GetPlatformSpecificResourceAttribute("AdsInterstitial", "AfterGameplayActivateAfterSessions", 1);
            afterGameplayDisplayEachRuns = SWRVE
                .GetPlatformSpecificResourceAttribute("AdsInterstitial", "AfterGameplayDisplayEachRuns", 1);
            afterGameplayFirstSessionActivateAfter = SWRVE
                .GetPlatformSpecificResourceAttribute("AdsInterstitial", "AfterGameplayFirstSessionActivateAfter", 0);
        }
    }
}
