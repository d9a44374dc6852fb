/*
 * Fills in a boss-fight results panel each time it is enabled. It reads the current system index,
 * then paints each star flag that has a condition from saved progress. It then checks the fight's
 * star conditions, saves the newly met stars and pops their icons in one after another. Colors for
 * the obtained and unobtained looks are sampled in Awake from the first two containers, so
 * OnEnable relies on Awake having run first. The replay button stays visible only while a star is
 * still missing, and replayMission hides the panel and moves to the game scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BossResultsScreenHandler : MonoBehaviour
{
    [System.Serializable]
    public struct StarContainer
    {
        public Image flagCenterImage;
        public Image flagImage;
        public Image starIconSuccess;
        public Image starIconFail;
        public Text description;
    }

    public StarContainer[] starContainers = new StarContainer[3];
    public GameObject replayButton;
    public Text totalGems;

    private int _absoluteSystemIndex;

    private Color _flagCenterActiveColor;
    private Color _flagCenterInactiveColor;
    private Color _flagActiveColor;
    private Color _flagInactiveColor;
    private Color _textActiveColor;
    private Color _textInactiveColor;

    private Material _shineMaterial;

    /// <summary>
    /// The first container's look in the scene is taken as the unobtained style and the second's as
    /// the obtained style, so the prefab must be laid out that way. The second flag's material is
    /// reused as the shine for stars won this fight.
    /// </summary>
    void Awake()
    {
        _flagInactiveColor = starContainers[0].flagImage.color;
        _flagActiveColor = starContainers[1].flagImage.color;
        _flagCenterInactiveColor = starContainers[0].flagCenterImage.color;
        _flagCenterActiveColor = starContainers[1].flagCenterImage.color;
        _textInactiveColor = starContainers[0].description.color;
        _textActiveColor = starContainers[1].description.color;
        _shineMaterial = starContainers[1].flagImage.material;
    }

    /// <summary>
    /// Waits in real time, so a zero timeScale doesn't hold it back. It then shows the item, scales
    /// it in from three times its size over 0.2 seconds and plays the star sound for index 0 to 2;
    /// any other index plays no sound.
    /// </summary>
    IEnumerator scaleInItemCoroutine(GameObject item, float delay, int ElementIndex)
    {
        yield return new WaitForSecondsRealtime(delay);
        item.SetActive(true);
        Hashtable scaleArgs = new Hashtable();
        scaleArgs.Add("scale", Vector3.one * 3);
        scaleArgs.Add("time", 0.2f);
        scaleArgs.Add("ignoretimescale", true);
        scaleArgs.Add("easytype", " spring");
        iTween.ScaleFrom(item, scaleArgs);

        switch (ElementIndex)
        {
            case 0:
                AudioManager.Instance.playSound(SoundIds.SOUND_BOSS_RESULTS_PANEL_STAR_1);
                break;

            case 1:
                AudioManager.Instance.playSound(SoundIds.SOUND_BOSS_RESULTS_PANEL_STAR_2);
                break;

            case 2:
                AudioManager.Instance.playSound(SoundIds.SOUND_BOSS_RESULTS_PANEL_STAR_3);
                break;
        }
    }

    void scaleInItem(GameObject item, float delay, int ElementIndex)
    {
        // Hidden at once so the icon doesn't show during the wait before it pops in.
        item.SetActive(false);
        StartCoroutine(scaleInItemCoroutine(item, delay, ElementIndex));
    }

    void checkStarConditions()
    {
        StarCounterHandler starCounter = FindObjectOfType<StarCounterHandler>();
        starCounter.updateStarCounter();

        StarConditionsIngameHandler starConditionsHandler = FindObjectOfType<StarConditionsIngameHandler>();
        List<StarConditionScript> conditions = starConditionsHandler.getStarConditions();

        // Each success starts 0.2 seconds after the previous one, beginning at one second; two
        // successes start at 1.0 and 1.2, and delay ends at 1.4.
        float delay = 1;

        for (int i = 0; i < conditions.Count; ++i)
        {
            if (conditions[i] != null && conditions[i].GetIsSuccess(false))
            {
                // Condition i is saved as star i and drawn on container i with the shine material.
                GameData.Instance.setStar(_absoluteSystemIndex, i);
                updateFlagState(i, true, true);
                scaleInItem(starContainers[i].starIconSuccess.gameObject, delay, i);
                delay += 0.2f;
            }
        }
        // Passes the total stagger time, 0.4 for two successes and 0 for none, together with 1.0.
        starCounter.updateStarCounter(delay - 1, 1.0f);
    }

    private void updateFlagState(int flagIndex, bool isStarObtained, bool wasStarObtainedThisFight)
    {
        starContainers[flagIndex].description.color = isStarObtained ? _textActiveColor : _textInactiveColor;
        starContainers[flagIndex].starIconSuccess.gameObject.SetActive(isStarObtained);
        starContainers[flagIndex].starIconFail.gameObject.SetActive(!isStarObtained);

        starContainers[flagIndex].flagImage.color = isStarObtained ? _flagActiveColor : _flagInactiveColor;
        starContainers[flagIndex].flagCenterImage.color = isStarObtained ? _flagCenterActiveColor : _flagCenterInactiveColor;

        // Only stars won this fight get the shine; null puts the default UI material back.
        starContainers[flagIndex].starIconSuccess.material = wasStarObtainedThisFight ? _shineMaterial : null;
        starContainers[flagIndex].flagImage.material = wasStarObtainedThisFight ? _shineMaterial : null;
    }

    private void updateStarsState()
    {
        BossFightConfig config = GameData.Instance.getBossFightConfigForSystem(_absoluteSystemIndex);
        for (int i = 0; i < starContainers.Length; ++i)
        {
            // Containers with no matching condition keep their scene look.
            if (i < config.starConditions.Length)
            {
                starContainers[i].description.text = config.starConditions[i].getDescription();
                updateFlagState(i, GameData.Instance.isStarObtained(_absoluteSystemIndex, i), false);
            }
        }
    }

    private void updateReplayButtonState()
    {
        replayButton.SetActive(false);
        // Checks exactly three star slots.
        for (int i = 0; i < 3; ++i)
        {
            if (!GameData.Instance.isStarObtained(_absoluteSystemIndex, i))
            {
                replayButton.SetActive(true); //at least one star not obtained -> replay enabled
                break;
            }
        }
    }

    void OnEnable()
    {
        _absoluteSystemIndex = GameData.Instance.getCurrentGalaxyAbsoluteSystemIndex();

        // The order matters: saved stars are drawn first, new successes then overwrite them with
        // shine, and the replay check runs last so that stars saved this fight count.
        updateStarsState();
        checkStarConditions();
        updateReplayButtonState();

        totalGems.text = "+" + GameData.Instance.getSessionGemCount();

        AudioManager.Instance.playSound(SoundIds.SOUND_BOSS_RESULTS_PANEL_SHOW);
    }

    public void replayMission()
    {
        gameObject.SetActive(false);
        TransitionManager.Instance.transitionTo("Game");
    }
}
