/*
 * Drives the main menu scene. On start it resets time scale and picks the first unfinished
 * tutorial step, or queues the standard popups once every step is done. A coroutine shows the
 * queued popups one at a time by priority. Each frame it handles the back key, follows Facebook
 * login state, and links Facebook login to the SWIM account, where a conflict lets the player keep
 * the remote profile or log out. The tutorial-completed event, subscribed in OnEnable, queues the
 * standard popups again after the tutorial ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Swim.Logging;
using Zenject;
using UnityEngine;
using UnityEngine.SceneManagement;
using Swim.Social;
using Swim.Connection;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using System;

public class MenuStateManager : MonoBehaviour {
	[SerializeField]
	public PopupHandler PopupScreen;
	
	[SerializeField]
	public GameObject IntroSequence;
	
	[SerializeField]
	public MenuPanel mainPanel;
	
	[SerializeField]
	public MenuNavigationBar navigationBar;
	
	[SerializeField]
	public NavigationButton playButton;

	[SerializeField]
	public TutorialAbilityUpgrade TutorialAbilityUpgrade;
	
	[SerializeField]
	public TutorialGearUpgrade TutorialUpgradeGear;
	
	[SerializeField]
	public TutorialDailyReward TutorialDailyReward;

	[SerializeField]
	public FreeChestsHandler FreeChestsHandler;
	
	[SerializeField]
	public GameObject WelcomeOfferPopup;
	
	[SerializeField]
	public GameObject WelcomeOfferPopup3;
	
	[SerializeField]
	public GameObject RateUsPopup;
	
	[SerializeField]
	public GameObject UpdateGamePopup;
	
	[SerializeField]
	public GameObject PanelRestoreInfo;

	[SerializeField]
	public GalaxyUIHandler galaxyUIHandler;

	/// <summary>
	/// Pending popups, each entry unique by its GameObject. QueuedPopupsExecutor removes an entry
	/// only once its TryShow returns true.
	/// </summary>
	private List<PopupShowInfo> queuedPopups = new List<PopupShowInfo>();
	private MenuPanelsManager _panelsManager;
	private bool previousFBLoggedIn;
	private bool loginWithFBToSWIM = false;
	/// <summary>
	/// Set when a Facebook-to-SWIM registration starts and cleared by the first UserLogout, so the
	/// logout and its analytics event happen at most once per registration.
	/// </summary>
	private bool logoutSemaphore = false;
	/// <summary>
	/// Seconds of lockout after a Facebook login or logout toggle. Update counts it down in
	/// unscaled time, and a toggle is ignored while it is above zero.
	/// </summary>
	private float fbLoginLogoutDoubleTapPreventTime = 0;
	/// <summary>
	/// Makes sure the login-from-another-device handler is assigned only once, even though
	/// SWIMManager can appear after Start.
	/// </summary>
	private bool checkinFromAnotherDeviceHandlingOn;

	/// <summary>
	/// Resets timeScale to 1 in case the previous scene left the game paused or slowed.
	/// </summary>
	protected virtual void Start() {
		Time.timeScale = 1f;
		Resources.UnloadUnusedAssets();
        _panelsManager = GetComponent<MenuPanelsManager>();
		
		GameData.Instance.setAndroidBackButtonAction(null);

		GameData.Instance.SetTournamentsResourceFromSWRVE();

		if(!GameData.Instance.isTutorialCompleted()) {
			this.GetComponent<CheckInternetConnection>().enabled = false;
		}

		// Branches run in order, so only the first unfinished tutorial step starts. Standard
		// popups are queued only when the tutorial and all three follow-up tutorials are done.
		if (GameData.Instance.getHighestCompletedLevel() == -1 && !GameData.Instance.isTutorialCompleted()) {
			startGameWithTutorial();
		} else if(!GameData.Instance.tutorialAbilityUpgradeCompleted) {
			this.TutorialAbilityUpgrade.gameObject.SetActive(true);
		} else if(!GameData.Instance.tutorialGearUpgradeCompleted) {
			this.TutorialUpgradeGear.gameObject.SetActive(true);
		} else if(!GameData.Instance.tutorialDailyRewardsCompleted) {
			this.FreeChestsHandler.InitFreeChests();
			this.TutorialDailyReward.gameObject.SetActive(true);
		} else {
			EnqueueStandardPopups();
		}
				
		previousFBLoggedIn = FBManager.IsLoggedIn;		

		if (SWRVE.GetResourceAttribute<bool>("SWIM", "DisableInternetConnectionPopup", false)) {
			GetComponent<CheckInternetConnection>().checkConnectionInTheBackground = false;
			GetComponent<CheckInternetConnection>().showNoConnectionPopup = false;
		}

		// The executor starts even when nothing is queued, because TutorialCompleted can add
		// popups later.
		ShowUpdatePopupIfNeeded();

		StartCoroutine(QueuedPopupsExecutor());

		Utils.FixTapSwipeProblem();
	}
	

	private void EnqueueStandardPopups() {

		// Priorities make welcome offer 1 (1000) win over offer 3 (900), which wins over rate-us
		// (800) when more than one condition holds. ClearPopupQueue is passed to each popup as its
		// AdditionalAction.
		EnqueuePopup(WelcomeOfferPopup, 1000, () => (shouldShowWelcomeOfferPopup(WelcomeOfferType.WelcomeOffer1) && canShowPopups()), ClearPopupQueue);

		EnqueuePopup(WelcomeOfferPopup3, 900, () => (shouldShowWelcomeOfferPopup(WelcomeOfferType.WelcomeOffer3) && canShowPopups()), ClearPopupQueue);

		EnqueuePopup(RateUsPopup, 800, () => (shouldShowRateUsPopup() && canShowPopups()), ClearPopupQueue);
	}


	/// <summary>
	/// Popups may show only after the tutorial, while no ultra-boss drop animation is pending or
	/// playing, and while no queued popup is already visible.
	/// </summary>
	private bool canShowPopups() {
		return GameData.Instance.isTutorialCompleted() && 
			!GameData.Instance.GetShouldUltraBossDropAnimationPlay() && 
			!UltraBossGaalxyController.RecentActive.IsUltraBossAnimationPlaying &&
			queuedPopups.All(x => !x.PopupGameObject.activeInHierarchy);
	}


	private IEnumerator QueuedPopupsExecutor() {
		while (true) {
			// Uses real time so the queue still advances when timeScale is 0. Each tick tries
			// entries from highest priority down and removes only the first one that shows, so at
			// most one popup appears per half second.
			yield return new WaitForSecondsRealtime(0.5f);
			if (queuedPopups.Count > 0) {
				var sortedPopups = queuedPopups.OrderByDescending(x => x.Priority).ToList();
				for (var i = 0; i < sortedPopups.Count; i++) {
					if (sortedPopups[i].TryShow()) {
						queuedPopups.Remove(sortedPopups[i]);
						break;
					}
				}
			}
		}
	}
	
	public void EnqueuePopup(GameObject popupObject, int priority, Func<bool> condition, Action additionalAction = null) {
		// A second enqueue of the same GameObject is ignored. This keeps TutorialCompleted from
		// adding duplicates when Start has already queued the popups.
		if (!queuedPopups.Exists(x => x.PopupGameObject == popupObject)) {
			var popupInfo = new PopupShowInfo();
			popupInfo.PopupGameObject = popupObject;
			popupInfo.Priority = priority;
			popupInfo.ShowConditioner = condition;
			popupInfo.AdditionalAction = additionalAction;
			queuedPopups.Add(popupInfo);
		}
	}
	
	public void ClearPopupQueue() {
		queuedPopups.Clear();
	}

	private void ShowUpdatePopupIfNeeded()
	{
		if (GameData.Instance.shouldGameAskForUpdate() && GameData.Instance.isTutorialCompleted())
		{
			UpdateGamePopup.gameObject.SetActive(true);
		}
	}

	private void OnEnable()
	{
		GameData.Instance.TutorialCompleted += TutorialCompleted;
	}

	private void TutorialCompleted()
	{
		ShowUpdatePopupIfNeeded();
		EnqueueStandardPopups();
	}

	/// <summary>
	/// Unsubscribing is skipped when GameData.Instance tests false.
	/// </summary>
	private void OnDisable()
	{
		if (GameData.Instance)
		{
			GameData.Instance.TutorialCompleted -= TutorialCompleted;
		}
	}

	public void OnUpdateGameClick() {
		SWRVE.SendEvent("menu.gotoGameUpdate");
		// Flushes queued analytics right away, because the app force-quits two lines later.
		SwrveComponent.Instance.SDK.SendQueuedEvents(); 
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.fennoren.outerpioneer");
		Utils.ForceQuit();
	}

	private void CheckInFromAnotherDeviceDelegate () {
		// Only reacts in the MainMenu scene. It closes any open popup first so the reconnect
		// prompt replaces it; Reconnect restarts login and then reloads MainMenu, and Exit quits.
		if (SceneManager.GetActiveScene().name == "MainMenu")
		{
			if (PopupScreen.IsOpened())
			{
				PopupScreen.ClosePopup();
			}

			PopupScreen.ShowPopup(
					Localizer.text("OTHER_ACCOUNT_LOGIN"),
					Localizer.text("OTHER_ACCOUNT_LOGIN_POPUP"),
					"OTHER_ACCOUNT_LOGGEDIN",
					Localizer.text("RECONNECT"),
					Localizer.text("EXIT"),
					null,
					null,
					false,
					false,
					false, 
					() => SWIMManager.Instance.LoginService.Restart(this.AfterRestart), 
					() => Utils.ForceQuit(),
					null
				);
		}
	}


	private void AfterRestart() {
		TransitionManager.Instance.transitionTo("MainMenu");
	}

	private static void UploadToRemoteProfileAction()
	{
		string localProfile = GameData.Instance.getPlayerDataAsBase64();
		SWIMManager.Instance.UploadProfileToRemote(localProfile, () => { }, () => { });
	}

	/// <summary>
	/// An empty remote profile means no server copy exists, so the local profile is uploaded and
	/// the local name is pushed. Otherwise the remote data replaces the local data, the name comes
	/// from the social account, and MainMenu reloads to show it.
	/// </summary>
	private static void DownloadRemoteProfileAction()
	{
		SWIMManager.Instance.DownloadRemoteProfile(
			profile =>
			{
				if (!string.IsNullOrEmpty(profile))
				{
					GameData.Instance.setPlayerDataFromBase64(profile);
					GameData.Instance.setPlayerName(SocialSDK.Instance.UserName);
					TransitionManager.Instance.transitionTo("MainMenu");
				}
				else
				{
					profile = GameData.Instance.getPlayerDataAsBase64();
					SWIMManager.Instance.UploadProfileToRemote(profile, () => { }, () => { });
					SWIMManager.Instance.ChangeName(GameData.Instance.getPlayerName());
				}
			},
			() => { }
		);
	}
	
	/// <summary>
	/// Each flag is true when the offer id is absent from verified or restored purchases and the
	/// offer was not yet seen. With the default ShownAfterMission of 4, lvl is 3, so offer 1 shows
	/// only while the highest completed level is exactly 3.
	/// </summary>
	private bool shouldShowWelcomeOfferPopup(WelcomeOfferType type) {
		int lvl = 0;
		bool hasPurchased = false;
		bool hasRestoredPurchase = false;
		bool hasBeenSeen = false;

		if (type == WelcomeOfferType.WelcomeOffer1) {
			lvl = SWRVE.GetResourceAttribute<int>("WelcomeOffer", "ShownAfterMission", 4) - 1;
			hasPurchased = !GameData.Instance.GetVerifiedPurchasesIds().Contains("wel_off_1");
			hasRestoredPurchase = !GameData.Instance.GetRestoredPurchasesIds().Contains("wel_off_1");
			hasBeenSeen = !GameData.Instance.SawWelcomeOfferPopup1;
		} else if (type == WelcomeOfferType.WelcomeOffer3) {
			lvl = SWRVE.GetResourceAttribute<int>("WelcomeOffer3", "ShownAfterMission", 8) - 1;
			hasPurchased = !GameData.Instance.GetVerifiedPurchasesIds().Contains("wel_off_3");
			hasRestoredPurchase = !GameData.Instance.GetRestoredPurchasesIds().Contains("wel_off_3");
			hasBeenSeen = !GameData.Instance.SawWelcomeOfferPopup3;
		}

		bool hasCompletedLevel = (GameData.Instance.getHighestCompletedLevel() == lvl);
		bool allConditionsOk = hasCompletedLevel && hasPurchased && hasRestoredPurchase && hasBeenSeen;
		return allConditionsOk;
	}
	
	private bool shouldShowRateUsPopup() {
		// With the default of 5, the popup is eligible only while the highest completed level is
		// exactly 4 and the popup was not seen.
		int lvl = SWRVE.GetResourceAttribute<int>("RateUs", "ShownAfterMission", 5) - 1;
		bool hasCompletedLevel = (GameData.Instance.getHighestCompletedLevel() == lvl);
		bool hasBeenSeen = !GameData.Instance.SawRateUsPopup;

		bool allConditionsOk = hasCompletedLevel && hasBeenSeen;
		return allConditionsOk;
	}

	public void ShowPopupChooseName() {
		PopupScreen.AutoCloseOnButtonClick = false;
		PopupScreen.mainInputField.characterLimit = 12;
		PopupScreen.mainInputField.characterValidation = InputField.CharacterValidation.Alphanumeric;
		// On end of edit, input shorter than 3 characters after trimming is replaced by the
		// placeholder text. For example, "ab " trims to "ab", length 2, so the placeholder is
		// used.
		PopupScreen.mainInputField.onEndEdit.AddListener(str => {
			if (str.Trim().Length < 3) {
				PopupScreen.mainInputField.text = PopupScreen.mainInputFieldPlaceholder.text;
			} else {
				PopupScreen.mainInputField.text = str.Trim();
			}
		});
		PopupScreen.ShowPopup(
			Localizer.Instance.getLocalizedText("POPUP_NAME_CALL"),
			Localizer.Instance.getLocalizedText("POPUP_NAME_INSERT"),
			"ChangeNamePopup",
			Localizer.Instance.getLocalizedText("POPUP_NAME_ACCEPT"),
			Localizer.Instance.getLocalizedText("POPUP_NAME_RANDOMIZE"),
			string.Empty,
			GameData.Instance.getPlayerName(),
			false,
			false,
			true,
			() => PopupScreen.setNewPlayerName(),
			() => PopupScreen.generateRandomName(),
			null
			);
		PopupScreen.CloseButton.SetActive(true);
	}

	private void RetryCheckConnection()
	{
		StartCoroutine(RetryCheckConnectionRoutine());
	}
	
	/// <summary>
	/// Waits 0.1 s of real time before retrying the toggle, which reruns the connection check.
	/// </summary>
	private IEnumerator RetryCheckConnectionRoutine()
	{
		yield return new WaitForSecondsRealtime(0.1f);
		this.ToggleFacebookLoginLogout();
	}		

	public void ToggleFacebookLoginLogout() {
		// When offline after the tutorial, the connection popup is shown with this method as its
		// retry. The toggle stops only if showPopup returns true.
		if (!InternetConnectionManager.Instance.isConnected() && GameData.Instance.isTutorialCompleted()) {
			CheckInternetConnection cinc = this.GetComponent<CheckInternetConnection>();		
			if(cinc.showPopup(RetryCheckConnection)) {
				return;				
			}
		}

		if(fbLoginLogoutDoubleTapPreventTime > 0f) {
			return;
		}

		fbLoginLogoutDoubleTapPreventTime = 1f;

		if (FBManager.IsLoggedIn) {
			FBManager.FBlogout();	
		} else {
			loginWithFBToSWIM = true;			
			FBManager.FBlogin();		
		}
	}


	public void ShowRestoreNotification() {
		PanelRestoreInfo.SetActive(true);
	}

	private void showPopupSkipTutorial() {
		bool skipTutorialActive = SWRVE.GetResourceAttribute<bool>("Tutorial", "SkipTutorialActive", true);
		if (skipTutorialActive) {
			PopupScreen.ShowPopup(
				"PLAY TUTORIAL",
				"WOULD YOU LIKE TO PLAY THE TUTORIAL?",
				"PlayTutorialChoosePopup",
				"PLAY",
				"SKIP TUTORIAL",
				string.Empty,
				string.Empty,
				false,
				false,
				false,
				this.startGameWithTutorial,
				this.startGameWithoutTutorial,
				null
				);
			PopupScreen.BackgroundImage.color = Color.black;
		} else {
			startGameWithTutorial();
		}
	}

	private void startGameWithTutorial() {
		this.transitionToGame();

		SWRVE.SendEvent("tutorial.startTutorial");
		SWRVE.SendUserAttributes();
	}

	private void startGameWithoutTutorial() {
		// Skipping the tutorial puts the health pack in skill slot 2 and marks the tutorial
		// complete before leaving the menu.
		GameData.Instance.setActiveSkill(2, SkillIds.PLAYER_SKILL_HEALTH_PACK);
		GameData.Instance.completeTutorial();
		this.transitionToGame();

		SWRVE.SendEvent("tutorial.skipTutorial");
		SWRVE.SendUserAttributes();
	}

	
	private void transitionToGame() {
		// When the IntroStepActive attribute is true (the default), the intro sequence plays
		// instead of starting the first level directly.
		bool introActive = SWRVE.GetResourceAttribute<bool>("Tutorial", "IntroStepActive", true);
		if(introActive) {
			IntroSequence.gameObject.SetActive(true);
		} else {
			GameData.Instance.startFirstLevel();
		}
	}

	private void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			// Conditions run in order: the registered back action runs first, and the back key does
			// nothing else while PopupScreen is open or during the tutorial.
			if(!GameData.Instance.executeAndroidBackButtonAction() && !PopupScreen.gameObject.activeSelf && GameData.Instance.isTutorialCompleted()) {
				if(this._panelsManager.currentActivePanel == this.mainPanel) {
					if(GalaxyManager.Instance.GetCurrentViewType() == GalaxyManager.ViewType.SystemView && galaxyUIHandler != null) {
						galaxyUIHandler.ZoomOutOfSystem();
					} else {
						// The quit popup registers a back action that closes it and clears itself,
						// so a second back press dismisses the popup instead of reopening it.
						GameData.Instance.setAndroidBackButtonAction(() => {
							PopupScreen.ClosePopup();
							GameData.Instance.setAndroidBackButtonAction(null);
						});
						PopupScreen.ShowPopup(
							Localizer.text("SYS_QUIT_TITLE"),
							Localizer.text("SYS_QUIT_MESSAGE"),
							Localizer.text("ApplicationQuitPopup"),
							Localizer.text("OK"),
							Localizer.text("BACK"),
							string.Empty,
							string.Empty,
							false,
							false,
							false,
							()=> Utils.ForceQuit(),
							()=>{
								GameData.Instance.setAndroidBackButtonAction(null);
							},
							null
						);
					}
				} else {
					// Leaving a non-main panel returns to the main panel and highlights the play
					// button. The actual planet is set only when the galaxy is not in system view.
					if(GalaxyManager.Instance.GetCurrentViewType() != GalaxyManager.ViewType.SystemView) {
						galaxyUIHandler.SetActualPlanet();
					}
					this._panelsManager.ChangeActivePanel(this.mainPanel);
					this.navigationBar.ChangeActiveButton(playButton);
				}
			}
		}

		if (previousFBLoggedIn != FBManager.IsLoggedIn) {
			// A login is accepted only once a Facebook ID is stored; until then previousFBLoggedIn
			// keeps its old value and the check repeats every frame. Registration with SWIM starts
			// only for logins begun by ToggleFacebookLoginLogout.
			if (FBManager.IsLoggedIn == false || 
			    (FBManager.IsLoggedIn && !string.IsNullOrEmpty(GameData.Instance.GetPlayerFaceBookID()))
			    ) {
				previousFBLoggedIn = FBManager.IsLoggedIn;
				PlayerPanelHandler playerPanel = GameObject.FindObjectOfType<PlayerPanelHandler>();
				if(playerPanel != null) {
					playerPanel.UpdateLoginToFacebookButtonText();
				}

				if (loginWithFBToSWIM && FBManager.IsLoggedIn) {
					loginWithFBToSWIM = false;
					this.BeginRegisteringWithFBAndSWIM();
				}
			}
		}

		if (SWIMManager.Instance != null && SWIMManager.Instance.ShouldUserLogoutFromFacebook)
		{
			FBManager.FBlogout();
			SWIMManager.Instance.ShouldUserLogoutFromFacebook = false;
		}

		if (fbLoginLogoutDoubleTapPreventTime >= 0f) {
			fbLoginLogoutDoubleTapPreventTime -= Time.unscaledDeltaTime;
		}

		// The handler can only be assigned once SWIMManager and its ConnectionService exist, so
		// the check runs each frame until it succeeds.
		if (SWIMManager.Instance != null && SWIMManager.Instance.ConnectionService != null && !checkinFromAnotherDeviceHandlingOn) {
			SWIMManager.Instance.ConnectionService.LoginFromAnotherDevice = CheckInFromAnotherDeviceDelegate;
			checkinFromAnotherDeviceHandlingOn = true;		
		}
	}

	private void BeginRegisteringWithFBAndSWIM() {
		logoutSemaphore = true;
		// Handlers are set before LoginWithFacebook so that errors or conflicts from this login
		// reach this menu.
		SWIMManager.Instance.LoginService.LoginErrorOccured = LoginErrorOccured;
		SWIMManager.Instance.LoginService.ConflictOccured = ConflictOccured;
		SWIMManager.Instance.LoginService.LoginWithFacebook(LoginType.Initial, GameData.Instance.GetPlayerFaceBookID());
	}
	
	private void LoginErrorOccured()
	{
		FBManager.FBlogout();
	}

	private void ConflictOccured()
	{
		// Yes logs in again to continue with the remote profile, then downloads it on success; an
		// error logs the user out. Log out calls UserLogout directly.
		PopupScreen.ShowPopup(
			Localizer.text("FACEBOOK"),
			Localizer.text("FACEBOOK_CONTINUE_PROGRESS"),
			"FACEBOOK_PROGRESS_POPUP",
			Localizer.text("YES"),
			Localizer.text("LOG_OUT"),
			null,
			null,
			false,
			false,
			false,
			() =>
			{
				SWIMManager.Instance.LoginService.LoginSuccessfull = DownloadRemoteProfileAction;
				SWIMManager.Instance.LoginService.LoginErrorOccured = this.UserLogout;
				SWIMManager.Instance.LoginService.LoginWithFacebook(LoginType.ContinueWithRemoteProfile, GameData.Instance.GetPlayerFaceBookID());
				SWRVE.EventBuilder profileSyncEvent = new SWRVE.EventBuilder();
				profileSyncEvent.AddParam("choice", "yes");
				SWRVE.SendEvent("profile.syncpopup", profileSyncEvent);
			},
			this.UserLogout,
			null
		);
	}

	private void UserLogout()
	{
		if (logoutSemaphore) {
			logoutSemaphore = false;
			FBManager.FBlogout();
			SWRVE.EventBuilder profileSyncEvent = new SWRVE.EventBuilder();
			profileSyncEvent.AddParam("choice", "logout");
			SWRVE.SendEvent("profile.syncpopup", profileSyncEvent);
		}
	}
}
