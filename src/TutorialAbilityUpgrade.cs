/*
 * Runs a six-step guided walkthrough of upgrading one skill from the main menu. Every step after
 * the first is started from the previous step's end-button callback, and the last step only sends
 * an analytics event. Start builds and wires all steps first. It then resets the skill to level 0
 * with exactly one token, saves, and only then executes step 1, so the steps see the reset state.
 * All steps share the TutorialManager singleton (fade background, highlight overlay, hand pointer
 * and hint), and each step reconfigures it for its own button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class TutorialAbilityUpgrade : MonoBehaviour
{
    
	/// <summary>
	/// Scene references wired in the inspector. They are dereferenced without null checks when
	/// their step runs, so an unassigned one only fails at that step.
	/// </summary>
	public GameObject SkillsSectionButton;
	public SkillsPanelHandler SkillsPanelHandler;
	public GameObject AbilityUpgradeButton;
	public GameObject UpgradeConfirmButton;
	public GameObject ClosePopupButton;
	public GameObject PopupBgButton;
    public GameObject PlaySectionButton;
    public GameObject PlayBigButton;
    /// <summary>
    /// Supplies the Id used by the level and token reset at the end of Start, and the UpgradePrices
    /// list used for the coin top-up in step 1.
    /// </summary>
    public Skill UpgradedSkill;
	
    public void Start()
    {
        // All steps are created before any is configured, because each step's action and end
        // callback refer by closure to steps declared after it.
        TutorialStep step1_clickSkills = new TutorialStep();
        TutorialStep step2_UpgradeToken = new TutorialStep();
        TutorialStep step3_ConfirmUpgrade = new TutorialStep();
        TutorialStep step4_ClosePopup = new TutorialStep();
        TutorialStep step5_clickPlay = new TutorialStep();
        TutorialStep step6_clickBigPlay = new TutorialStep();

        // Start the tutorial with background
        TutorialManager.Instance.BackgroundFade.gameObject.SetActive(true);
        // The fade is activated and faded in before step 1 runs, so the highlight overlay has a
        // background from the first step.
        TutorialManager.Instance.FadeBackgroundIn();

        // Step 1.
        step1_clickSkills.AddOnExecuteAction(
            () =>
            {
                // Configure step ending
                step1_clickSkills.SetEndButton(SkillsSectionButton.GetComponent<Button>(),
                    () =>
                    {
                        // Clicking the skills section button is what advances to step 2.
                        step2_UpgradeToken.Execute();
                    });                                  
                TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);                
                // The hand object is activated right away, but it is only moved onto the button
                // after the current frame ends, through the coroutine.
                StartCoroutine( delayedHandMovement(SkillsSectionButton) );

                // Configure UI highlight overlay
                TutorialManager.Instance.HighlightUIElement(SkillsSectionButton);
                
                // Change step conditionals
                PriceListSpecs specs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(UpgradedSkill.UpgradePrices);
                // Coin top-up: the price at level 0 is the cost of the first upgrade. If the
                // player has less, the full price is added, not the difference. For example, with
                // a price of 100 and 30 coins, 100 is added, leaving 130. With 100 coins or more,
                // nothing is added.
                int nextLevelCost = specs.getPriceAtLevel(0);
                int tutorialUpgradeCost = GameData.Instance.getCoins();
                if (tutorialUpgradeCost < nextLevelCost) {
                    GameData.Instance.addCoins(nextLevelCost, "Tutorial",true);
                }

                // Disable confirmation popup
                LinkTopBarVisibility visibleTopBar =  Utils.getComponentInInactiveChildren<LinkTopBarVisibility>(SkillsPanelHandler.gameObject.transform);
                // The LinkTopBarVisibility is searched for under the skills panel, including
                // inactive children, and destroyed together with the popup background's
                // ScaleAnimOnEnable. Destroy removes them for the rest of this scene.
                Destroy(visibleTopBar);
                Destroy(PopupBgButton.GetComponentInChildren<ScaleAnimOnEnable>());
            });
            
        // Step 2.
        step2_UpgradeToken.AddOnExecuteAction(
            () =>
            {
                // Scrolling the skills list is switched off while the tutorial points at a fixed
                // button in it. It is not switched back on here.
                SkillsPanelHandler.GetComponentInChildren<ScrollRect>().enabled = false;
                SWRVE.SendEvent("tutorial.skillMenuOpen");
                TutorialManager.Instance.FadeBackgroundOutIn();

                // Configure step ending
                step2_UpgradeToken.SetEndButton(AbilityUpgradeButton.GetComponent<Button>(),
                    () =>
                    {
                        step3_ConfirmUpgrade.Execute();
                    });
                
                // Configure UI highlight overlay
                TutorialManager.Instance.RemoveAllUIElementsFromHightlight();  
                // Unlike step 1, the hand is placed immediately rather than through the
                // end-of-frame coroutine.
                TutorialManager.Instance.SetTutorialHand(AbilityUpgradeButton);
                TutorialManager.Instance.HighlightUIElement(AbilityUpgradeButton);
                
                // Skip close popup
                ClosePopupButton.GetComponent<Button>().enabled = false;
            });
            
        // Step 3.
        step3_ConfirmUpgrade.AddOnExecuteAction(
            () =>
            {
                SWRVE.SendEvent("tutorial.skillUpgrade");

                // Enable upgrade description
                TutorialManager.Instance.TutorialHint.gameObject.SetActive(true);
                // The hint is activated first, because the fade-in coroutine runs over 0.5 seconds
                // on an active object.
                StartCoroutine(TutorialManager.FadeIn(TutorialManager.Instance.TutorialHint.gameObject, 0.5f));
                
                // Configure hint text
                TutorialManager.Instance.SetHintText(Localizer.text("UPGRADE_HEALTH"));
                // The hint is placed relative to the confirm button's RectTransform, using the
                // given offset.
                TutorialManager.Instance.SetTutorialHintRelativePosition(UpgradeConfirmButton.GetComponent<RectTransform>(),
                                                                           new Vector2(-0.3f,-1.5f));
                                                                     
                // Configure step ending
                step3_ConfirmUpgrade.SetEndButton(UpgradeConfirmButton.GetComponent<Button>(),
                    () =>
                    {
                        step4_ClosePopup.Execute();
                    });
                
                // Configure UI highlight overlay
                TutorialManager.Instance.RemoveAllUIElementsFromHightlight();  
                TutorialManager.Instance.SetTutorialHand(UpgradeConfirmButton);
                TutorialManager.Instance.HighlightUIElement(UpgradeConfirmButton);
                // The hint is highlighted together with the button, so both stay above the fade
                // overlay.
                TutorialManager.Instance.HighlightUIElement(TutorialManager.Instance.TutorialHint.gameObject);
                
                // Skip close popup
                PopupBgButton.GetComponent<Button>().enabled = false;
            });
        
        // Step 4.
        step4_ClosePopup.AddOnExecuteAction(
            () =>
            {                     
                // Configure step ending
                step4_ClosePopup.SetEndButton(ClosePopupButton.GetComponent<Button>(),
                    () =>
                    {
                        step5_clickPlay.Execute();
                    });    
                
                // Configure hint text
                TutorialManager.Instance.SetHintText(Localizer.text("HEALTH_UPGRADED"));
                // This step does not clear earlier highlights, so the confirm button and hint stay
                // highlighted alongside the close button.
                TutorialManager.Instance.SetTutorialHand(ClosePopupButton);
                
                // Configure UI highlight overlay
                TutorialManager.Instance.HighlightUIElement(ClosePopupButton);
                
                // Enable close popup
                ClosePopupButton.GetComponent<Button>().enabled = true;
                
            });
            
        // Step 5.
        step5_clickPlay.AddOnExecuteAction(
            () =>
            {
                // The hand is reactivated in case something hid it during the popup steps.
                TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
                
                // Configure step ending
                step5_clickPlay.SetEndButton(PlaySectionButton.GetComponent<Button>(),
                    () =>
                    {
                        step6_clickBigPlay.Execute();
                                    
                    });  
                                  
                // Configure UI highlight overlay
                TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
                StartCoroutine( delayedHandMovement(PlaySectionButton) );
                TutorialManager.Instance.HighlightUIElement(PlaySectionButton);  
                TutorialManager.Instance.FadeBackgroundOutIn();
                // Hides the hint left over from steps 3 and 4.
                TutorialManager.Instance.TutorialHint.gameObject.SetActive(false);
            });
            
        // Step 6.
        step6_clickBigPlay.AddOnExecuteAction(
            () =>
            {
                SWRVE.SendEvent("tutorial.skillPlay");
                TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
                
                // Configure step ending
                step6_clickBigPlay.SetEndButton(PlayBigButton.GetComponent<Button>(),
                    () =>
                    {
                        // The final step has no follow-up step; its callback only reports the
                        // mission start.
                        SWRVE.SendEvent("tutorial.secondMissionStart");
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
        // Reset to level 0 by adding the negative of the current level. For example, level 3 gives
        // increaseSkillLevel(skill, -3). When the level is already 0, nothing is called.
        int levelReset = GameData.Instance.getSkillLevel(skillName);
        if (levelReset != 0) {
            GameData.Instance.increaseSkillLevel(skillName, -levelReset);
        }
        int tokenReset = GameData.Instance.getTokenCount(skillName);
        if (tokenReset != 1) {
            // Forces the token count to exactly 1. For example, 4 tokens gives addTokens(-3), and
            // 0 tokens gives addTokens(+1).
            GameData.Instance.addTokens(skillName, -(tokenReset-1));
        }
        GameData.Instance.SendSkillStatusEvent();
        // After reporting the skill status, slot 2 is set to the health pack skill, and everything
        // is saved before step 1 runs.
        GameData.Instance.setActiveSkill(2, SkillIds.PLAYER_SKILL_HEALTH_PACK);
        GameData.Instance.savePlayerData();
        
        // Start the tutorial
        step1_clickSkills.Execute();
    }
    
    private IEnumerator delayedTextHint(GameObject target, Vector2 relativeOffset)
    {
        yield return new WaitForEndOfFrame();
        TutorialManager.Instance.SetTutorialHintRelativePosition(target.GetComponent<RectTransform>(),
                                                                        relativeOffset);
    }
    
    /// <summary>
    /// Waits until the end of the current frame, then moves the tutorial hand onto the target.
    /// </summary>
    private IEnumerator delayedHandMovement(GameObject target)
    {
        yield return new WaitForEndOfFrame();
        TutorialManager.Instance.SetTutorialHand(target);
    }
}
