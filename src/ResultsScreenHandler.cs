/*
 * Runs the end-of-mission screens. showResults shows either a victory panel or the failure screen.
 * On victory, displayResults runs after a five-second real-time wait, or earlier if something
 * calls it directly. It grants the session's coins, XP and gems, animates the counted totals and
 * sends a mission summary. Boss levels that are not ultra-boss missions use the boss success
 * screen and boss XP handler, and every other level uses the standard ones. After the coins are
 * granted, Update offers rewarded-video buttons that raise the grant to x2 and then x3, and
 * continuePressed closes the screen and opens the chest panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ResultsScreenHandler : MonoBehaviour {

    public Canvas parentCanvas;
    public ChestOpeningPanelHandler ChestOpeningPanel;
    public TokenCurrencyChest BossTokensChest;
    public TokenCurrencyChest PassiveTokensChest;
    public FailureScreenHandler failureScreen;
    public GameObject successScreen;
    public GameObject victoryPanel;
    public XpLevelProgressHandler StandardResultsXpLevelProgressHandler;
    public XpLevelProgressHandler BossResultsXpLevelProgressHandler;
    /// <summary>
    /// Set to the standard or boss handler in displayResults before displayCoinsResults reads its
    /// XP total, so it is unset until results are displayed.
    /// </summary>
    private XpLevelProgressHandler xpLevelProgressHandler;
    public Text VictoryText;
    public Text VictoryTextOutline;
    public Image levelFillImage;
    public Image progressIndicator;
    public Image trophyImage;
	/// <summary>
	/// displayBossResults overwrites this and doubleCoinsInfo with the boss versions, and nothing
	/// here sets them back.
	/// </summary>
	public Button DoubleCoinsButton;
    public Button TrippleCoinsButton;
	public GameObject doubleCoinsInfo;
    /// <summary>
    /// Index 0 shows the crystal total and index 1 the coin total, as written by
    /// updateTotalCrystals and updateTotalCoins.
    /// </summary>
    public TableCol[] resultCols;
    public List<GameObject> ObjectsToHide;

    [Header("Boss Results Screen")]
    public GameObject bossSuccessScreen;
    public Text bossTotalCoins;
	public Button bossDoubleCoinsButton;
    public Button bossTrippleCoinsButton;
	public GameObject bossDoubleCoinsInfo;

	public WeaponIds[] WeaponsIds;
    public LevelUpRewardPanel LevelUpRewardPanel;

	/// <summary>
	/// Kept so displayResults can cancel the pending delayed display when it is called early, which
	/// prevents a second display.
	/// </summary>
	private Coroutine _autoContinueRoutine;
	private CanvasGroup _victoryGroup;
    private ParticleSystem _victoryParticles;
    private AudioSource _expLoopSound;
	/// <summary>
	/// Set by showResults; Start hides the object only when showResults has not already run.
	/// </summary>
	private bool _isShown;

	private bool wasCoinsDoubled;
    /// <summary>
    /// The base coin grant. It is the amount every multiplier scales, and while it is zero the
    /// multiply buttons stay hidden.
    /// </summary>
    private int totalDisplayedCoins;
    /// <summary>
    /// Counts successful ad multiplications since the last OnEnable: at 0 only the double button
    /// can show, at 1 only the triple button.
    /// </summary>
    private int wasCoinsMultipliedCount;
    /// <summary>
    /// The multiplier last applied (2 or 3); it is read only once the count above is nonzero.
    /// </summary>
    private int coinsMultiplicationValue;

	private bool _isBossLevel;
	private bool _isUltraBossLevel;

    private bool trippleCoinsEnabled;

	// Use this for initialization
	void Start () {
		if(!_isShown){
			gameObject.SetActive(false);
		}
		// Uses the first clip of the EXP loop spec as a looping counting sound shared by every
		// count-up.
		_expLoopSound = ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_EXP_LOOP).getSource(ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_EXP_LOOP).sounds[0]);
		_expLoopSound.loop = true;
		_victoryGroup = victoryPanel.GetComponent<CanvasGroup>();
        _victoryParticles = victoryPanel.GetComponentInChildren<ParticleSystem>();
		AudioManager.Instance.playSound(SoundIds.SOUND_VICTORY_PANEL);
        // Remote attribute that defaults to false, so the triple button stays hidden unless it is
        // turned on.
        trippleCoinsEnabled = SWRVE.GetPlatformSpecificResourceAttribute<bool>("AdsRewardedVideos", "TrippleCoinsEnabled", false);
	}

    /// <summary>
    /// Resetting here lets each new showing of the screen offer a fresh double.
    /// </summary>
    public void OnEnable() {
        wasCoinsMultipliedCount = 0;
    }
	
	// Update is called once per frame
	void Update () {

		// Alpha drops by 2 per real second, so a full fade from 1 takes half a second, and the
		// particles' start alpha follows it.
		if (successScreen.activeInHierarchy && _victoryGroup.alpha > 0) {
            _victoryGroup.alpha -= Time.unscaledDeltaTime * 2;
            Color alphaColor = _victoryParticles.main.startColor.color;
            alphaColor.a = _victoryGroup.alpha;
            // The main module is a struct that forwards to the particle system, so assigning
            // through this local copy still changes the particles.
            var mainModule = _victoryParticles.main;
            mainModule.startColor = alphaColor;
		}

        bool playerCompletedTutorial = GameData.Instance.isTutorialCompleted();

        if (successScreen.activeInHierarchy)
        {
            // Re-evaluated every frame, so a button disappears as soon as a successful ad raises
            // the count or no rewarded video is available.
            DoubleCoinsButton.gameObject.SetActive(playerCompletedTutorial && wasCoinsMultipliedCount == 0 && totalDisplayedCoins > 0 && AdvertisementManager.Instance != null && AdvertisementManager.Instance.HasRewardedVideo());
            TrippleCoinsButton.gameObject.SetActive(playerCompletedTutorial && wasCoinsMultipliedCount == 1 && trippleCoinsEnabled && totalDisplayedCoins > 0 && AdvertisementManager.Instance != null && AdvertisementManager.Instance.HasRewardedVideo());
        }
        else if (bossSuccessScreen.activeInHierarchy)
        {
            bossDoubleCoinsButton.gameObject.SetActive(playerCompletedTutorial && wasCoinsMultipliedCount == 0 && totalDisplayedCoins > 0 && AdvertisementManager.Instance != null && AdvertisementManager.Instance.HasRewardedVideo());
            bossTrippleCoinsButton.gameObject.SetActive(playerCompletedTutorial && wasCoinsMultipliedCount == 1 && trippleCoinsEnabled && totalDisplayedCoins > 0 && AdvertisementManager.Instance != null && AdvertisementManager.Instance.HasRewardedVideo());
        }
    }

    /// <summary>
    /// Clamping maps any input to 2 or 3, e.g. 1 becomes 2 and 5 becomes 3. Without a ready
    /// rewarded video nothing happens, and coins are granted only if the ad callback reports
    /// success.
    /// </summary>
    public void multiplyCoinsPressed(int multiplication) {

        multiplication = Mathf.Clamp(multiplication, 2, 3);

        string SwrveWhereString = "doublecoins";
        if (multiplication == 3)
        {
            SwrveWhereString = "tripplecoins";
        }
        if (AdvertisementManager.Instance != null && AdvertisementManager.Instance.HasRewardedVideo())
        {
            SWRVE.EventBuilder rewardedShowEvent = new SWRVE.EventBuilder();
            rewardedShowEvent.AddParam("where", SwrveWhereString);
            SWRVE.SendEvent("ads.rewardedShow", rewardedShowEvent);

            AdvertisementManager.Instance.ShowRewardedVideo(delegate (bool success)
            {
                // Send to Swrve 'rewardedClose' event
                SWRVE.EventBuilder rewardedCloseEvent = new SWRVE.EventBuilder();
                rewardedCloseEvent.AddParam("where", SwrveWhereString);
                rewardedCloseEvent.AddParam("rewarded", success ? 1 : 0);
                SWRVE.SendEvent("ads.rewardedClose", rewardedCloseEvent);

                if (success)
                {
                    multiplyPlayerCoins(multiplication);
                }
            });
        }
    }

    /// <summary>
    /// The base coins were already granted, so only the shares beyond the previous multiplier are
    /// added. Example: 100 coins doubled adds 100, then tripled adds 100 more.
    /// </summary>
    private void multiplyPlayerCoins(int multiplication) {

        // If triple is applied with no earlier double, the previous multiplier is 1 and twice the
        // base is added.
        int previousMultiplication = wasCoinsMultipliedCount > 0 ? coinsMultiplicationValue : 1;
        wasCoinsMultipliedCount++;
        coinsMultiplicationValue = multiplication;
        GameData.Instance.addCoins(totalDisplayedCoins * (multiplication - previousMultiplication), "GameplayAds", true);
        GameData.Instance.savePlayerData();
        
        // Sets each running tween's time to zero and ticks it once, pushing it to its end so the
        // earlier count-up finishes before the new one starts.
        foreach (iTween anim in GetComponents<iTween>())
        {
            anim.time = 0;
            anim.SendMessage("Update");
        }

        // Counts from base×(m−1) to base×m, e.g. a base of 100 goes 100→200 when doubled and
        // 200→300 when tripled.
        iTween.ValueTo(gameObject, iTween.Hash("from", totalDisplayedCoins * (multiplication-1), "to", totalDisplayedCoins * multiplication, "time", 1f, "delay", 0.2f, "easeType", iTween.EaseType.easeInOutSine, "onupdate", "updateTotalCoins"));
        // The counting sound starts with the tween's 0.2 s delay and ends at 1.2 s, when the
        // 1-second tween finishes.
        StartCoroutine(startCountingSound(0.2f));
        StartCoroutine(endCountingSound(1.2f, true));
        doubleCoinsInfo.SetActive(true);
        doubleCoinsInfo.GetComponentInChildren<Text>().text = "x" + multiplication;
    }
    
	/// <summary>
	/// Stops every pending coroutine, including count sounds and scale-ins, before handing over to
	/// the chest panel.
	/// </summary>
	public void continuePressed()
    {
		GameData.Instance.disableAndroidBackButton ();
		StopAllCoroutines ();
		_expLoopSound.Stop ();
		_expLoopSound.loop = false;
        gameObject.SetActive(false);
        // Recomputed here without the ultra-boss check, so ultra-boss missions also get the boss
        // chest.
        _isBossLevel = GameData.Instance.isBossLevel(GameData.Instance.getSessionLevel());
		if (_isBossLevel) {
            ChestOpeningPanel.ChestsConfigs = new List<TokenCurrencyChest>() { BossTokensChest };
            if (!GameData.Instance.CompletedCurrentLevelFirstTime)
            {
                ChestOpeningPanel.ForcedTokensCount = 1;
            }
            ChestOpeningPanel.gameObject.SetActive(true);
        } else {
            ChestOpeningPanel.ChestsConfigs = new List<TokenCurrencyChest>() { PassiveTokensChest };
			ChestOpeningPanel.gameObject.SetActive (true);
		}
	}

    /// <summary>
    /// Reactivates the objects that showResults hid.
    /// </summary>
    public void showHiddenObjects()
    {
        for (int i = 0; i < ObjectsToHide.Count; i++)
        {
            ObjectsToHide[i].SetActive(true);
        }
    }

    void updateTotalCrystals(float value)
    {
        // Positive values show as "+N" and zero or negatives as plain numbers; the int cast
        // truncates, e.g. 41.7 shows "+41".
        resultCols[0].totalText.text = value > 0 ? "+" + ((int)value).ToString() : "" + (int)value;
    }

    void updateTotalCoins(float value)
    {
        // Uses the same boss/ultra-boss test as displayResults, so the count lands on the screen
        // that is showing.
        if (_isBossLevel && !_isUltraBossLevel){
            bossTotalCoins.text = value > 0 ? "+" + ((int)value).ToString() : "" + (int)value;
        }else
        {
            resultCols[1].totalText.text = value > 0 ? "+" + ((int)value).ToString() : "" + (int)value;
        }
    }

	/// <summary>
	/// Both outcomes spring their panel in from 10× scale over 0.5 s. Success also schedules
	/// delayedShowResults and fires the end-game events.
	/// </summary>
	public void showResults(bool success)
	{
		GameData.Instance.disableAndroidBackButton ();
		Hashtable fromScale = new Hashtable ();
		fromScale.Add ("easeType", iTween.EaseType.spring);
		fromScale.Add ("scale", new Vector3 (10f, 10f, 10f));
		fromScale.Add ("time", 0.5f);
		fromScale.Add("islocal", true);
		fromScale.Add("movetopath",false);
		this._isShown = true;
		gameObject.SetActive(true);
        for (int i = 0; i < ObjectsToHide.Count; i++)
        {
            ObjectsToHide[i].SetActive(false);
        }

		if (success) {
			this.failureScreen.gameObject.SetActive (false);
			successScreen.gameObject.SetActive (false);

			victoryPanel.SetActive (true);
			GameData.Instance.setRootWindowOnStack (victoryPanel.gameObject);
			// The scale is reset before ScaleFrom, because ScaleFrom ends at the current scale and
			// a leftover scale would change the final size.
			victoryPanel.transform.localScale = Vector3.one;
			iTween.ScaleFrom (victoryPanel, fromScale);
			AudioManager.Instance.playMusic (SoundIds.MUSIC_VICTORY_JINGLE);
			// show results panel after some seconds of display
			_autoContinueRoutine = StartCoroutine (delayedShowResults ());

			this.GetComponent<PlayMusic>().enabled = true;
			LevelController.Instance.endGameEvents();
		} else {
			this.failureScreen.showFailureScreen ();
			this.failureScreen.transform.localScale = Vector3.one;
			iTween.ScaleFrom (this.failureScreen.gameObject, fromScale);
			successScreen.gameObject.SetActive (false);

			victoryPanel.SetActive (false);
			AudioManager.Instance.playMusic (SoundIds.MUSIC_FAIL_JINGLE);
		}
	}

	/// <summary>
	/// The real-time wait ignores Time.timeScale, so the display still happens while gameplay is
	/// paused.
	/// </summary>
	IEnumerator delayedShowResults(){
		yield return new WaitForSecondsRealtime (5f);
		displayResults();
	}


    /// <summary>
    /// Sums the three session coin sources and grants them once. It then counts the label up from 0
    /// over 1 s after a 1.4 s delay. Nothing is granted or animated when the sum is zero or less.
    /// </summary>
    void displayCoinsResults() {

        updateTotalCoins(0);

        int totalGameplayCoins = GameData.Instance.getSessionMandatoryObjectivesCoins() + GameData.Instance.getSessionOptionalObjectivesCoins() + GameData.Instance.getSessionEnemyCoins();

        if (totalGameplayCoins > 0)
        {
            totalDisplayedCoins = totalGameplayCoins;
            GameData.Instance.addCoins(totalGameplayCoins, "Gameplay", true);
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", totalGameplayCoins, "time", 1, "delay", 1.4f, "easeType", iTween.EaseType.easeInOutSine, "onupdate", "updateTotalCoins"));
            StartCoroutine(startCountingSound(1.4f));
            int earnedXp = xpLevelProgressHandler.GetTotalXp();
            bool stopLoopingSound = true;
            // When XP was earned the loop sound is left running at 2.4 s; only the end cue plays
            // then.
            if (earnedXp > 0)
            {
                stopLoopingSound = false;
            }
            StartCoroutine(endCountingSound(2.4f, stopLoopingSound));
        }

    }

    void displayNormalResults()
    {
        bossSuccessScreen.SetActive(false);
        showScreen(successScreen, 1.35f);

        for (int i = 0; i < resultCols.Length; i++)
        {
            resultCols[i].totalText.text = "0";
            // Staggers each column's appearance by 0.2 s, e.g. columns 0, 1 and 2 appear at 1.0,
            // 1.2 and 1.4 s.
            float scaleDelay = 1 + 0.2f * i;
            setToScaleIn(scaleDelay, resultCols[i].totalText.transform.parent.gameObject, Vector3.zero);
        }
        int sessionCrystalCount = GameData.Instance.getSessionCrystalCount();
        if (sessionCrystalCount > 0)
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", sessionCrystalCount, "time", 1, "delay", 1.2f, "easeType", iTween.EaseType.easeInOutSine, "onupdate", "updateTotalCrystals"));
            StartCoroutine(startCountingSound(1.2f));
        }
        displayCoinsResults();
    }

    void displayBossResults()
    {
        // The swap makes the multiplier label here and in multiplyPlayerCoins target the boss
        // screen.
        DoubleCoinsButton = bossDoubleCoinsButton;
        doubleCoinsInfo = bossDoubleCoinsInfo;
        successScreen.SetActive(false);
		showScreen (bossSuccessScreen, 1f);
        displayCoinsResults();
    }

	/// <summary>
	/// Springs the screen in from 5.5× to targetScale, makes it active and registers it as the root
	/// window.
	/// </summary>
	void showScreen(GameObject screen, float targetScale){
		Hashtable fromScale = new Hashtable ();
		fromScale.Add ("easeType", iTween.EaseType.spring);
		fromScale.Add ("scale", new Vector3 (5.5f, 5.5f, 5.5f));
		fromScale.Add ("time", 0.5f);
		fromScale.Add("islocal", true);
		fromScale.Add("movetopath",false);

		// targetScale is set first because ScaleFrom animates toward the current scale.
		screen.transform.localScale = new Vector3(targetScale, targetScale, targetScale);
		iTween.ScaleFrom (screen, fromScale);
		screen.gameObject.SetActive (true);
		GameData.Instance.setRootWindowOnStack (screen.gameObject);
	}

	/// <summary>
	/// Order matters here. The boss flags are set first because updateTotalCoins reads them.
	/// SetLevelInformationBeforeAddXP must see the level and XP before addXp runs. The previous
	/// level is captured before addXp so a level-up can be detected.
	/// </summary>
	public void displayResults()
	{
		_isBossLevel = GameData.Instance.isBossLevel(GameData.Instance.getSessionLevel());
		_isUltraBossLevel = GameData.Instance.GalaxyConfigPrefab.IsMissionWithUltraBoss(GameData.Instance.getSessionLevel() + 1);

		victoryPanel.GetComponent<Button> ().enabled = false;
		if (_autoContinueRoutine != null) {
			StopCoroutine (_autoContinueRoutine);
			_autoContinueRoutine = null;
		}
        gameObject.SetActive(true);

		if (_isBossLevel && !_isUltraBossLevel) {
            xpLevelProgressHandler = BossResultsXpLevelProgressHandler;
            xpLevelProgressHandler.SetLevelInformationBeforeAddXP(GameData.Instance.getPlayerLevel(), GameData.Instance.getPlayerXp());
            displayBossResults();
        } else {
            xpLevelProgressHandler = StandardResultsXpLevelProgressHandler;
            xpLevelProgressHandler.SetLevelInformationBeforeAddXP(GameData.Instance.getPlayerLevel(), GameData.Instance.getPlayerXp());
            displayNormalResults();
        }

        // Runs after any boss swap, so the correct multiplier label starts hidden.
        doubleCoinsInfo.SetActive(false);
        StartCoroutine (startCountingSound (1.8f));

        DifficultyData difficultyData = GameData.Instance.GetDifficultyData();
        int sector = GameData.Instance.GalaxyConfigPrefab.GetSystemOfLevel(GameData.Instance.getSessionLevel());
        // Performance is recorded only when the difficulty data's sector matches the current
        // absolute system index, and a boss level also marks the sector finished.
        if (difficultyData.CurrentSectorIndex == GameData.Instance.getCurrentGalaxyAbsoluteSystemIndex())
        {
            difficultyData.RegisterPlayerPerformance(GameData.Instance.getLowestHealthPercentage());
            if (_isBossLevel)
            {
                difficultyData.RegisterSectorFinished();

                // Check for "Real Pioneer" platinum achievement
                const int PIONEER_SECTOR = 5;
                // The saved flag makes this unlock happen once; it also needs the tutorial to be
                // complete and the level to sit in sector 5.
                if (!GameData.Instance.AchievementRealPioneerUnlocked && ((sector == PIONEER_SECTOR) && GameData.Instance.isTutorialCompleted()))
                {
                    SocialManager.Instance.UnlockAchievement("CgkInaul8-MXEAIQAw");
                    GameData.Instance.AchievementRealPioneerUnlocked = true;
                    GameData.Instance.savePlayerData();
                }
            }
        }

        int receivedXP = xpLevelProgressHandler.GetTotalXp();
        int previousPlayerLevel = GameData.Instance.getPlayerLevel();
        GameData.Instance.addXp(receivedXP);
		GameData.Instance.addGems(GameData.Instance.getSessionGemCount(), "Gameplay", true);

        SWRVE.EventBuilder missionSummaryEvent = new SWRVE.EventBuilder();
        missionSummaryEvent.AddParam("receivedXP", receivedXP);
        missionSummaryEvent.AddParam("playerLevel", GameData.Instance.getPlayerLevel());
        // Reports the base coin grant, since ad multiplication can only happen after this point.
        missionSummaryEvent.AddParam("givenSC", totalDisplayedCoins);
        missionSummaryEvent.AddParam("missionId", GameData.Instance.getTotalMissionNo());
        SWRVE.SendEvent("mission.summary", missionSummaryEvent);

        SWRVE.SendUserAttributes(false);

        GameData.Instance.savePlayerData();

        // A changed level after addXp opens the reward panel.
        if (previousPlayerLevel != GameData.Instance.getPlayerLevel())
        {
            // level up - show reward panel
            LevelUpRewardPanel.gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// After the delay, activates the item, scales it from 3× and fades it in over 0.2 s, and also
    /// slides it from the offset position when the offset is nonzero.
    /// </summary>
    IEnumerator scaleInItem(float delay, GameObject item, Vector3 movementOffset){
        yield return new WaitForSecondsRealtime(delay);
        item.SetActive(true);
		Hashtable scaleHash = new Hashtable();
        scaleHash.Add("scale", Vector3.one * 3);
        scaleHash.Add("time", 0.2f);
        scaleHash.Add("ignoretimescale", true);
        scaleHash.Add("easytype", "spring");
        iTween.ScaleFrom(item, scaleHash);
        iTween.FadeFrom(item, 0, 0.2f);
        if (!movementOffset.Equals(Vector3.zero))
        {
            iTween.MoveFrom(item, item.transform.position + movementOffset, 0.2f);
        }
    }

    void setToScaleIn(float delay, GameObject item, Vector3 movementOffset){
        // Hidden immediately so the item stays invisible during the delay.
        item.SetActive(false);
        StartCoroutine(scaleInItem(delay, item, movementOffset));
    }

    IEnumerator startCountingSound(float delay){
        yield return new WaitForSecondsRealtime(delay);
        // Stopping first restarts the loop from the beginning instead of continuing an earlier
        // play.
        _expLoopSound.Stop();
        AudioManager.Instance.playSound(_expLoopSound);
    }

    IEnumerator endCountingSound(float delay, bool stopLoopingSound)
    {
        yield return new WaitForSecondsRealtime(delay);
		// The loop stops only when asked, but the end cue always plays.
		if (stopLoopingSound) {
			_expLoopSound.Stop ();
		}
        AudioManager.Instance.playSound (SoundIds.SOUND_EXP_LOOP_END);
    }

}
