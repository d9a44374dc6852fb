/*
 * Drives the end-of-round screen for horde mode, from the first victory or failure display through
 * reward and XP claiming to the next scene. showResults is the entry point: on success it turns on
 * the player's god mode and shows a victory panel, and after five real-time seconds it calls
 * showHordeResults. On failure it goes straight to the failure screen and the results panel. Once
 * the results panel is up, Update fades the victory panel out. backToMenu and repeatMission both
 * go through endGame, which adds XP, pays rewards, sends analytics and then either loads the scene
 * or hands the scene name to an open chest panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AdvancedFPSCounter;

public class HordeResultsScreen : MonoBehaviour
{
	public FailureScreenHandler		failureScreen;
	public RewardProgressBar		resultsScreenRewards;
	public XpLevelProgressHandler      xpProgressBar;
	public GameObject				resultsPanel;
	public LevelUpRewardPanel		LevelUpRewardPanel;

	public ChestOpeningPanelHandler chestOpeningPanel;

    public GameObject victoryPanel;
    public GameObject failureHeader;
    public GameObject successHeader;

    // button that leads back to a menu
    public GameObject backToMenuButton;
    // button that repeats the mission
    public GameObject repeatButton;
    // button that continues the game
    public GameObject continueButton;

    public List<GameObject> objectsToHide;
    private CanvasGroup _victoryGroup;
    private ParticleSystem _victoryParticles;
	private Coroutine _autoContinueRoutine;

    // Use this for initialization
    void Start ()
	{
        initializeVictoryPanel();
	}

    // Update is called once per frame
    void Update ()
    {
	    // The fade starts only once the results panel is in the hierarchy. It stops when alpha
	    // reaches zero.
	    if (victoryPanel.activeSelf && resultsPanel.activeInHierarchy && _victoryGroup.alpha > 0)
	        fadeOutVictoryPanel();
	}

	void initializeVictoryPanel()
    {
        _victoryGroup       = victoryPanel.GetComponent<CanvasGroup>();
        _victoryParticles   = victoryPanel.GetComponentInChildren<ParticleSystem>();
	}

    void fadeOutVictoryPanel()
    {
        // This uses unscaled time, so the fade runs even if the game's time scale is zero. At a
        // rate of 2 per second, full alpha is gone in about 0.5 s.
        _victoryGroup.alpha -= Time.unscaledDeltaTime * 2;
        Color color         = _victoryParticles.main.startColor.color;
        color.a             = _victoryGroup.alpha;
        // MainModule is a struct view onto the particle system. Assigning startColor through it
        // writes the value back, so particles keep the panel's alpha.
        ParticleSystem.MainModule mainModule = _victoryParticles.main;
        mainModule.startColor = color;
    }

    void showVictoryPanel() {
	    // The handle is kept so that showHordeResults can cancel the five-second auto-advance when
	    // it is reached another way first.
	    _autoContinueRoutine = StartCoroutine(delayedShowHordeResults(true));
        victoryPanel.GetComponent<Button>().enabled = true;
        victoryPanel.SetActive(true);
        scaleInPanel(victoryPanel);
        AudioManager.Instance.playMusic(SoundIds.MUSIC_VICTORY_JINGLE);
    }

    void setObjectsToHideActiveState(bool activeState)
    {
        for (int i = 0; i < objectsToHide.Count; i++)
            objectsToHide[i].SetActive(activeState);
    }

    void scaleInPanel(GameObject panel)
    {
        Hashtable hash = new Hashtable();
        hash.Add("easeType", iTween.EaseType.spring);
        hash.Add("scale", new Vector3(10, 10, 10));
        hash.Add("time", 0.5f);
        hash.Add("islocal", true);
        hash.Add("movetopath", false);

        // ScaleFrom tweens from the given scale back to the current one. Resetting to one first
        // makes the panel always land at normal size, shrinking from 10x with a spring over 0.5 s.
        panel.transform.localScale = Vector3.one;

        iTween.ScaleFrom(panel.gameObject, hash);
    }

    private void OnEnable()
    {
		// This snapshots level and XP before the round's XP is added, so the bar can animate from
		// the old values. The text starts at "0".
		xpProgressBar.SetLevelInformationBeforeAddXP(GameData.Instance.getPlayerLevel(), GameData.Instance.getPlayerXp());
		xpProgressBar.XpTextToUpdate.text = "0";
    }

    private void OnDisable()
    {
        // This undoes the back-button block set in showResults and restores the hidden objects.
        // After endGame the restore list is already empty.
        GameData.Instance.setAndroidBackButtonAction(null);
        setObjectsToHideActiveState(true);
        resultsPanel.SetActive(false);
    }

    void initRewards(RewardProgressBar rewardProgressBar)
	{
        HordeModeController.Instance.initializeRewards(rewardProgressBar);
	}

    void animateRewards(RewardProgressBar rewardProgressBar)
    {
        // Once the current horde level is finished, its rewards are neither animated nor claimed
        // again (see claimRewards).
        if (GameData.Instance.isHordeCurrentlyPlayedLevelFishied())
            return;

        int numberOfWavesCompleted = GameData.Instance.getHordeCompletedWaves();

        // Only rewards gained beyond the stored completed waves animate, each 0.2 s later than the
        // one before. For example, with 2 waves stored and 4 gained, indexes 2 and 3 appear at 1.4
        // s and 1.6 s.
        for (int i = numberOfWavesCompleted; i < rewardProgressBar.getNumberOfGainedRewards(); i++)
            rewardProgressBar.scaleInReward(i, 1f + i * 0.2f);
    }

    void showFailureScreen()
    {
        failureScreen.showFailureScreen();
        // A failure shows both the failure screen and the results panel at once.
        // showHordeResults(false) then hides the failure screen object again.
        showHordeResults(false);
        AudioManager.Instance.playMusic(SoundIds.MUSIC_FAIL_JINGLE);
    }
    
	private IEnumerator delayedShowHordeResults(bool success)
	{
		// Real-time wait, so this also fires while the game is paused through time scale.
		yield return new WaitForSecondsRealtime(5.0f);

		showHordeResults(success);
	}

	public void showHordeResults(bool success)
    {
        failureScreen.gameObject.SetActive(false);
        victoryPanel.GetComponent<Button>().enabled = false;

		// Stopping the pending coroutine keeps a manual call from being followed by a second,
		// automatic showHordeResults.
		if (_autoContinueRoutine != null)
		{
			StopCoroutine(_autoContinueRoutine);
			_autoContinueRoutine = null;
		}

        if (success)
            failureScreen.hideReviveButtons();

        // Failure offers back-to-menu and repeat, while success offers only continue.
        failureHeader.SetActive(!success);
        successHeader.SetActive(success);
        backToMenuButton.SetActive(!success);
        repeatButton.SetActive(!success);
        continueButton.SetActive(success);

        resultsPanel.SetActive(true);
        scaleInPanel(resultsPanel);
        
		initRewards(resultsScreenRewards);
		animateRewards(resultsScreenRewards);

		int xpGain = xpProgressBar.GetTotalXp();
		int xpToLevelUp = GameData.Instance.getRemainingXpToLevelUp();

		// The level-up panel opens when the gained XP reaches the next level.
		if (xpGain >= xpToLevelUp)
		{
			LevelUpRewardPanel.ShowDelay = 4.0f;
			LevelUpRewardPanel.gameObject.SetActive(true);
		}
    }

    public void showResults(bool success)
    {
        GameData.Instance.disableAndroidBackButton();
        setObjectsToHideActiveState(false);
        gameObject.SetActive(true);

        if (success == true)
        {
            // God mode keeps the player from dying while the victory panel plays out.
            LevelController.Instance.player.GetComponent<HealthHandler>().setGodMode(true);
            showVictoryPanel();
        }
        else
        {
            victoryPanel.SetActive(false);
            showFailureScreen();
        }
	}

    void addXp()
    {
        int totalXp = xpProgressBar.GetTotalXp();
		GameData.Instance.addXp(totalXp);
    }

    void claimRewards()
    {
        if (GameData.Instance.isHordeCurrentlyPlayedLevelFishied())
            return;

        // Reward amounts are looked up by the completed-wave count stored before this round, which
        // is updated below.
        int currentCompletedWaves = GameData.Instance.getHordeCompletedWaves();

        int coins = resultsScreenRewards.getCoinsReward(currentCompletedWaves);
        GameData.Instance.addCoins(coins, "Horde", true);

        int gems = resultsScreenRewards.getGemsReward(currentCompletedWaves);
        GameData.Instance.addGems(gems, "Horde", true);

        TokenCurrencyChest chest = resultsScreenRewards.getChestReward(currentCompletedWaves);
        if (chest != null)
        {
            chestOpeningPanel.ChestsConfigs = new List<TokenCurrencyChest>() { chest };
            chestOpeningPanel.gameObject.SetActive(true);
        }

        // The stored wave count only ever rises here, unless the level is completed just below.
        if (resultsScreenRewards.getNumberOfGainedRewards() > GameData.Instance.getHordeCompletedWaves())
            GameData.Instance.setHordeCompletedWaves(resultsScreenRewards.getNumberOfGainedRewards());

        int level = GameData.Instance.getSessionLiveEvent().hordeLevel;

        // Full progress on the highest reached level unlocks the next one and resets the wave
        // count. For example, at level 2 with highest 2, highest becomes 3 and waves become 0.
        // Replaying a lower level does not move it.
        if (resultsScreenRewards.getProgress() >= 1f && level >= GameData.Instance.getHordeHighestCompletedLevel())
        {
            GameData.Instance.setHordeHighestCompletedLevel(level + 1);
            GameData.Instance.setHordeCompletedWaves(0);
        }

        GameData.Instance.savePlayerData();
    }

	void sendHordeEndEvent()
	{
		LiveEvent liveEvent             = GameData.Instance.getSessionLiveEvent();
		// The frame rate is reported as 0 when no FPS counter instance exists.
		int framesPerSecond             = AFPSCounter.Instance ? AFPSCounter.Instance.CountFPSMedian() : 0;
		GameObject player               = LevelController.Instance.player;

		GameData.Instance.SetPlayerHealthAtTheEndOfMission(player.GetComponent<HealthHandler>().getHealthPercentage());

		SWRVE.EventBuilder eventBuilder = new SWRVE.EventBuilder();
		eventBuilder.AddParam("playerLevel", GameData.Instance.getPlayerLevel());
		// Indexes 0 to 2 expect the active skill list to hold at least three entries.
		eventBuilder.AddParam("skillNr1Name", GameData.Instance.getActiveSkills()[0]);
		eventBuilder.AddParam("skillNr1Used", GameData.Instance.getItemUsed(0));
		eventBuilder.AddParam("skillNr2Name", GameData.Instance.getActiveSkills()[1]);
		eventBuilder.AddParam("skillNr2Used", GameData.Instance.getItemUsed(1));
		eventBuilder.AddParam("skillNr3Name", GameData.Instance.getActiveSkills()[2]);
		eventBuilder.AddParam("skillNr3Used", GameData.Instance.getItemUsed(2));
		eventBuilder.AddParam("fps", framesPerSecond);
		eventBuilder.AddParam("lowestHp", GameData.Instance.getLowestHealthPercentage());
		eventBuilder.AddParam("finalHp", GameData.Instance.GetPlayerHealthPercentage());
		eventBuilder.AddParam("enemiesKilled", GameData.Instance.getSessionKillCount());
		eventBuilder.AddParam("enemiesSpawned", GameData.Instance.GetSessionEnemySpawnCount());
		eventBuilder.AddParam("weaponName", GameData.Instance.getActiveWeapon().name);
		eventBuilder.AddParam("attackButtonUse", GameData.Instance.getAttackButtonUse());
		eventBuilder.AddParam("cost", liveEvent.entranceFeeCost);
		eventBuilder.AddParam("costCurrency", liveEvent.entranceFeeCurrency);
		eventBuilder.AddParam("time", GameData.Instance.getSessionLength());
		eventBuilder.AddParam("topMission", GameData.Instance.getHighestCompletedLevel()+1);
		// Horde levels are zero-based here, so level 0 is reported as "LEVEL 1".
		eventBuilder.AddParam("name", liveEvent.eventType + " LEVEL " + (liveEvent.hordeLevel+1));
		eventBuilder.AddParam("finishedStages", GameData.Instance.getHordeHighestCompletedLevel());
		eventBuilder.AddParam("totalStageWaves", liveEvent.rewards.Count);
		eventBuilder.AddParam("finishedStageWaves", resultsScreenRewards.getNumberOfGainedRewards());

		SWRVE.SendEvent("horde.end", eventBuilder);
		SWRVE.SendUserAttributes(false);
    }

    void endGame(string sceneToLoad)
    {
        // Clearing the list before deactivating means OnDisable re-shows nothing, leaving the
        // scene change to handle those objects.
        objectsToHide.Clear();
        gameObject.SetActive(false);
        addXp();
        claimRewards();
		sendHordeEndEvent();
		LevelInfo.Instance.cleanup();

        // claimRewards may have opened the chest panel. In that case the scene name is passed to
        // it instead of transitioning now.
        if (chestOpeningPanel.gameObject.activeSelf)
            chestOpeningPanel.SceneToLoad = sceneToLoad;
        else
            TransitionManager.Instance.transitionTo(sceneToLoad);
    }

    public void backToMenu()
    {
        endGame("MainMenu");
    }

    public void repeatMission()
    {
        endGame("Game");
    }
}
