/*
 * Drives the top bar: level, next level, XP progress, player name and a login hint. Each frame it
 * compares its cached level and xpRest with GameData and redraws when they differ. While flying XP
 * is pending, it instead moves the cached values forward by the landed DelayedXpTotal until they
 * match GameData. A preview amount set through setUpgradedXpValue draws projected progress in
 * levelUpgradeFill. MoveToTop and RemoveFromTop add and remove a sorting canvas so the bar sits
 * above other UI.
 */
using UnityEngine;
using UnityEngine.UI;


public class TopBarHandler : MonoBehaviour
{
	public Text levelText;
	public Text nextLevelText;
	public Image levelProgressFill;
	public Image levelUpgradeFill;
	
	public Image levelProgressFillFlasher;

	public Text playerNameText;
	public Image loginToFacebookHint;
	
	/// <summary>
	/// These are the values the bar last drew. They are -1 until Start reads GameData.
	/// </summary>
	private int xpRest = -1;
	private int level = -1;
	
	/// <summary>
	/// Preview XP for levelUpgradeFill. Values of 0 or below hide that fill.
	/// </summary>
	private int _upgradedXpValue = -1;

	private bool previousFacebookLoginState;
	
	//Fly fx
	private int DelayedXpTotal = 0;
	int startLevel;
	int startRestXP;
	bool delayedAmount = false;
	
	private bool isOnTop = false;
	
	void Start ()
	{
		xpRest = GameData.Instance.getPlayerXp();
		level = GameData.Instance.getPlayerLevel();
		updateVisualTopBar(level, GameData.Instance.getPlayerLevelProgress());
		_upgradedXpValue = -1;

		playerNameText.text = GameData.Instance.getPlayerName();

		UpdateFacebookHint();
		previousFacebookLoginState = FBManager.IsLoggedIn;
	}
	
	
	private void updateVisualTopBar(int currentLevel, float progress)
	{
		levelText.text = string.Empty + currentLevel;
		nextLevelText.text = string.Empty + (currentLevel+1);
		levelProgressFill.fillAmount = progress;
	}

	public void UpdateFacebookHint(bool allowShow = true)
	{
		if (Localizer.Instance != null)
		{
			loginToFacebookHint.GetComponentInChildren<Text>(true).text = Localizer.text("LOGIN_TO_FACEBOOK_HINT");
		}

		// The hint needs all of these: at least 4 completed levels, not logged in with FBManager,
		// the options panel never visited, and SWIMManager present with profile sync enabled.
		bool shouldBeVisible = allowShow && GameData.Instance.getHighestCompletedLevel() >= 4 && !FBManager.IsLoggedIn && !GameData.Instance.IsOptionsPanelVisited() && SWIMManager.Instance != null && SWIMManager.Instance.IsProfileSyncFeaturesEnabled;
		loginToFacebookHint.gameObject.SetActive(shouldBeVisible);
	}
	
	
	void Update ()
	{
		//update top level
		
		if(DelayedXpTotal != 0  && delayedAmount)
		{
			// The landed XP is added to the cached pair, not to GameData's values, so each chunk
			// moves the bar forward from where it last stood.
			int _level = level;
			int _xpRest = xpRest;
			
			xpRest = GameData.Instance.getPlayerRestXPAfterAdd(DelayedXpTotal, _level, _xpRest);
			level = GameData.Instance.getPlayerLevelAfterAdd(DelayedXpTotal, _level, _xpRest);
			
			updateVisualTopBar(level, GameData.Instance.getPlayerLevelProgressAfterAdd(DelayedXpTotal,_level, _xpRest));
			
			// The total is used up each frame. Delayed mode ends only when the cache equals
			// GameData, and until then the plain resync below stays off.
			DelayedXpTotal = 0;
			
			if(level == GameData.Instance.getPlayerLevel() && xpRest == GameData.Instance.getPlayerXp())
			{
				delayedAmount = false;
			}
		}
		else
		{
			if(!delayedAmount)
			{
				if (level != GameData.Instance.getPlayerLevel() || xpRest != GameData.Instance.getPlayerXp())
				{
					level = GameData.Instance.getPlayerLevel();
					xpRest = GameData.Instance.getPlayerXp();
					
					updateVisualTopBar(level, GameData.Instance.getPlayerLevelProgress());
				}
			}
		}
		
		// Runs every frame after the level redraw, so a preview can override the texts and fill
		// that were just set.
		calculateUpgradeFill();

		// The hint is re-evaluated only on login, so a logout does not bring it back here.
		if ( previousFacebookLoginState != FBManager.IsLoggedIn )
		{
			previousFacebookLoginState = FBManager.IsLoggedIn;
			if( FBManager.IsLoggedIn )
			{
				UpdateFacebookHint();
			}
		}
				
		//Update FX
		levelProgressFillFlasher.fillAmount = levelProgressFill.fillAmount;
	}
	
	private void calculateUpgradeFill()
	{
		levelUpgradeFill.gameObject.SetActive(_upgradedXpValue > 0);
		int newLevel = GameData.Instance.getPlayerLevelAfterAdd(_upgradedXpValue, level, xpRest);
		// If the preview XP crosses a level, the bar shows the projected level with an empty main
		// fill and the projected progress in the upgrade fill. Otherwise only the upgrade fill
		// shows projected progress within the current level.
		if (newLevel > level)
		{
			updateVisualTopBar(GameData.Instance.getPlayerLevelAfterAdd(_upgradedXpValue, level, xpRest) , GameData.Instance.getPlayerLevelProgress());
			levelProgressFill.fillAmount = 0;
			levelUpgradeFill.fillAmount = GameData.Instance.getPlayerLevelProgressAfterAdd(_upgradedXpValue,level,xpRest);
		}
		else
		{
			if(_upgradedXpValue > 0)
			{
				levelText.text = string.Empty + level;
				nextLevelText.text = string.Empty + (level+1);
				levelUpgradeFill.fillAmount = GameData.Instance.getPlayerLevelProgressAfterAdd(_upgradedXpValue,level,xpRest);
			}
		}
	}
	
	public void RevertToPreviousAfterUpgradeClose()
	{
		// Redraws from the cached level and GameData's current progress.
		updateVisualTopBar(level, GameData.Instance.getPlayerLevelProgress());
	}
	
	private void OnEnable()
	{
		GameData.Instance.PlayerNameChanged += updatePlayerName;
	}


	private void OnDisable()
	{
		// The check skips unsubscribing when no GameData instance is available.
		if(GameData.Instance)
		{
			GameData.Instance.PlayerNameChanged -= updatePlayerName;
		}
	}


	private void updatePlayerName(string name)
	{
		playerNameText.text = name;
	}

	public void setUpgradedXpValue(int xp)
	{
		_upgradedXpValue = xp;
	}
	
	
	//Flying XP
	public void AddDelayedXpAmount(int Amount, int startLevel, int startRestXp)
	{
		// This only stores the start values and enters delayed mode. The bar then waits for
		// AddFlyingXp chunks before it moves.
		this.startLevel = startLevel;
		this.startRestXP = startRestXp;		
		delayedAmount = true;
	}
	
	
	//Used if wallet is counted for filling bar
	public void AddFlyingXp(int Amount)
	{
		delayedAmount = true;
		// Chunks add up until the next Update uses them.
		DelayedXpTotal += Amount;
		
		ShowFlyingXpLandedFx(DelayedXpTotal);
	}
	
	public void ShowFlyingXpLandedFx(int AmountLeftToShow)
	{
		float animTime = 0.1f;
		// An amount of zero gets a longer 0.35 s flash instead of 0.1 s.
		if(AmountLeftToShow == 0)
		{
			animTime = 0.35f;
		}
		
		// iTween fades the flasher's alpha from 1 to 0 by calling UpdateColorAnimation by name.
		iTween.ValueTo( gameObject , iTween.Hash(
		"from", 1f,
		"to", 0f,
		"time", animTime,
		"onupdate", "UpdateColorAnimation"
		));
		
	}
	
	private void UpdateColorAnimation(float value)
	{
		Color col = levelProgressFillFlasher.color;
		col.a = value;
		levelProgressFillFlasher.color = col;
	}

	public void MoveToTop()
	{
		if (isOnTop == false)
		{
			Canvas cv = gameObject.AddComponent(typeof(Canvas)) as Canvas;
			// With override sorting at order 100, the bar draws above canvases with a lower order.
			// The added GraphicRaycaster keeps its controls clickable on the new canvas.
			cv.overrideSorting = true;
			cv.sortingOrder = 100;
			
			GraphicRaycaster gr = gameObject.AddComponent(typeof(GraphicRaycaster)) as GraphicRaycaster;
			
			isOnTop = true;
		}
	}
	
	public void RemoveFromTop()
	{
		// isOnTop makes sure only components added by MoveToTop are removed, and only once.
		if (isOnTop == true)
		{
			GraphicRaycaster gr = gameObject.GetComponent<GraphicRaycaster>();
			Destroy(gr);
			
			Canvas cv = gameObject.GetComponent<Canvas>();
			Destroy(cv);
			
			isOnTop = false;
		}
	}
	
}
