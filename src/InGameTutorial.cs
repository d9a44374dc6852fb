/*
 * Runs the in-game tutorial as a numbered state machine that LateUpdate steps once per frame.
 * Start picks the first-level sequence (states 1–24) or the medkit sequence (100–102), turns the
 * component off, or leaves state 0, where no step runs. Most step methods check a trigger, such as
 * distance walked, a click, a skill cooldown or objective progress, and then increment
 * _tutorialState so the next frame runs the following step. Button lessons show the portrait,
 * focus one button and freeze time through stopGame, whose coroutine advances the state after its
 * delay. The matching step then calls startGame and unlocks all buttons. The player, robot friend
 * and nest are looked up every frame until they are found.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class InGameTutorial : MonoBehaviour {

	// CAMERA
	public CameraFollow cameraScript;
	// HAND INDICATOR
	public GameObject handIndicator;
	// JOYSTICK
	public GameObject joystick;
	public GameObject joystickTutorialArrow;
	// ATTACK BUTTON
	public GameObject attackButton;
	// PAUSE BUTTON
	public DelayedButton pauseButton;
	// TRACKER
	public RectTransform objectivesTracker;
	// TALKING PORTRAITS UI
	public TalkingPortraits talkingPortraits;


	/// <summary>
	/// Current tutorial step that LateUpdate dispatches on. 0 matches no case, 1–24 is the
	/// first-level sequence and 100–102 the medkit sequence.
	/// </summary>
	protected int _tutorialState=0;

	protected LevelController _levelController; 
	private GameObject _robotFriend;
	private IngameTextHandler _robotFriendText;
	protected GameObject _player;
	private PlayerHealthHandler _playerHealth;

	/// <summary>
	/// Captured once, when the player is first found; moveStickToRun measures from it to detect
	/// walking.
	/// </summary>
	private Vector3 _playerInitialPosition;
	/// <summary>
	/// Resting point the joystick arrow bobs around; it is reset to the joystick's position
	/// whenever the joystick moves.
	/// </summary>
	private Vector3 _joystickTutorialArrowPosition;
	private Vector3 _joystickPosition;

	/// <summary>
	/// Click count taken when the attack lesson starts; tapToShot advances once the button's count
	/// exceeds it.
	/// </summary>
	private int _attackButtonUseCount=0;

	/// <summary>
	/// Baseline medkit use count; a higher count from GameData marks the medkit lesson done.
	/// </summary>
	private int _medkitUseCount=0;
	/// <summary>
	/// Index of the health pack in the active skill list, used directly as the slot index; -1 when
	/// the skill is not equipped.
	/// </summary>
	private int _medkitSkillIndex=-1;




	// NEST
	private const float NEST_ACTIVATION_RADIUS = 5f;
	private GameObject _nest;
	private ObjectiveCircle _nestObjectiveCircle;

	/// <summary>
	/// Whether the nest circle was active on the previous plantBomb frame, so the robot's message
	/// changes only on entering or leaving.
	/// </summary>
	private bool _inTheCircle=false;



	// Use this for initialization
	protected virtual void Start () {
		_levelController=LevelController.Instance;

		// get medkit index
		_medkitSkillIndex=-1;
		// The loop keeps the first match, so the medkit slot is the lowest index holding the
		// health pack.
		SkillIds[] skills = GameData.Instance.getActiveSkills();
		for(int i=0;i<skills.Length;i++){
			if(skills[i]==SkillIds.PLAYER_SKILL_HEALTH_PACK){
				_medkitSkillIndex=i;
				break;
			}
		}
			
		// First-run case: first gameplay not completed and session level 0. Otherwise the medkit
		// lesson runs if its skill is equipped, else the component disables itself when all
		// tutorials are done.
		if(
			!GameData.Instance.tutorialFirstGameplayCompleted && 
			GameData.Instance.getSessionLevel()==0
		){
			_tutorialState=1;

			// disable action buttons
			_levelController.getSlot(0).gameObject.SetActive(false);
			// Slot 0 is shown again by showUseGrenade and slot 1 by showTurretButton when each is
			// taught.
			_levelController.getSlot(1).gameObject.SetActive(false);

			// delay skills!!
			_levelController.getSlot(1).setSkillDelay(2.5f);

			// first objective out of the screen
			objectivesTracker.anchoredPosition=new Vector2(500, 0f);
		} else if(
			!GameData.Instance.tutorialMedkitGameplayCompleted && 
			_medkitSkillIndex>=0
		){
			_tutorialState=100;
			// Baseline, so only a use made after this point completes the medkit lesson.
			_medkitUseCount=GameData.Instance.getItemUsed(_medkitSkillIndex);
			
		} else if(GameData.Instance.isTutorialCompleted()) {
			
			// Deactivating stops LateUpdate but the rest of Start still runs, so the joystick
			// references below must be assigned in every case.
			this.gameObject.SetActive(false);
		}

		// Resting positions for the arrow bob; moveStickToRun replaces them if the joystick moves.
		_joystickTutorialArrowPosition=joystickTutorialArrow.transform.position;
		_joystickPosition=joystick.transform.position;


	}

	protected virtual void LateUpdate(){
		
		if(_nest==null) {
			// Found by exact name; until it exists, distanceToNest returns its 99999 sentinel,
			// which keeps showTurretButton from firing.
			_nest = GameObject.Find("OBJECTIVE_DESTROY_NEST");

			if(_nest){
				_nestObjectiveCircle = _nest.GetComponentInChildren<ObjectiveCircle>();

			}
		}

		// get robot friend (to show/hide messages)
		if(_robotFriend==null) {
			_robotFriend = GameObject.FindGameObjectWithTag("RobotFriend");
			if(_robotFriend){
				_robotFriendText=_robotFriend.GetComponent<IngameTextHandler>();

				_robotFriend.GetComponent<RobotFriendController>().commentDeltaTime=-1;
			}
		}

		// get player (for health handler)
		if(_player==null) {
			_player = GameObject.FindGameObjectWithTag("Player");
			if(_player){
				

				// Recorded when the player is first found, since that is the only place the player
				// is captured.
				_playerInitialPosition=_player.transform.position;
				_playerHealth=_player.GetComponent<PlayerHealthHandler>();

				// While tutorials are unfinished and the highest completed level is 0 or 1 (plus
				// one stays below 3), health cannot fall under a quarter of max; max 200 gives a
				// floor of 50.
				if(
					!GameData.Instance.isTutorialCompleted() && 
					(GameData.Instance.getHighestCompletedLevel()+1)<3
				){
					_playerHealth.setMinHealth(_playerHealth.getMaxHealth()*0.25f);
				}
				if(GameData.Instance.getHighestCompletedLevel()==0) {
					
					_player.GetComponent<IngameTextHandler>().showText(
						string.Empty
					);
				}
			}
		}




		// medkit used
		if(
			!GameData.Instance.tutorialMedkitGameplayCompleted && 
			_medkitSkillIndex>=0 && 
			GameData.Instance.getItemUsed(_medkitSkillIndex)>_medkitUseCount){

			// Checked every frame in any state, so a medkit use completes the lesson even before
			// its prompt appears; setting the flag makes this save happen once.
			GameData.Instance.tutorialMedkitGameplayCompleted=true;
			GameData.Instance.savePlayerData();
		}




		// FIRST LEVEL


		switch(_tutorialState){





			// MOVE THE JOYSTICK & RUN!
			case 1:initMoveStickToRun();
				break;
			case 2:moveStickToRun();
				break;
			
			// FOLLOW THE ARROW INDICATOR
			case 3:followTheArrowIndicator();
				break;
			
			// AMBUSH -> STOP -> TAP TO SHOT
			case 4:ambush(15, 1f, 2, 3);
				break;
			// Waiting state: stopGameCoroutine advances out of it after its realtime delay, as
			// with 9, 19 and 101.
			case 5:
				// pauses the game and enables the player
				break;
			case 6:showTapToShot();
				break;
			case 7:tapToShot();
				break;

			// GO AND FIGHT THE NEST ENEMIES
			case 8:showTurretButton();
				break;
			case 9:
				// pauses the game and enables the player
				break;
			case 10:placeTurret();
				break;

			case 11:enterTheCircle();
				break;
			case 12:initEliminateEnemiesFromTheHive();
				break;
			case 13:eliminateEnemiesFromTheHive();
				break;

			// PLANT BOMB
			case 14:plantBomb();
				break;
			// WAIT TO EXPLODE...
			case 15:
				// The state advances before the coroutine starts, so 16 is an idle wait; delayStep
				// moves it to 17 three real seconds later.
				_tutorialState++;
				StartCoroutine(delayStep(3.0f));
				break;
			case 16:
				break;

			// FOLLOW THE ARROW INDICATOR
			case 17:followTheArrowIndicator();
				break;
			
			// SECOND LEVEL
			//////////////
			case 18:ambush(28, 3f, 2, 5);
				break;
			case 19:
				// pauses the game and enables the player
				break;
			case 20:showUseGrenade();
				break;
			case 21:useGrenade();
				break;
			case 22:showKillElite();
				break;
			case 23:killElite();
				break;
			
			// SHOW EXTRA INFO (you can locate the warp)
			case 24:showLocateTheWarp();
				break;

			// Medkit sequence: 100 waits for low health, 101 for the pause and 102 for the medkit
			// cooldown; 103 matches no case and ends it.
			case 100:
				showMedkitButton();
				
				break;
			case 101:
				break;
			case 102:
				useMedkit();
				break;
		}



	}

	/// <summary>
	/// Does nothing when no hand indicator is assigned; otherwise shows it and points it at the
	/// given UI object.
	/// </summary>
	protected void setHandIndicatorUIPosition(GameObject uiItem, bool hideHand=false){
		if(handIndicator){
			handIndicator.SetActive(true);
			handIndicator.GetComponent<TutorialHandHandler>().setUIPosition(uiItem, hideHand);
		}
	}

	// action buttons

	private void lockActionButtons(){
		// Three skill slots are assumed; in the first-level steps slot 0 is the grenade and slot 1
		// the turret.
		attackButton.GetComponent<Button>().interactable=false;
		for(int i=0; i<3; i++) {
			_levelController.getSlot(i).setButtonInteractable(false);
		}
	}
	private void unlockActionButtons(){
		attackButton.GetComponent<Button>().interactable=true;
		for(int i=0; i<3; i++) {
			_levelController.getSlot(i).setButtonInteractable(true);
		}
	}
	/// <summary>
	/// Locks everything first, then re-enables only attack, so no other action button responds
	/// during the lesson.
	/// </summary>
	protected void focusAttackButton(){
		lockActionButtons();
		attackButton.GetComponent<Button>().interactable=true;
		
	}
	private void focusSkillButton(int skillIndex){

		lockActionButtons();
		_levelController.getSlot(skillIndex).setButtonInteractable(true);
	}

	/// <summary>
	/// Waits until both the robot friend and the player are found, since later steps use their
	/// components; the portrait opens without camera zoom.
	/// </summary>
	private void initMoveStickToRun(){
		if(_robotFriend && _player) {
			_tutorialState++;
			//


			showTutorialBar(false);
			talkingPortraits.SetText(Localizer.text("TUTORIAL_MOVE_STICK"));


			joystickTutorialArrow.SetActive(true);



			SWRVE.SendEvent("tutorial.walkingInfo");
			SWRVE.SendUserAttributes();
		}
	}
	private void moveStickToRun(){

		// If the joystick has moved, the arrow re-anchors on it instead of on its Start position.
		if(_joystickPosition != joystick.transform.position){
			_joystickPosition=joystick.transform.position;
			_joystickTutorialArrowPosition=_joystickPosition;
		}

		//
		float offset=1f*Mathf.Sin(Mathf.PI * (Time.time * 0.5f % 0.5f));	
		// The offset follows the arrow's own up direction, rotated by its z angle; at 90 degrees
		// the arrow moves toward negative x.
		float angleRadians = joystickTutorialArrow.transform.eulerAngles.z * Mathf.PI / 180.0f;
		float xComponent = _joystickTutorialArrowPosition.x - offset * Mathf.Sin(angleRadians);
		float yComponent = _joystickTutorialArrowPosition.y + offset * Mathf.Cos(angleRadians);
		joystickTutorialArrow.transform.position=new Vector3(
			xComponent,
			yComponent,
			_joystickTutorialArrowPosition.z
		);


		// Squared distance, so the threshold 2 means about 1.41 units walked.
		float distanceToInitialPosition=(_player.transform.position-_playerInitialPosition).sqrMagnitude;
		if(distanceToInitialPosition>2f) {
			_tutorialState++;

			_robotFriendText.hideText();


			// disable joystick tutorial arrow
			joystickTutorialArrow.SetActive(false);

			// close tuturial bar/portrait
			hideTutorialBar(false);

			// show objective tracker
			Hashtable tweenParams;
			// Slides the tracker from the x of 500 set in Start back to 0 over one second.
			tweenParams=new Hashtable();
			tweenParams.Add("easeType", iTween.EaseType.easeInSine);
			tweenParams.Add("x", 0f);
			tweenParams.Add("time", 1.0f);
			tweenParams.Add("isrect", true);
			iTween.MoveTo(objectivesTracker.gameObject, tweenParams);



			SWRVE.SendEvent("tutorial.walkingStick");
			SWRVE.SendUserAttributes();
		}
	}
	/// <summary>
	/// Used for states 3 and 17; it advances at once and leaves the message up until a later step
	/// replaces it.
	/// </summary>
	private void followTheArrowIndicator(){
		_tutorialState++;

		// arrow indicator
		_robotFriendText.showText(
			Localizer.text("TUTORIAL_FOLLOW_ARROW")
		,0f);
	}


	/// <summary>
	/// Places pooled infantry around the player: points sit spawnRadius*distaneToPlayer from the
	/// player, rotated from the player's forward, start 10 units up and are sphere-cast downward.
	/// </summary>
	private void spawnEnemies(int numEnemies, float spawnRadius, float distaneToPlayer){
		int angle=0;
		float enemySize=0;


		int layerToAvoid=LayerMask.NameToLayer("TerrainPlane");
		// spawn enemies for objective
		for(int i=0; i<numEnemies; i++){
			
			// spawn enemies
			GameObject enemy=EnemyConfig.getFromPool(EnemyIds.ENEMY_DESERT_INFANTRY);
			
			// first time?
			if(enemySize==0){
				// Footprint comes from the first enemy that has a collider: the larger of its x
				// and z bounds, reused for the rest.
				Collider collider=enemy.GetComponent<Collider>();
				
				if(collider){
					
					enemySize=collider.bounds.size.x;
					
					if(collider.bounds.size.z>enemySize){
						enemySize=collider.bounds.size.z;
					}
					
					
				}
				
			}
			
			Vector3 point=Vector3.zero;
			// Each enemy starts searching 10 degrees after the previous hit; ambush(15, 1f, 2, 3)
			// puts three enemies 2 units out at 0, 10 and 20 degrees when terrain is hit there.
			for(int currentAngle=angle; currentAngle<=360; currentAngle+=10){
				
				point=_player.transform.position+Quaternion.AngleAxis( currentAngle, Vector3.up ) * _player.transform.forward * spawnRadius*distaneToPlayer + Vector3.up * 10f;
				
				// valid?
				RaycastHit validPosition;
				if(Physics.SphereCast( point, 1+ enemySize, Vector3.down,  out validPosition )){
					// Only a hit on the TerrainPlane layer accepts the point; any other collider
					// rejects that angle.
					if(validPosition.collider.gameObject.layer==layerToAvoid){
						// keep it!
						point=validPosition.point;
						
						
						angle+=10;
						break;
					}
				}
				
				// After a full sweep with no terrain hit, the ring widens by one unit times
				// distaneToPlayer and sweeping continues after the start angle.
				if(currentAngle==360) {
					spawnRadius++;
					currentAngle=angle;
				}
				
			}
			
			
			// The spawn is counted in GameData only when the pool returned an enemy.
			if(enemy){
				GameData.Instance.IncreaseEnemySpawnCount();
				enemy.transform.position = point;
			}
		}
		
	}
	/// <summary>
	/// Grenade-lesson variant: it searches only a 0–40 degree arc in 5-degree steps ahead of the
	/// player, so the group stays in front; ambush(28, 3f, 2, 5) places five enemies about 6 units
	/// out.
	/// </summary>
	private void spawnEnemiesForGranade(int numEnemies, float spawnRadius, float distaneToPlayer){
		int angle=0;
		float enemySize=0;
		
		
		int layerToAvoid=LayerMask.NameToLayer("TerrainPlane");
		// spawn enemies for objective
		for(int i=0; i<numEnemies; i++){
			
			// spawn enemies
			GameObject enemy=EnemyConfig.getFromPool(EnemyIds.ENEMY_DESERT_INFANTRY);
			
			// first time?
			if(enemySize==0){
				Collider collider=enemy.GetComponent<Collider>();
				
				if(collider){
					
					enemySize=collider.bounds.size.x;
					
					if(collider.bounds.size.z>enemySize){
						enemySize=collider.bounds.size.z;
					}
					
					
				}
				
			}
			
			Vector3 point=Vector3.zero;
			for(int currentAngle=angle; currentAngle<=40; currentAngle+=5){
				
				point=_player.transform.position+Quaternion.AngleAxis( currentAngle, Vector3.up ) * _player.transform.forward * distaneToPlayer*spawnRadius + Vector3.up * 10f;
				
				// valid?
				RaycastHit validPosition;
				// The cast radius is the bare footprint, without the extra unit that spawnEnemies
				// adds.
				if(Physics.SphereCast( point, enemySize, Vector3.down,  out validPosition )){
					if(validPosition.collider.gameObject.layer==layerToAvoid){
						// keep it!
						point=validPosition.point;
						
						
						angle+=5;
						break;
					}
				}
				
				// If the arc has no valid spot, the ring shrinks by 0.1 and the search starts
				// again at 0 degrees. Once the ring reaches zero, the last point is used at player height.
				if(currentAngle==40) {
					spawnRadius-=0.1f;
					if(spawnRadius<=0f) {
						point-=Vector3.up * 10f;
						break;
					}
					
					// enemies not available
					angle=0;
					currentAngle=angle;
				}
				
			}
			
			
			if(enemy){
				GameData.Instance.IncreaseEnemySpawnCount();
				enemy.transform.position = point;
			}
		}
		
	}




	//////////////////




	private void cameraTween(float t){
		// Eased zoom: the factor 1-cos(t*PI/2) goes from 0 to 1, moving the offsets from y 17.5, x
		// -12.5 at t 0 to y 12.5, x -8.5 at t 1.
		cameraScript.yOffset=17.5f-(1f-Mathf.Cos(t*Mathf.PI*0.5f))*5f;
		cameraScript.xOffset=-12.5f+(1f-Mathf.Cos(t*Mathf.PI*0.5f))*4f;
	}

	protected void showTutorialBar(bool cameraZoom=true){
		// Clears the robot friend's text while the portrait speaks.
		_robotFriendText.showText(string.Empty);

		// show tutorial bar
		iTween.Stop(this.gameObject);
		// Stopping first keeps a show tween and a hide tween from driving cameraTween together;
		// iTween calls cameraTween by name, so renaming it breaks the zoom.
		if(cameraZoom){
			iTween.ValueTo(this.gameObject, iTween.Hash("from",0f, "to", 1f, "time", 0.66f,  "onupdate", "cameraTween"));
		}

	
		// show talking portrait
		talkingPortraits.ShowTalkingHead();

	}
	protected void hideTutorialBar(bool cameraZoom=true){
		// hide tutorial bar
		iTween.Stop(this.gameObject);
		if(cameraZoom){
			iTween.ValueTo(this.gameObject, iTween.Hash("from",1f, "to", 0f, "time", 0.66f,  "onupdate", "cameraTween"));
		}
	
		// hide talking portrait
		talkingPortraits.HideTalkingHead(1);

	}







	/// <summary>
	/// The wait counts real seconds, unaffected by timeScale; afterward time freezes and the state
	/// leaves its waiting value, for example 5 becomes 6.
	/// </summary>
	private IEnumerator stopGameCoroutine(float delay){

		yield return new WaitForSecondsRealtime(delay);
	
		Time.timeScale=0;
		
		_tutorialState++;
	}

	/// <summary>
	/// The pause button goes inert at once and stays so through the delay and the freeze; startGame
	/// re-enables it.
	/// </summary>
	protected void stopGame(float delay){
		pauseButton.interactable=false;
		StartCoroutine(stopGameCoroutine(delay));

	}

	/// <summary>
	/// Undoes stopGame and the disablePlayer call made by the lesson steps.
	/// </summary>
	protected void startGame(){
	
		// enables player 
		_player.GetComponent<PlayerController>().enablePlayer();
		
		// hides previous bubble
		handIndicator.SetActive(false);
		
		// does this at the end!
		Time.timeScale=1;
		pauseButton.interactable=true;
	}


	/// <summary>
	/// Squared distance to the nest, or 99999 without a nest, which exceeds the 7-unit threshold of
	/// 49.
	/// </summary>
	private float distanceToNest(){
		if(_nest) {
			return (_player.transform.position-_nest.transform.position).sqrMagnitude;
		}
		return 99999f;
	}
	/// <summary>
	/// Same sentinel for the mission's current objective, which also exceeds the ambush thresholds
	/// of 225 and 784.
	/// </summary>
	private float distanceToCurrentObjective() {
		GameObject currentObjective = MissionController.Instance.getCurrentObjectiveGameObject();
		if(currentObjective) {
			return (_player.transform.position-currentObjective.transform.position).sqrMagnitude;
		}
		return 99999f;
	}

	/// <summary>
	/// Fires within distanceToObjective of the current objective, compared squared (15 gives 225);
	/// a negative value skips the check. The state is incremented first, so the checks against 5
	/// and 19 select the first-level or second-level variant.
	/// </summary>
	private void ambush(float distanceToObjective, float distanceToPlayer, float spawnRadius, int numEnemies){
		
		// wait for the objective
		if(distanceToObjective<0f || distanceToCurrentObjective()<(distanceToObjective*distanceToObjective)){
			_tutorialState++;


			// enable CG and give time to setup a proper pause...
			showTutorialBar();
			
			float delayToPause=1f;
			if(_tutorialState==5) {
				
				talkingPortraits.SetText(
					Localizer.text("TUTORIAL_HOLD_TO_SHOT")
				);

				
				
				spawnEnemies(numEnemies, spawnRadius, distanceToPlayer);
			}
			if(_tutorialState==19) {
				
				talkingPortraits.SetText(
					Localizer.text("TUTORIAL_USE_GRENADE")
				);

				
				spawnEnemiesForGranade(numEnemies, spawnRadius, distanceToPlayer);
				delayToPause=1f;
			}
			
			// disables player and give some delay for the enemies to shot
			_player.GetComponent<PlayerController>().disablePlayer();
			// Attacks stay allowed while movement is disabled.
			_player.GetComponent<AttackHandler>().preventAttacks=false;

			// SWRVE
			if (_tutorialState == 5)
			{
				SWRVE.SendEvent("tutorial.shot");
				SWRVE.SendUserAttributes();
			}

			// When the freeze starts, stopGame's coroutine moves 5 to 6 or 19 to 20.
			stopGame(delayToPause);
		}
		
	}

	private void showTapToShot(){
		_tutorialState++;
		
		// init attack button use 
		_attackButtonUseCount=attackButton.GetComponent<AttackButton>().getClickCount();
		// extra UI
		setHandIndicatorUIPosition(attackButton, false);
		focusAttackButton();
	}
	private void tapToShot(){
		
		// Any click beyond the snapshot counts; time then resumes and the robot repeats the
		// follow-arrow hint.
		if(attackButton.GetComponent<AttackButton>().getClickCount()>_attackButtonUseCount){
			_tutorialState++;
			
			startGame();
			hideTutorialBar(true);
			


			// enable robot friend tutorial message
			_robotFriendText.showText(
				Localizer.text("TUTORIAL_FOLLOW_ARROW")
				,0f);

			
			unlockActionButtons();


			SWRVE.SendEvent("tutorial.enemies1");
			SWRVE.SendUserAttributes();

		}
	}



	private void showUseGrenade(){
		_tutorialState++;
		
		// extra UI
		_levelController.getSlot(0).gameObject.SetActive(true);  // grenade
		setHandIndicatorUIPosition(_levelController.getSlot(0).gameObject, false);
		focusSkillButton(0);


		// SWRVE
		SWRVE.SendEvent("tutorial.enemies2");
		SWRVE.SendUserAttributes();
		SWRVE.SendEvent("tutorial.granadeInfo");
		SWRVE.SendUserAttributes();
	}

	private void useGrenade(){
		// Slot 0 entering cooldown is taken as the grenade having been thrown.
		if(_levelController.getSlot(0).isInCooldown()){
			_tutorialState++;
			
			startGame();
			hideTutorialBar(true);


			unlockActionButtons();


			// SWRVE
			SWRVE.SendEvent("tutorial.granadeTap");
			SWRVE.SendUserAttributes();

		}
		

	}

	private void enterTheCircle(){
		_tutorialState++;
		
		// enable robot friend tutorial message
		_robotFriendText.showText(
			Localizer.text("TUTORIAL_ENTER_THE_CIRCLE")
		,0f);


		// SWRVE
		SWRVE.SendEvent("tutorial.objectiveInfo");
		SWRVE.SendUserAttributes();
	}

	private void initEliminateEnemiesFromTheHive(){
		// Waits for the nest circle to activate; it needs _nestObjectiveCircle, which LateUpdate
		// sets once the nest is found.
		if(_nestObjectiveCircle.isActivated()) {
			_tutorialState++;

			// disable robot friend tutorial message
			_robotFriendText.showText(
				string.Empty				
			,0f);
			

			// SWRVE
			SWRVE.SendEvent("tutorial.objectiveCircle");
			SWRVE.SendUserAttributes();
		}
	}
	private void eliminateEnemiesFromTheHive(){
		// Progress of 1 or more means the nest objective is complete.
		if(MissionController.Instance.getCurrentObjectiveProgress() >= 1) {
			_tutorialState++;
			
			
			
			// robot friend voice needed!
			_robotFriendText.showText(
				string.Empty
			);




			// objective circle active
			_inTheCircle=!_nestObjectiveCircle.isActivated();



			// SWRVE
			SWRVE.SendEvent("tutorial.enemyHiveKilled");
			SWRVE.SendUserAttributes();
			SWRVE.SendEvent("tutorial.objective1Done");
			SWRVE.SendUserAttributes();

		}
	}
	private void plantBomb(){
		// Advances when a bomb clone is found by exact name; the circle messages below still run
		// on that frame.
		if(GameObject.Find("bomb(Clone)")){
			
			_tutorialState++;

			// robot friend voice needed!
			_robotFriendText.showText(
				string.Empty
			);

		}
		
		if(_nestObjectiveCircle.isActivated()) {
			if(!_inTheCircle) {
				_robotFriendText.showText(
					Localizer.text("TUTORIAL_STAY_IN")
				,0f);
				
			}
			_inTheCircle=true;
		} else {
			if(_inTheCircle){
				_robotFriendText.showText(
					Localizer.text("TUTORIAL_PLANT_BOMB")
				,0f);
			}
			_inTheCircle=false;
		}
	}



	private void showTurretButton(){
		// Squared comparison: 7 units gives 49.
		float nestActivationRadius=7f;
		if(distanceToNest()<(nestActivationRadius*nestActivationRadius)){
			_tutorialState++;
			
			// enable CG
			showTutorialBar();
			
			talkingPortraits.SetText(
				Localizer.text("TUTORIAL_TAP_TO_DEPLOY_TURRET")
			);

			// extra UI
			_levelController.getSlot(1).gameObject.SetActive(true);  // turret
			setHandIndicatorUIPosition(_levelController.getSlot(1).gameObject, false);
			focusSkillButton(1);

			
			// disables player
			_player.GetComponent<PlayerController>().disablePlayer();
			_player.GetComponent<AttackHandler>().preventAttacks=false;


			// SWRVE
			SWRVE.SendEvent("tutorial.turretInfo");
			SWRVE.SendUserAttributes();

			stopGame(1f);
			
		}
	}
	private void placeTurret(){
		// powerup is active? --> has just been activated
		if(_levelController.getSlot(1).getInstanceCount()==1){
			_tutorialState++;
			
			startGame();
			hideTutorialBar(true);


			unlockActionButtons();
			

			// SWRVE
			SWRVE.SendEvent("tutorial.turretTap");
			SWRVE.SendUserAttributes();

		}
	}

	private IEnumerator delayStep(float delay){
		
		yield return new WaitForSecondsRealtime(delay);

		_tutorialState++;
	}

	private void showKillElite(){
		_tutorialState++;
		
		
		// robot friend voice needed!
		_robotFriendText.showText(
			Localizer.text("TUTORIAL_KILL_THE_ELITE")
		,0f);

		// SWRVE
		SWRVE.SendEvent("tutorial.elite_info");
		SWRVE.SendUserAttributes();
	}
	private void killElite(){
		// Advances once the mission's current objective name is no longer the elite objective.
		if(MissionController.Instance.getCurrentObjectiveName()!="OBJECTIVE_KILL_ELITE") {
			
			_tutorialState++;
			

			// robot friend voice needed!
			_robotFriendText.showText(
				string.Empty
			);
			
			// SWRVE
			SWRVE.SendEvent("tutorial.objective2Done");
			SWRVE.SendUserAttributes();

		}
	}
	private void showLocateTheWarp(){
		_tutorialState++;
		
		
		// robot friend voice needed!
		_robotFriendText.showText(
			Localizer.text("TUTORIAL_LOCATE_WARP")
		,0f);
	}
	private void showMedkitButton(){


		// player uses the item
		if(_medkitSkillIndex <0 || GameData.Instance.getItemUsed(_medkitSkillIndex)>_medkitUseCount) {
			return;
		}

		// Triggers only for a living player below 80% health; 75 of 100 triggers it, while health
		// 0 is excluded.
		if(_playerHealth && _playerHealth.getHealth()>0f && _playerHealth.getHealthPercentage()<0.8f) { //80% for tutorial

			_tutorialState++;

			// enable CG
			showTutorialBar();
			
			talkingPortraits.SetText(
				Localizer.text("TUTORIAL_USE_MEDKIT")
			);
			
			// extra UI
			_levelController.getSlot(_medkitSkillIndex).gameObject.SetActive(true);  // medkit
			setHandIndicatorUIPosition(_levelController.getSlot(_medkitSkillIndex).gameObject, false);
			focusSkillButton(_medkitSkillIndex);
			
			
			// disables player
			_player.GetComponent<PlayerController>().disablePlayer();
			_player.GetComponent<AttackHandler>().preventAttacks=false;


			// Show the life to be restored
			_playerHealth.setHitEffectIntensity(0.5f);



			stopGame(1f);

		}
		
	}

	private void useMedkit(){
		// powerup is active?
		if(_levelController.getSlot(_medkitSkillIndex).isInCooldown()){
			_tutorialState++;

			// Hide the life to be restored
			_playerHealth.setHitEffectIntensity(0f);

			startGame();
			hideTutorialBar(true);


			unlockActionButtons();
	

		}
		
	}


}
