/*
 * Guides the player through opening a free chest in the store and then turning on push
 * notifications, using six chained TutorialSteps. Start only wires the steps. The sequence begins
 * in ultraBossAnimationFinished, either immediately or when the ultra boss controller raises its
 * finish event, depending on GameData. Most transitions follow button clicks, but two are timed
 * through delayedTutorialStep: 4 seconds into step 4 and 0.05 seconds into step 6. Two private
 * events wrap analytics calls; they are subscribed in Start and removed in OnDisable. The last
 * step marks the tutorial complete, saves, and enables internet connection checking.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class TutorialDailyReward : MonoBehaviour
{
    public GameObject StoreNavigationButton;
    public GameObject FreeChestButton;
    public GameObject TapToOpenButton;
    public GameObject PlayNavigationButton;
    public GameObject ContinueButton;
    public UnityEngine.UI.Button ClosePopupFadeButton;
    public PopupHandler PopupHandler;
    public ScrollToObjectHandler ScrollHandler;
    /// <summary>
    /// The tile that step 2 scrolls the store list to horizontally.
    /// </summary>
    public RectTransform FreeChestsTile;
    
    public UltraBossGaalxyController UltraBossAnimationController;

    /// <summary>
    /// Kept as a field because ultraBossAnimationFinished, outside Start, has to execute it. The
    /// later steps only need to be locals captured by closures.
    /// </summary>
    private TutorialStep step1_clickStore;
        
    /// <summary>
    /// Both events are raised only after a null check. After OnDisable removes their handlers,
    /// raising them does nothing.
    /// </summary>
    private event Action tutorialEventRewardChest;
    private event Action tutorialEventFinish;

    protected virtual void Start()
    {
        step1_clickStore = new TutorialStep();
        TutorialStep step2_tapFreeChestTile = new TutorialStep();
        TutorialStep step3_tapOpenChest = new TutorialStep();
        TutorialStep step4_waitForAnimation = new TutorialStep();
        TutorialStep step5_pressContinue = new TutorialStep();
        TutorialStep step6_popupDailyRewardsPushes = new TutorialStep();
        
        tutorialEventRewardChest += SendEventTutorialRewardChest;
        tutorialEventFinish += SendEventTutorialFinish;
        
        step1_clickStore.AddOnExecuteAction(
            () =>
            {
                step1_clickStore.SetEndButton(StoreNavigationButton.GetComponent<Button>(), 
                    () => 
                    {
                        step2_tapFreeChestTile.Execute();
                    });  
                TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);                
                StartCoroutine( delayedHandMovement(StoreNavigationButton) );
                    
                TutorialManager.Instance.HighlightUIElement(StoreNavigationButton);
            });
        
        step2_tapFreeChestTile.AddOnExecuteAction(
            () =>
            {
                // Tapping the free chest hides the hand, fades the background out, clears
                // highlights and then starts step 3.
                step2_tapFreeChestTile.SetEndButton(FreeChestButton.GetComponent<Button>(), 
                    () => 
                    {
                        TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(false);
                        TutorialManager.Instance.FadeBackgroundOut();// This fade is ok after second bigger timer from dailyreward animation
                        
                        TutorialManager.Instance.RemoveAllUIElementsFromHightlight();  
                        step3_tapOpenChest.Execute();
                    });   
                
                TutorialManager.Instance.RemoveAllUIElementsFromHightlight();      
                TutorialManager.Instance.HighlightUIElement(FreeChestButton);  
                // The list is scrolled to the free chests tile and then locked. Step 5 unlocks it
                // again.
                ScrollHandler.ScrollHorizontally(FreeChestsTile);
                ScrollHandler.GetComponent<ScrollRect>().enabled = false;
                
                // The hand waits a full second before moving here, using the timed overload, while
                // the other steps wait only until the end of the frame.
                StartCoroutine( delayedHandMovement(FreeChestButton, 1.00f) );
            });
                
        step3_tapOpenChest.AddOnExecuteAction(
            () =>
            {
                step3_tapOpenChest.SetEndButton(TapToOpenButton.GetComponent<Button>(), 
                    () => 
                    {
                        // Step 4 is started 4 seconds after the tap, not by the tap itself.
                        // Deactivating this GameObject during the wait stops the coroutine, and
                        // then step 4 never runs.
                        StartCoroutine( delayedTutorialStep(step4_waitForAnimation, 4.0f) );
                    });
                // The popup's fade button is disabled, so the popup cannot be dismissed during the
                // chest steps.
                ClosePopupFadeButton.enabled = false;
                
                TutorialManager.Instance.HighlightUIElement(TapToOpenButton);

            });

        // Step and hack for showing pop up after animation ended
        step4_waitForAnimation.AddOnExecuteAction(
            () =>
            {
                 // The reward chest analytics event is sent as soon as step 4 starts, before its
                 // button is configured.
                 if (tutorialEventRewardChest != null) tutorialEventRewardChest();
                 
                step4_waitForAnimation.SetEndButton(ContinueButton.GetComponent<Button>(), 
                    () => 
                    {
                        step5_pressContinue.Execute();
                        TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(false);
                    });  
                    
                // Fades the background back in after step 2 faded it out, so Continue can be
                // highlighted over it.
                TutorialManager.Instance.FadeBackgroundIn();                      
                TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
                TutorialManager.Instance.HighlightUIElement(ContinueButton);
                StartCoroutine( delayedHandMovement(ContinueButton) );
            });

        step5_pressContinue.AddOnExecuteAction(
            () =>
            {
                // Unlocks the store scroll that step 2 locked.
                ScrollHandler.GetComponent<ScrollRect>().enabled = true;
                
                // The push registration and the allowedNotifications flag are set here, before the
                // final step, without waiting for a click.
                PushNotificationsManager.Instance.Register();
                GameData.Instance.allowedNotifications = true;
                
                StartCoroutine(delayedTutorialStep(step6_popupDailyRewardsPushes, 0.05f));
            });
            
        // Last step
        step6_popupDailyRewardsPushes.AddOnExecuteAction(
            () =>
            {
                // The final end button is the play navigation button. Its callback tears down the
                // tutorial UI.
                step6_popupDailyRewardsPushes.SetEndButton(PlayNavigationButton.GetComponent<Button>(), 
                () => 
                {
                    TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
                    
                    TutorialManager.Instance.BackgroundFade.gameObject.SetActive(false);
                    TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(false);
                    
                    // Completion is recorded and saved before the finish event and the connection
                    // check run.
                    GameData.Instance.completeTutorial();
                    GameData.Instance.savePlayerData(); // save the tutorial state so they don't need to play it again

                    //Validate connection here just to avoid collision with popup at startup
                    if (tutorialEventFinish != null) tutorialEventFinish();
                    FindObjectOfType<CheckInternetConnection>().enabled = true;
                });
                
                // Enables the popup handler's background image, then points the hand at the play
                // navigation button.
                this.PopupHandler.BackgroundImage.enabled = true;
                TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
        
                TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
                StartCoroutine(delayedHandMovement(PlayNavigationButton));
                TutorialManager.Instance.HighlightUIElement(PlayNavigationButton);
            });
            
        /********** started tutorial sequence *********/
        if (GameData.Instance.GetShouldUltraBossDropAnimationPlay()) {
            UltraBossAnimationController.UltraBossAnimationFinish += ultraBossAnimationFinished;
        }
        else {
            ultraBossAnimationFinished();
        }
    }
    
    private void ultraBossAnimationFinished() {
        

        // The fade is activated here rather than in Start, so the background only appears once the
        // tutorial actually begins.
        TutorialManager.Instance.BackgroundFade.gameObject.SetActive(true);
        TutorialManager.Instance.FadeBackgroundIn();
        step1_clickStore.Execute();
        // The handler unsubscribes itself, so a later finish event cannot restart the tutorial. In
        // the immediate path it removes a handler that was never added, which C# treats as a
        // no-op. The controller reference is still required in both paths.
        UltraBossAnimationController.UltraBossAnimationFinish -= ultraBossAnimationFinished;
    }
    

    /// <summary>
    /// Start runs only once per component, so after a disable and re-enable these events have no
    /// handlers, and the analytics calls are skipped.
    /// </summary>
    private void OnDisable()
    {
        tutorialEventRewardChest -= SendEventTutorialRewardChest;
        tutorialEventFinish -= SendEventTutorialFinish;
    }
    
    private IEnumerator delayedHandMovement(GameObject target, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        TutorialManager.Instance.SetTutorialHand(target);
    }
    
    private IEnumerator delayedHandMovement(GameObject target)
    {
        yield return new WaitForEndOfFrame();
        TutorialManager.Instance.SetTutorialHand(target);
    }

    /// <summary>
    /// Waits the given number of seconds, then executes the step. This is how steps 4 and 6 are
    /// entered.
    /// </summary>
    private IEnumerator delayedTutorialStep(TutorialStep step, float delay)
    {
        yield return new WaitForSeconds(delay);
        step.Execute();
    }

    /// <summary>
    /// Sends the chest event and then pushes the user attributes.
    /// </summary>
    void SendEventTutorialRewardChest()
    {
        SWRVE.SendEvent("tutorial.openRewardChest");
        SWRVE.SendUserAttributes();
    }

    void SendEventTutorialFinish()
    {
        SWRVE.SendEvent("tutorial.finish");
        SWRVE.SendUserAttributes();
    }
}
