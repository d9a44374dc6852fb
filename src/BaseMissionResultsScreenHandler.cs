/*
 * Drives the end-of-attack screens: the failure path hands off to the failure screen, and the
 * success path shows a victory panel that auto-advances to a results panel. displayResults totals
 * XP, coins and crystals from the attack reward and the session's enemy takings, credits them to
 * GameData and saves. It then lets Update animate the XP bar upward from the pre-reward snapshot.
 * Delayed coroutines raise the visual targets, and Update eases the counters toward them each
 * frame using unscaled time. Update also fades the victory panel and its particles once the
 * results panel is active. continuePressed stops the XP sound, re-enables the player's health
 * handler and hands control back to the BaseController.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class BaseMissionResultsScreenHandler : MonoBehaviour {
	
	public Canvas parentCanvas;

	public GameObject successScreen;
	public GameObject victoryPanel;
	
	public BaseBuildingFailureScreenHandler BaseAttackFailureScreen;
		
	public Text VictoryText ;
	public Text VictoryTextOutline ;
	public Image levelFillImage;
	public Image progressIndicator;
	public Text playerXpText;
	public Text currentLevelText;
	public Text nextLevelText;
	public Text ResourcesAmountText;
	public Text CoinsAmountText;
	
	public List<GameObject> ObjectsToHide;
	
	/// <summary>
	/// displayResults can be called directly as well as by the two-second timer, and this handle
	/// lets it cancel the pending call so rewards are not credited twice.
	/// </summary>
	private Coroutine _autoContinueRoutine;
	
	private CanvasGroup _victoryGroup;
	private ParticleSystem _victoryParticles;
	
	private AudioSource _expLoopSound;
	
	private BaseController BaseController;
	
	/// <summary>
	/// Keeps Start from hiding the object when ShowResults or the failure screen already ran before
	/// Start.
	/// </summary>
	bool _isShown = false;
	Hashtable _tweenColorArgs;
	
	private int totalDisplayedCoins = 0;
	private int totalDisplayedCrystals = 0;
	
	private BaseAttackReward Reward ;
	
	/// <summary>
	/// prevLevel and prevXpRest hold the level and XP from before the reward is added, so
	/// setLevelProgress can draw any partial amount on top of that starting point.
	/// </summary>
	private int prevLevel;
	private int prevXpRest;

	
	private int _totalXp = 0;
	private int _totalCoins = 0;
	private int _totalCrystals = 0;
	private int _baseXp;
	private int _visualLevel;
	/// <summary>
	/// Each counter eases toward its target in Update, and each target is raised by a delayed
	/// coroutine.
	/// </summary>
	private float _visualXpCounter = 0.0f;
	private float _visualXpTarget = 0.0f;
	
	private float _visualCoinsCounter = 0.0f;
	private float _visualCoinsTarget = 0.0f;
	
	private float _visualCrystalsCounter = 0.0f;
	private float _visualCrystalsTarget = 0.0f;


	// Use this for initialization
	void Start () {

		_tweenColorArgs = new Hashtable() {{"easeType", iTween.EaseType.easeInSine},{"a",0.0f},{"ignoretimescale",true},{"time",0.4f}};

		if(!_isShown){
			gameObject.SetActive(false);
		}
		
		// Takes the audio source for the first clip of the XP loop sound, and makes it loop until
		// playLoopEnd stops it.
		_expLoopSound = ListConfig<SoundSpecs,SoundIds>.getSpecs(SoundIds.SOUND_EXP_LOOP).getSource(ListConfig<SoundSpecs,SoundIds>.getSpecs(SoundIds.SOUND_EXP_LOOP).sounds[0]);
		_expLoopSound.loop = true;
		_victoryGroup = victoryPanel.GetComponent<CanvasGroup>();
		_victoryParticles = victoryPanel.GetComponentInChildren<ParticleSystem>();
		
		BaseController = GameObject.Find("BaseController").GetComponent<BaseController>();
	}
	
	public void ShowBaseBuildingFailureScreen(){

		Hashtable backgroundScaleInMenuHash =  new Hashtable()
		{
			{"easeType", iTween.EaseType.spring},
			{"scale",new Vector3(10,10,10)},
			{"time", 0.5f},
			{"islocal", true},
			{"movetopath", false}
		};

		GameData.Instance.disableAndroidBackButton();

		_isShown = true;
		gameObject.SetActive(true);

		BaseAttackFailureScreen.showFailureScreen();
		// Resetting the scale to 1 before ScaleFrom means the tween always runs from 10x down to
		// normal, even if an earlier tween left it part-way.
		BaseAttackFailureScreen.transform.localScale =  new Vector3(1,1,1);
		iTween.ScaleFrom(BaseAttackFailureScreen.gameObject,backgroundScaleInMenuHash);

		successScreen.gameObject.SetActive(false);
		victoryPanel.SetActive(false);
		
		
		AudioManager.Instance.playMusic(SoundIds.MUSIC_FAIL_JINGLE);
	}
	
	public void ShowResults(bool success){

		GameData.Instance.disableAndroidBackButton();

		Hashtable backgroundScaleInMenuHash =  new Hashtable()
		{
			{"easeType", iTween.EaseType.spring},
			{"scale",new Vector3(10,10,10)},
			{"time", 0.5f},
			{"islocal", true},
			{"movetopath", false}
		};

		_isShown = true;
		gameObject.SetActive(true);
		
		for(int i = 0; i < ObjectsToHide.Count; ++i){
			ObjectsToHide[i].SetActive(false);
		}
		
		// ShowResults can run before Start has cached these components, so they are fetched here
		// when missing.
		if(_victoryGroup == null){
			_victoryGroup = victoryPanel.GetComponent<CanvasGroup>();
		}
		if(_victoryParticles == null){
			_victoryParticles = victoryPanel.GetComponentInChildren<ParticleSystem>();
		}

		// With success false, only the shared setup above runs and nothing else is shown.
		if(success){
			
			successScreen.gameObject.SetActive(false);
			victoryPanel.SetActive(true);
			

			// Particle and panel alpha are set back to 1 because Update fades both to zero after a
			// previous showing.
			var main = _victoryParticles.main;
			Color color = main.startColor.colorMin;
			Color color2 = main.startColor.colorMax;
			color.a = 1;
			color2.a = 1;
			main.startColor = new ParticleSystem.MinMaxGradient() { colorMin = color, colorMax = color2};
			victoryPanel.GetComponent<CanvasGroup>().alpha = 1;
			
			GameData.Instance.setRootWindowOnStack(victoryPanel.gameObject);
			victoryPanel.transform.localScale =  new Vector3(1,1,1);
			iTween.ScaleFrom(victoryPanel,backgroundScaleInMenuHash);

			AudioManager.Instance.playMusic(SoundIds.MUSIC_VICTORY_JINGLE);	
			
			// The results panel follows after two real-time seconds unless displayResults is
			// triggered sooner.
			_autoContinueRoutine = StartCoroutine(delayedShowResults());
			
			GetComponent<PlayMusic>().enabled = true;
			
		}
	}
	
	IEnumerator delayedShowResults(){
		yield return new WaitForSecondsRealtime(2.0f);
		displayResults();
	}
	
	public void displayResults(){
		
		// Disabling the panel's button stops a second tap from running displayResults again and
		// crediting rewards twice.
		victoryPanel.GetComponent<Button>().enabled = false;
		
		if(_autoContinueRoutine != null){
			StopCoroutine(_autoContinueRoutine);
			_autoContinueRoutine = null;
		}

		Hashtable backgroundScaleInMenuHash =  new Hashtable()
		{
			{"easeType", iTween.EaseType.spring},
			{"scale",new Vector3(5.5f, 5.5f, 5.5f)},
			{"time", 0.5f},
			{"islocal", true},
			{"movetopath", false}
		};
		
		successScreen.transform.localScale =  new Vector3(1.35f,1.35f,1.35f);
		iTween.ScaleFrom(successScreen,backgroundScaleInMenuHash);
		
		Reward = BaseController.GetLiveAttackReward();
		
		// Visual coins and crystals tweening values
		_visualCoinsCounter = 0.0f;
		_visualCoinsTarget = 0.0f;

		_visualCrystalsCounter = 0.0f;
		_visualCrystalsTarget = 0.0f;
		// End Coins and crystals tweening values
		
		_visualXpCounter = 0.0f;
		_visualXpTarget = 0.0f;
		_totalXp = 0;
		_totalCoins = 0;
		_totalCrystals = 0;

		gameObject.SetActive(true);

		int SessionEnemyXP = GameData.Instance.getSessionEnemyXp();
		int SessionEnemyCoins = GameData.Instance.getSessionEnemyCoins();
		
		// Defence XP comes from a config curve sampled at the player's level. For example, if the
		// curve gives 40 at level 7 and enemies gave 15, _totalXp is 55.
		int defenceAmountOfXp = (int)BaseBuildingConfig.Instance.DefenceXpRewardCurve.Evaluate((float)GameData.Instance.getPlayerLevel());
		_totalXp = defenceAmountOfXp + SessionEnemyXP;

		// Coins combine the attack reward's SC with session enemy coins, and crystals come from
		// the reward alone.
		_totalCoins = Reward.SC + SessionEnemyCoins;
		_totalCrystals = Reward.Resource;


		// START
		ResourcesAmountText.text = _totalCrystals.ToString();
		CoinsAmountText.text = _totalCoins.ToString();
		// END
		
		StartCoroutine(increaseVisualXp(0.5f,_totalXp));

		// This snapshot must be taken before addXp below, or the bar would start from the new
		// total and show the reward on top of itself.
		_baseXp = GameData.Instance.getPlayerXp();
		_visualLevel = GameData.Instance.getPlayerLevel();
		prevLevel = _visualLevel;
		prevXpRest = _baseXp;
		
		// Draws the bar at its starting state before the counters begin to rise.
		setLevelProgress(0);
		
		GameData.Instance.addXp(_totalXp);
    	
		// Zero or negative totals are neither credited nor animated.
		if(_totalCoins > 0){
			totalDisplayedCoins = _totalCoins;
			GameData.Instance.addCoins(_totalCoins,"Base", true);
			StartCoroutine(increaseVisualCoins(1.0f,_totalCoins));
		}

    	if(_totalCrystals > 0){
			totalDisplayedCrystals = _totalCrystals;
			GameData.Instance.addCrystals(_totalCrystals,"Base");
			StartCoroutine(increaseVisualCrystals(1.0f,_totalCrystals));
		}

		GameData.Instance.savePlayerData();

		BaseController.ResourceAmountTextUpdate();
		BaseController.CoinAmountTextUpdate();
		BaseController.PlayerLevelTextUpdate();

		successScreen.gameObject.SetActive(true);
		GameData.Instance.setRootWindowOnStack(successScreen.gameObject);
	}
	
	/// <summary>
	/// The item is hidden at once and reappears only when scaleInItem's delay ends.
	/// </summary>
	private void setToScaleIn(float delay, GameObject item) {
		item.SetActive(false);
		StartCoroutine(scaleInItem(delay, item));
	}
	
	/// <summary>
	/// After the delay, the item reappears animating in from 3x scale, full transparency and 4
	/// units higher, over 0.15 seconds.
	/// </summary>
	private IEnumerator scaleInItem(float delay, GameObject item) {
		yield return new WaitForSecondsRealtime(delay);

		item.SetActive(true);
		var scaleHash = new Hashtable();
		scaleHash.Add("scale",Vector3.one*3);
		scaleHash.Add("time",0.15f);
		scaleHash.Add("ignoretimescale",true);
		scaleHash.Add("easytype","spring");
		iTween.ScaleFrom(item,scaleHash);
		iTween.FadeFrom(item,0,0.15f);
		iTween.MoveFrom(item,item.transform.position+Vector3.up*4f,0.15f);
	}
	
	public void continuePressed(){
		// The loop may still be playing if continue is pressed before playLoopEnd fires.
		_expLoopSound.Stop();
		_expLoopSound.loop = false;

		GameData.Instance.disableAndroidBackButton();
		gameObject.SetActive(false);
		GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerHealthHandler>().enabled = true;

		BaseController.RestoreCurrenciesPanel();

		BaseController.UnFreezePlayer();
	}
	
	
	void Update(){				
		
		// A counter within 1 of its target snaps to it, otherwise it moves a fraction of the gap
		// equal to 10 times unscaled delta time. At 60 fps that is about a sixth of the remaining
		// gap per frame, and it keeps moving even when the time scale is 0.
		if(_visualXpTarget - _visualXpCounter < 1.0f){
			_visualXpCounter = _visualXpTarget;
		} else {
			_visualXpCounter = Mathf.Lerp(_visualXpCounter, _visualXpTarget, Time.unscaledDeltaTime * 10.0f);
		}
		
		// Start Coins and Crystals tweening
		if(_visualCoinsTarget - _visualCoinsCounter < 1.0f){
			_visualCoinsCounter = _visualCoinsTarget;
		} else {
			_visualCoinsCounter = Mathf.Lerp(_visualCoinsCounter, _visualCoinsTarget, Time.unscaledDeltaTime * 10.0f);
		}
		if(_visualCrystalsTarget - _visualCrystalsCounter < 1.0f){
			_visualCrystalsCounter = _visualCrystalsTarget;
		} else {
			_visualCrystalsCounter = Mathf.Lerp(_visualCrystalsCounter, _visualCrystalsTarget, Time.unscaledDeltaTime * 10.0f);
		}		
		// End Coins and Crystals tweening
		
		setLevelProgress(Mathf.FloorToInt(_visualXpCounter));		
		
		// Alpha drops by 2 per second, so a fully opaque panel fades in 0.5 seconds, and the
		// particle start color follows the same alpha.
		if(successScreen.activeInHierarchy){
			if(_victoryGroup.alpha > 0.0f){
				_victoryGroup.alpha -= Time.unscaledDeltaTime * 2.0f;
				Color burstColor = _victoryParticles.main.startColor.color;
				burstColor.a = _victoryGroup.alpha;
				var main = _victoryParticles.main;
				main.startColor = burstColor;
			}
		}
	}
	
	private void setLevelProgress(int xp){
		// This is the level reached by adding xp to the snapshot. The level-up effects play only
		// when it differs from the last drawn level and a level has already been recorded.
		int visualLevel = GameData.Instance.getPlayerLevelAfterAdd(xp, prevLevel, prevXpRest);
		if(_visualLevel != visualLevel && _visualLevel != 0){
			_visualLevel = visualLevel;
			setToScaleIn(0,currentLevelText.gameObject);
			setToScaleIn(0,nextLevelText.gameObject);
			AudioManager.Instance.playSound(SoundIds.SOUND_LEVEL_UP);
		}
		// Shows the XP into the current level over the XP needed to reach the next one.
		playerXpText.text = GameData.Instance.getPlayerRestXPAfterAdd(xp, prevLevel, prevXpRest) + " / "+ GameData.Instance.GetExperienceToLevel(visualLevel + 1);
		currentLevelText.text = string.Empty + visualLevel;
		nextLevelText.text  = string.Empty + (visualLevel+1);
		levelFillImage.fillAmount = GameData.Instance.getPlayerLevelProgressAfterAdd(xp, prevLevel, prevXpRest);

		RectTransform rt = levelFillImage.GetComponent<RectTransform>();
		Rect rec = rt.rect;

		RectTransform rt_img = progressIndicator.GetComponent<RectTransform>();

		// The indicator x is the bar's left edge plus its scaled width times the fill. For
		// example, width 400, scale factor 1, fill 0.25 and centre x 500 give 400*0.25 + 500 - 200
		// = 400. The y sits above the bar's top edge by three quarters of the indicator's own
		// height.
		progressIndicator.transform.position = new Vector3(( rec.width  * parentCanvas.scaleFactor ) * levelFillImage.fillAmount + levelFillImage.transform.position.x - (( rec.width  * parentCanvas.scaleFactor )/2 ),
		    levelFillImage.transform.position.y  + (rec.height/2) * parentCanvas.scaleFactor + (rt_img.rect.height * 0.75f) * parentCanvas.scaleFactor
				,0 );
	}
	
	
	private IEnumerator increaseVisualXp(float delay,int amount){
		yield return new WaitForSecondsRealtime(delay);
		_visualXpTarget += amount;
		
		float loopDelay = 0.8f;
		
		// The loop length scales with the reward: 5 XP plays 0.1 s, 50 plays 0.4 s, and 250 plays
		// 0.8 s.
		if(amount < 10){
			loopDelay = 0.1f;
		}
		else if(amount < 100){
			loopDelay = 0.4f;
		}
		
		// When no XP is gained, the loop and its end sound are skipped.
		if(amount > 0){
			AudioManager.Instance.playSound(_expLoopSound);
			StartCoroutine(playLoopEnd(loopDelay));
		}
	}
	
	/// <summary>
	/// Stops the looping XP sound and plays its closing sound.
	/// </summary>
	IEnumerator playLoopEnd(float delay){
		yield return new WaitForSecondsRealtime(delay);
		_expLoopSound.Stop();
		_expLoopSound.loop = false;
		AudioManager.Instance.playSound(SoundIds.SOUND_EXP_LOOP_END);
	}
	
	/// <summary>
	/// The coin and crystal targets rise one second after displayResults, after the XP bar starts
	/// at 0.5 s.
	/// </summary>
	private IEnumerator increaseVisualCoins(float delay,int amount){
		yield return new WaitForSecondsRealtime(delay);
		_visualCoinsTarget += amount;
	}

	private IEnumerator increaseVisualCrystals(float delay,int amount){
		yield return new WaitForSecondsRealtime(delay);
		_visualCrystalsTarget += amount;
	}
}
