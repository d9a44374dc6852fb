/*
 * Runs a seven-step guided walkthrough of upgrading a gear item. It follows the same pattern as
 * the skill walkthrough, but adds a step that selects the item's own button in the gear list
 * before the upgrade button. Each step is started from the previous step's end-button callback,
 * and the last callback only sends an analytics event. Start wires every step, resets the item to
 * level 0 with exactly one token, saves, and then executes step 1. All steps share the
 * TutorialManager singleton's fade, highlight overlay, hand and hint, which each step reconfigures
 * for its target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class TutorialGearUpgrade : MonoBehaviour
{
    
	public GameObject GearSectionButton;
	/// <summary>
	/// Typed as SkillsPanelHandler. Step 2 uses its GetSkillButton to find the button for
	/// UpgradedSkill.
	/// </summary>
	public SkillsPanelHandler GearPanelHandler;
	public GameObject GearUpgradeButton;
	public GameObject UpgradeConfirmButton;
	public GameObject ClosePopupButton;
	public GameObject PopupBgButton;
    public GameObject PlaySectionButton;
    public GameObject PlayBigButton;
    /// <summary>
    /// Its Id drives the level and token reset at the end of Start, and its UpgradePrices drive the
    /// coin top-up in step 1.
    /// </summary>
    public Skill UpgradedSkill;
	
    public void Start()
    {
        // Every step exists before any is configured, because the callbacks refer to later steps
        // through closures.
        TutorialStep step1_clickGear = new TutorialStep();
        TutorialStep step2_SelectUpgrade = new TutorialStep();
        TutorialStep step3_UpgradeToken = new TutorialStep();
        TutorialStep step4_ConfirmUpgrade = new TutorialStep();
        TutorialStep step5_ClosePopup = new TutorialStep();
        TutorialStep step6_clickPlay = new TutorialStep();
        TutorialStep step7_clickBigPlay = new TutorialStep();

        // Start the tutorial with background
        TutorialManager.Instance.BackgroundFade.gameObject.SetActive(true);
        // The background fade is shown before step 1, so the first highlight has a backdrop.
        TutorialManager.Instance.FadeBackgroundIn();

        // Step 1.
        step1_clickGear.AddOnExecuteAction(
            () =>
            {
                // Configure step ending
                step1_clickGear.SetEndButton(GearSectionButton.GetComponent<Button>(),
                    () =>
                    {
                        step2_SelectUpgrade.Execute();
                    });
                                                 
                TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);                
                // The hand is activated now but moved onto the gear button only after the current
                // frame ends.
                StartCoroutine( delayedHandMovement(GearSectionButton) );

                // Configure UI highlight overlay
                TutorialManager.Instance.HighlightUIElement(GearSectionButton);
                
                // Change step conditionals
                PriceListSpecs specs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(UpgradedSkill.UpgradePrices);
                // The first upgrade costs the level 0 price. If the player has less, the whole
                // price is added. For example, a price of 50 with 20 coins gives 70 coins. With 50
                // or more, nothing is added.
                int nextLevelCost = specs.getPriceAtLevel(0);
                int tutorialUpgradeCost = GameData.Instance.getCoins();
                if (tutorialUpgradeCost < nextLevelCost) {
                    GameData.Instance.addCoins(nextLevelCost, "Tutorial",true);
                }
                
                // Disable confirmation popup
                LinkTopBarVisibility visibleTopBar =  Utils.getComponentInInactiveChildren<LinkTopBarVisibility>(GearPanelHandler.gameObject.transform);
                // The LinkTopBarVisibility found under the gear panel, including inactive
                // children, is destroyed together with the popup background's ScaleAnimOnEnable.
                Destroy(visibleTopBar);
                Destroy(PopupBgButton.GetComponentInChildren<ScaleAnimOnEnable>());
            });
            
        // Step 2.
        step2_SelectUpgrade.AddOnExecuteAction(
            () =>
            {
                SWRVE.SendEvent("tutorial.gearMenuOpen");

                // Cache health pack gameobject and disable scrolling
                GameObject healthPackButton = GearPanelHandler.GetSkillButton(UpgradedSkill);
                // The gear list is locked so the selected entry stays where the hand points. It is
                // not unlocked in this class.
                GearPanelHandler.GetComponentInChildren<ScrollRect>().enabled = false;
                
                // Configure step ending
                step2_SelectUpgrade.SetEndButton(healthPackButton.GetComponentInChildren<Button>(),
                    () =>
                    {
                        step3_UpgradeToken.Execute();
                    });
                
                // Configure UI highlight overlay
                TutorialManager.Instance.RemoveAllUIElementsFromHightlight();  
                StartCoroutine( delayedHandMovement(healthPackButton) );
                TutorialManager.Instance.HighlightUIElement(healthPackButton);
                TutorialManager.Instance.FadeBackgroundOutIn();
            });
            
        // Step 3.
        step3_UpgradeToken.AddOnExecuteAction(
            () =>
            {
                // Configure step ending
                step3_UpgradeToken.SetEndButton(GearUpgradeButton.GetComponent<Button>(),
                    () =>
                    {
                        step4_ConfirmUpgrade.Execute();
                    });
                
                // Configure UI highlight overlay
                TutorialManager.Instance.RemoveAllUIElementsFromHightlight();  
                // The hand is placed directly here, with no frame delay.
                TutorialManager.Instance.SetTutorialHand(GearUpgradeButton);
                TutorialManager.Instance.HighlightUIElement(GearUpgradeButton);
                
                // Skip close popup
                ClosePopupButton.GetComponent<Button>().enabled = false;
            });
            
        // Step 4.
        step4_ConfirmUpgrade.AddOnExecuteAction(
            () =>
            {
                SWRVE.SendEvent("tutorial.gearUpgrade");
                
                // Enable upgrade description
                TutorialManager.Instance.TutorialHint.gameObject.SetActive(true);
                // The hint must be active before this 0.5 second fade-in coroutine starts.
                StartCoroutine(TutorialManager.FadeIn(TutorialManager.Instance.TutorialHint.gameObject, 0.5f));
                
                // Configure hint text
                TutorialManager.Instance.SetHintText(Localizer.text("UPGRADE_HEALTHPACK"));
                // Anchors the hint at the given offset from the confirm button's RectTransform.
                TutorialManager.Instance.SetTutorialHintRelativePosition(UpgradeConfirmButton.GetComponent<RectTransform>(),
                                                                           new Vector2(-0.3f,-1.5f));
                
                // Configure step ending
                step4_ConfirmUpgrade.SetEndButton(UpgradeConfirmButton.GetComponent<Button>(),
                    () =>
                    {
                        step5_ClosePopup.Execute();
                    });
                
                // Configure UI highlight overlay
                TutorialManager.Instance.RemoveAllUIElementsFromHightlight();  
                TutorialManager.Instance.SetTutorialHand(UpgradeConfirmButton);
                TutorialManager.Instance.HighlightUIElement(UpgradeConfirmButton);
                // Both the confirm button and the hint are highlighted above the fade.
                TutorialManager.Instance.HighlightUIElement(TutorialManager.Instance.TutorialHint.gameObject);
                
                // Skip close popup
                PopupBgButton.GetComponent<Button>().enabled = false;
                
            });
        
        // Step 5.
        step5_ClosePopup.AddOnExecuteAction(
            () =>
            { 
                // Configure step ending
                step5_ClosePopup.SetEndButton(ClosePopupButton.GetComponent<Button>(),
                    () =>
                    {
                        step6_clickPlay.Execute();
                    });    

                // Configure hint text
                TutorialManager.Instance.SetHintText(Localizer.text("HEALTHPACK_UPGRADED"));
                // Highlights from step 4 are not cleared here, so the close button is added to the
                // existing highlights.
                TutorialManager.Instance.SetTutorialHand(ClosePopupButton);
                
                // Configure UI highlight overlay
                TutorialManager.Instance.HighlightUIElement(ClosePopupButton);
                
                // Enable close popup
                ClosePopupButton.GetComponent<Button>().enabled = true;
                
            });
            
        // Step 6.
        step6_clickPlay.AddOnExecuteAction(
            () =>
            {
                // The hand is shown again for the navigation steps that follow the popup.
                TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
                
                // Configure step ending
                step6_clickPlay.SetEndButton(PlaySectionButton.GetComponent<Button>(),
                    () =>
                    {
                        step7_clickBigPlay.Execute();
                    });  
                                  
                // Configure UI highlight overlay
                TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
                StartCoroutine( delayedHandMovement(PlaySectionButton) );
                TutorialManager.Instance.HighlightUIElement(PlaySectionButton);   
                TutorialManager.Instance.FadeBackgroundOutIn();
                
                // Hides the hint from steps 4 and 5.
                TutorialManager.Instance.TutorialHint.gameObject.SetActive(false);
            });
            
        // Step 7.
        step7_clickBigPlay.AddOnExecuteAction(
            () =>
            {
                SWRVE.SendEvent("tutorial.gearPlay");
                TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
                
                // Configure step ending
                step7_clickBigPlay.SetEndButton(PlayBigButton.GetComponent<Button>(),
                    () =>
                    {
                        // No step follows; this callback only reports the boss mission start.
                        SWRVE.SendEvent("tutorial.bossMissionStart");
                    });  
                                  
                // Configure UI highlight overlay
                TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
                StartCoroutine( delayedHandMovement(PlayBigButton) );
                TutorialManager.Instance.HighlightUIElement(PlayBigButton); 
                TutorialManager.Instance.FadeBackgroundOutIn();
                
                TutorialManager.Instance.TutorialHint.gameObject.SetActive(false);
            });
            
        // Skill reset
        string skillName = UpgradedSkill.Id;
        // The level is brought to 0 by adding its negative. For example, level 2 gives
        // increaseSkillLevel(id, -2). At level 0, nothing is called.
        int levelReset = GameData.Instance.getSkillLevel(skillName);
        if (levelReset != 0) {
            GameData.Instance.increaseSkillLevel(skillName, -levelReset);
        }
        int tokenReset = GameData.Instance.getTokenCount(skillName);
        // Tokens are brought to exactly 1. For example, 3 tokens gives addTokens(-2), and 0 tokens
        // gives addTokens(+1).
        if (tokenReset != 1) {
            GameData.Instance.addTokens(skillName, -(tokenReset-1));
        }
        GameData.Instance.SendSkillStatusEvent();
        // Saves the reset before step 1 runs. Unlike the skill walkthrough, no active skill slot
        // is set here.
        GameData.Instance.savePlayerData();
        
        step1_clickGear.Execute();
    }
    
    private IEnumerator delayedTextHint(GameObject target, Vector2 relativeOffset)
    {
        yield return new WaitForEndOfFrame();
        TutorialManager.Instance.SetTutorialHintRelativePosition(target.GetComponent<RectTransform>(),
                                                                        relativeOffset);
    }
    
    /// <summary>
    /// Waits for the end of the frame, then moves the hand onto the target.
    /// </summary>
    private IEnumerator delayedHandMovement(GameObject target)
    {
        yield return new WaitForEndOfFrame();
        TutorialManager.Instance.SetTutorialHand(target);
    }
}
