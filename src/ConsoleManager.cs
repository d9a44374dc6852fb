//
// ConsoleManager - class for additional debug commands
//

using UnityEngine;
using System.Collections.Generic;

public class ConsoleManager : MonoBehaviour {
	/// <summary>
	/// Holds the GameObject of the first ConsoleManager that woke, not the component; it stays null
	/// until Awake runs and is cleared again in OnDestroy.
	/// </summary>
	private static GameObject _instance = null;
	
	/*
	 * Public members
	 */
	static public ConsoleManager Instance {
		// Looks the component up on the stored GameObject on every read. Unity's overloaded bool
		// test makes a destroyed object count as false, so the getter returns null both before the
		// first Awake and after that object is destroyed.
		get {
			if(_instance)
				return _instance.GetComponent<ConsoleManager>();
		
			return null;
		}
	}
	
	/*
	 * Private members
	 */
	private void registerConsoleCommands() {
		// Each entry binds a console keyword to a handler and a help text. This runs once, from
		// the Awake of the first instance, so the keywords are not registered twice by duplicates
		// that get destroyed.
		ConsoleCommandManager.RegisterConsoleCommand( "addCoins", addCoinsCmd, "Adds [X] coins to player profile call: addCoins [X]" );
		ConsoleCommandManager.RegisterConsoleCommand( "addGems", addGemsCmd, "Adds [X] gems to player profile call: addTokens [X]" );
		ConsoleCommandManager.RegisterConsoleCommand( "addXp", addXpCmd, "Adds [X] xp to player profile call: addXp [X]" );
		ConsoleCommandManager.RegisterConsoleCommand( "god", godModeCmd, "enable/disable god mode" );
		ConsoleCommandManager.RegisterConsoleCommand( "rgod", roboGodModeCmd, "enable/disable god mode for robo buddy" );
		ConsoleCommandManager.RegisterConsoleCommand( "cooldown", cooldownCmd, "enable/disable skills cooldowns" );
		ConsoleCommandManager.RegisterConsoleCommand( "reload", reloadCmd, "enable/disable reload cooldown" );
		ConsoleCommandManager.RegisterConsoleCommand( "svnRev", getSVNRevisionCmd, "Displays svn revision of current build" );
		ConsoleCommandManager.RegisterConsoleCommand( "unLvl", unlockLevelsCmd, "Unlock [X] next levels" );
		ConsoleCommandManager.RegisterConsoleCommand( "tokens", addTokensCmd, "Adds [X] tokens of every type" );
		ConsoleCommandManager.RegisterConsoleCommand( "rTokens", addRandTokensCmd, "Adds 0-6 (random amount) of tokens of every type" );
		ConsoleCommandManager.RegisterConsoleCommand( "dmg", setDamageCmd, "Sets player weapon damage to [X]" );
		ConsoleCommandManager.RegisterConsoleCommand( "resetProfile", resetProfileCmd, "Restart player profile" );
		ConsoleCommandManager.RegisterConsoleCommand( "killPlayer", killPlayerCmd, "Set player HP to 0" );
		ConsoleCommandManager.RegisterConsoleCommand( "logSpawners", logSpawnersCmd, "Display information about all Enemies Spawners" );
		ConsoleCommandManager.RegisterConsoleCommand( "push", sendExamplePushCmd, "Sends example push notification after 15s" );
        ConsoleCommandManager.RegisterConsoleCommand( "multipush", sendExampleMultiPushCmd, "Sends 3 example push notification with the same test id in a row after 15s" );
		ConsoleCommandManager.RegisterConsoleCommand( "unlockSkills", unlockActiveSkillsCmd, "Unlocks active skills" );
		ConsoleCommandManager.RegisterConsoleCommand( "armourTier", setArmourTierCmd, "Sets player armour tier to [X]" );
		ConsoleCommandManager.RegisterConsoleCommand( "roboTier", setRobotTierCmd, "Sets robot friend tier to [X]" );
		ConsoleCommandManager.RegisterConsoleCommand( "sendSwrveEvents", sendSwrveEvents, "Send buffered SWRVE events to server" );
		ConsoleCommandManager.RegisterConsoleCommand( "deeplink", deeplinkCmd, "Execute deeplink" );

		ConsoleCommandManager.RegisterConsoleCommand( "setStar", setStarCmd, "Sets [X] star for [Y] boss" );
		ConsoleCommandManager.RegisterConsoleCommand( "addStars", addStarsCmd, "Adds [X] stars" );
		ConsoleCommandManager.RegisterConsoleCommand( "addGhost", addGhostCmd, "Spawn [X] PlayerGhosts" );
		ConsoleCommandManager.RegisterConsoleCommand( "removeGhost", removeGhostCmd, "Remove PlayerGhost" );
		ConsoleCommandManager.RegisterConsoleCommand( "removeGhosts", removeGhostsCmd, "Remove all PlayerGhosts" );
		ConsoleCommandManager.RegisterConsoleCommand( "killGhost", killGhostCmd, "Kills a PlayerGhost" );
		ConsoleCommandManager.RegisterConsoleCommand( "cutscenes", cutscenesCmd, "Enable / Disable cutscenes" );
		ConsoleCommandManager.RegisterConsoleCommand( "spawnGoblin", spawnGoblin, "Spawn goblin" );
		ConsoleCommandManager.RegisterConsoleCommand( "horde", hordeCmd, "Starts Horde mode" );
        ConsoleCommandManager.RegisterConsoleCommand( "turnOffCamera", turnOffCameraCmd, "Turn Off selected camera" );
        ConsoleCommandManager.RegisterConsoleCommand( "turnOnCamera", turnOnCameraCmd, "Turn On selected camera" );
        ConsoleCommandManager.RegisterConsoleCommand( "setLowQuality", setLowQualityCmd, "Set Low Quality" );
        ConsoleCommandManager.RegisterConsoleCommand( "setHighQuality", setHighQualityCmd, "Set High Quality" );
        ConsoleCommandManager.RegisterConsoleCommand( "setUnlitMaterial", setUnlitMaterialCmd, "Set Unlit Material on all objects" );
        ConsoleCommandManager.RegisterConsoleCommand( "turnOffAnimations", turnOffAnimationsCmd, "Turn Off all animations" );
        ConsoleCommandManager.RegisterConsoleCommand( "turnOnAnimations", turnOnAnimationsCmd, "Turn On all animations" );
		ConsoleCommandManager.RegisterConsoleCommand( "setLowResolution", setLowResolution, "Set Low Resolution" );

		ConsoleCommandManager.RegisterConsoleCommand( "unlockAchievement", unlockAchievementCmd, "Unlock selected achievement" );

		ConsoleCommandManager.RegisterConsoleCommand( "swimdebug", swimDebug, "Presents SWIM debug gui" );
		ConsoleCommandManager.RegisterConsoleCommand( "adsdebug", adsDebug, "Shows advertisement / offerwall debug panel" );
		ConsoleCommandManager.RegisterConsoleCommand( "rewvideo", showRewardVideo, "Displays reward based video ad" );
		ConsoleCommandManager.RegisterConsoleCommand( "intervideo", showInterstitialVideo, "Displays interstitial ad" );
		ConsoleCommandManager.RegisterConsoleCommand( "realads", setRealAds, "Sets true (no test/debug) ads for displaying" );

		ConsoleCommandManager.RegisterConsoleCommand( "createSector", createSector, "Creates sector of given number. Example create sector 23");
		ConsoleCommandManager.RegisterConsoleCommand( "unlockgalaxy", unlockGalaxy, "Unlocks all visible elements of galaxy menu");
		ConsoleCommandManager.RegisterConsoleCommand( "gotolevel", gotoLevel, "Goes to specified planet by level number");
		ConsoleCommandManager.RegisterConsoleCommand( "openBaseBuilding", openBaseBuilding, "Open Base Building Level");

		ConsoleCommandManager.RegisterConsoleCommand( "turnOnStoreButtons", TurnOnStoreButtonsOnMenu, "Turn On Store debug buttons");
		ConsoleCommandManager.RegisterConsoleCommand( "fakeRestore", FakeRestorCmd, "Fake Restore And Generate New Special Offer");
		ConsoleCommandManager.RegisterConsoleCommand( "repeatAutoRestore", RepeatAutoRestoreCmd, "Repeat Auto Restore");
		ConsoleCommandManager.RegisterConsoleCommand( "changeOffer", ChangeOfferCmd, "Change special offer in shop");
		ConsoleCommandManager.RegisterConsoleCommand( "showWelcOffer", ShowWelcOfferCmd, "Show welcome offer popup");

		ConsoleCommandManager.RegisterConsoleCommand( "timeScale", setTimeScale, "Changes speed of game to [X], can be float, default is 1, call: timescale [X]" );

		//Crash Applications on mobiles ;DD
		ConsoleCommandManager.RegisterConsoleCommand( "crash", causeApplicationCrash, "Attepts to crash application on mobile devices" );
		ConsoleCommandManager.RegisterConsoleCommand( "ccrash", crashlyticsCrashCmd, "Crashlytics test Crash" );

		// npop and npop1 are two keywords for the same handler, so both schedule the same
		// one-button popup.
		ConsoleCommandManager.RegisterConsoleCommand( "npop", delayedNativePopup1, "Test native popup with only ok button" );
		ConsoleCommandManager.RegisterConsoleCommand( "npop1", delayedNativePopup1, "Test native popup with only ok button" );
		ConsoleCommandManager.RegisterConsoleCommand( "npop2", delayedNativePopup2, "Test native popup with only ok button" );

		// Static members of other classes can be registered directly; they do not depend on this
		// instance's state.
		ConsoleCommandManager.RegisterConsoleCommand( "memchk", MemoryChecker.Spawn, "Spawns memory checker" );

		ConsoleCommandManager.RegisterConsoleCommand( "cpuinfo", CPUInfo.PrintCPUInfo, "Prints CPU Information to log" );

		ConsoleCommandManager.RegisterConsoleCommand( "dir", dirCmd, "list game directory contents" );
	}
	
	/// <summary>
	/// Singleton setup: the first instance stores itself, survives scene loads and registers the
	/// commands. Any later copy, such as one placed in another scene, destroys its own GameObject
	/// in the else branch.
	/// </summary>
	private void Awake() {
		if(!_instance) {
			_instance = gameObject;
			DontDestroyOnLoad( _instance );
			
			registerConsoleCommands();
		}
		else {
			 Destroy( gameObject );
		}
	}

	/// <summary>
	/// The comparison keeps a duplicate being destroyed from clearing the reference to the
	/// surviving instance; only the registered object resets _instance.
	/// </summary>
	private void OnDestroy() {
		if(_instance == gameObject)
			_instance = null;
	}

	/// <summary>
	/// Parses the level number and moves the galaxy view straight to it with no animation: sector
	/// first, then system, then level. Non-numeric input does nothing.
	/// </summary>
	static public void gotoLevel( string levelNumberStr)
	{
		int levelNumber;
		if( int.TryParse( levelNumberStr, out levelNumber ) )
		{
			// Caps the target at two above the highest completed level and then subtracts one. For
			// example, input 10 with highest completed 5 gives min(10, 7) = 7, then 6, and sector
			// and system are looked up for level 6.
			levelNumber = Mathf.Min(levelNumber, GameData.Instance.getHighestCompletedLevel() + 2 );
			levelNumber--;//Go to last COMPLETED level.
			int sectorNum = GameData.Instance.GalaxyConfigPrefab.GetSectorOfLevel( levelNumber );
			int systemNum = GameData.Instance.GalaxyConfigPrefab.GetSystemOfLevel( levelNumber );
		
			GalaxyManager.Instance.ZoomToSector( sectorNum, GalaxyManager.AnimationType.Immediately);
			GalaxyManager.Instance.ZoomToSystem( systemNum, GalaxyManager.AnimationType.Immediately);
			GalaxyManager.Instance.ZoomToLevel( levelNumber, GalaxyManager.AnimationType.Immediately);
		}
	}

	/// <summary>
	/// Shared by the toggle commands. An empty argument flips the current value. A number sets true
	/// only when it is above zero, so "1" gives true and "0" or "-2" give false. Unparsable text
	/// like "on" leaves inputOption at 0 because TryParse writes 0 on failure, so it gives false. A
	/// null args would throw on Length.
	/// </summary>
	public static void getBoolFromArgs( string args, ref bool boolRef )
	{
		if(args.Length>0)
		{
			int inputOption;
			int.TryParse( args, out inputOption );
			boolRef = inputOption>0;
		}
		else
		{
			boolRef = !boolRef;
		}
	}

	/// <summary>
	/// Returns 0 for empty or unparsable input because TryParse writes 0 on failure. Callers
	/// therefore treat 0 as "no value", for example addTokensCmd and unlockLevelsCmd.
	/// </summary>
	public static int getIntFromArgs( string args )
	{
		int intVal = 0;
		int.TryParse( args, out intVal );
		return intVal;
	}

	/// <summary>
	/// float.TryParse uses the current culture, so "1.5" may fail to parse where a comma is the
	/// decimal separator, and the result is then 0.
	/// </summary>
	public static float getFloatFromArgs( string args )
	{
		float floatVal = 0.0f;
		float.TryParse( args, out floatVal );
		return floatVal;
	}

	/// <summary>
	/// The amount comes from getIntFromArgs, so a missing or bad argument adds 0; the "Debug"
	/// string and true are passed through to addCoins unchanged.
	/// </summary>
	private void addCoinsCmd( string args )
	{
		GameData.Instance.addCoins( getIntFromArgs( args ), "Debug", true );
	}

	private void addGemsCmd( string args )
	{
		GameData.Instance.addGems( getIntFromArgs( args ), "Debug", true );
	}

	private void addXpCmd( string args )
	{
		GameData.Instance.addXp( getIntFromArgs( args ) );
	}

	/// <summary>
	/// Public so the state survives between calls; the command updates the flag first and then
	/// pushes it to the player's HealthHandler if an object named "Player" exists. With no player
	/// in the scene, only the flag changes.
	/// </summary>
	public bool godMode = false;
	private void godModeCmd( string args )
	{
		getBoolFromArgs( args, ref godMode );

		GameObject player = GameObject.Find( "Player" );
		if( player )
		{
			player.GetComponent<HealthHandler>().setGodMode( godMode );
		}
	}

	/// <summary>
	/// Starts as true, unlike the player flag, so calling rgod with no argument first turns it to
	/// false. The robot is found by its instantiated clone name, so renaming the prefab stops the
	/// lookup.
	/// </summary>
	public bool godModeRobo = true;
	private void roboGodModeCmd( string args )
	{
		getBoolFromArgs( args, ref godModeRobo );

		GameObject player = GameObject.Find( "RobotFriend1(Clone)" );
		if( player )
		{
			player.GetComponent<HealthHandler>().setGodMode( godModeRobo );
		}
	}

	/// <summary>
	/// The flag is changed before populatePlayerSkills is called on the LevelController, so the
	/// rebuilt skill list sees the new value; outside a level no object is found and only the flag
	/// changes.
	/// </summary>
	public bool cooldownCheat = false;
	private void cooldownCmd( string args )
	{
		getBoolFromArgs( args, ref cooldownCheat );

		GameObject g = GameObject.Find( "LevelController" );
		if( g )
		{
			g.GetComponent<LevelController>().populatePlayerSkills();
		}
	}

	/// <summary>
	/// Only stores the toggle; nothing in this class reads reloadCheat back.
	/// </summary>
	public bool reloadCheat = false;
	private void reloadCmd( string args )
	{
		getBoolFromArgs( args, ref reloadCheat );
	}

	private void getSVNRevisionCmd()
	{
	}

	/// <summary>
	/// Sets completed levels to the highest completed plus the amount plus one, then reloads the
	/// main menu. For example, highest 5 and "3" gives 9. Zero, negative or bad input does nothing
	/// and skips the transition.
	/// </summary>
	private void unlockLevelsCmd( string args )
	{
		int levelAmountNum = getIntFromArgs( args );
		if( levelAmountNum>0 )
		{
			GameData.Instance.setCompletedLevels( GameData.Instance.getHighestCompletedLevel()+levelAmountNum+1 );
			TransitionManager.Instance.transitionTo( "MainMenu" );
		}
	}

	/// <summary>
	/// For each unlocked skill it adds the requested count, capped by the tokens still needed to
	/// max that skill. For example, "10" with 4 needed adds 4. Skill status is sent and the profile
	/// saved once, after the loop.
	/// </summary>
	private void addTokensCmd( string args )
	{
		int argNum = getIntFromArgs( args );
		if(argNum<=0)
			return;

		var skills = GameData.Instance.getSkills().SkillsDictionary;
		foreach( var skill in skills )
		{
			if( skill.Value.IsLocked() )
			{
				continue;
			}
			int maxTokens = skill.Value.GetAmountOfTokensNeededToMax();
			int tokensToAdd = Mathf.Min( argNum, maxTokens );

			GameData.Instance.addTokens( skill.Key, tokensToAdd );
		}

		GameData.Instance.SendSkillStatusEvent();
		GameData.Instance.savePlayerData();
	}

	/// <summary>
	/// The cap comes from the price list's required tokens at the level two below the skill's level
	/// count, minus the tokens already held. The integer Random.Range(0, 5) excludes its upper
	/// bound, giving 0 to 4. If the skill already holds more than that requirement, the min is
	/// negative and that negative value is passed to addTokens.
	/// </summary>
	private void addRandTokensCmd( string args )
	{
		var skills = GameData.Instance.getSkills().SkillsDictionary;
		foreach( var skill in skills )
		{
			if( skill.Value.IsLocked() )
			{
				continue;
			}
			var upgradePriceSpecs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs( skill.Value.UpgradePrices ); 
			int maxTokens = upgradePriceSpecs.getRequiredTokensAtLevel( skill.Value.Levels - 2 );

			int prevValue = GameData.Instance.getTokenCount( skill.Value.Id );

			int randTokensAmount = Mathf.Min( UnityEngine.Random.Range(0, 5), maxTokens-prevValue );

			GameData.Instance.addTokens( skill.Value.Id, randTokensAmount );
		}

		GameData.Instance.SendSkillStatusEvent();
		GameData.Instance.savePlayerData();
	}

	/// <summary>
	/// Requires a "Player" object. With an argument, the value is stored in playerWeaponDamage
	/// before the active weapon is equipped again, so the re-equip runs after the field has
	/// changed.
	/// </summary>
	private void setDamageCmd( string args )
	{
		GameObject player = GameObject.Find( "Player" );
		if( player == null )
		{
			return;
		}

		if( args.Length > 0 )
		{
			playerWeaponDamage = getIntFromArgs( args );
			player.GetComponent<PlayerShootingHandler>().equipWeapon(GameData.Instance.getActiveWeapon());
		}
		else
		{
			WeaponSpecs specs = player.GetComponent<PlayerShootingHandler>().getSpecs();
		}
	}

	/// <summary>
	/// Stays -1 until the dmg command is given an argument; an unparsable argument stores 0.
	/// </summary>
	public int playerWeaponDamage = -1;

	/// <summary>
	/// Resets progress before moving to the main menu, so the menu loads with the cleared profile.
	/// </summary>
	private void resetProfileCmd( string args )
	{
		GameData.Instance.resetPlayerProgress();
		TransitionManager.Instance.transitionTo( "MainMenu" );
	}

	/// <summary>
	/// Uses the current session level unless an argument is given; an argument like "abc" parses to
	/// 0 and logs spawners for level 0. Only active EnemySpawner objects are returned by
	/// FindObjectsOfType.
	/// </summary>
	private void logSpawnersCmd( string args )
	{
		int GameLevel = GameData.Instance.getSessionLevel();
		if( args.Length > 0 )
		{
			GameLevel = getIntFromArgs( args );
		}

		EnemySpawner[] spawners = (EnemySpawner[])FindObjectsOfType( typeof(EnemySpawner) );
		foreach( EnemySpawner es in spawners )
		{
			es.logSpawnerSettings( GameLevel );
		}
	}

    /// <summary>
    /// Schedules three notifications under the same test id, all 15 seconds out; the loop index in
    /// the text tells them apart. The argument is ignored.
    /// </summary>
    private void sendExampleMultiPushCmd( string args )
    {
        for( int i=0; i<3; i++ )
        {
            PushNotificationsManager.Instance.ScheduleLocalNotification( LocalPushNotificationIds.NOTIFY_TEST,
                                                                     System.TimeSpan.FromSeconds( 15f ),
                                                                     "Outer Pioneer",
                                                                     "This is a test notification ("+i.ToString()+")" );
        }
    }

	/// <summary>
	/// Defaults to 15 seconds. A positive argument replaces the delay and adds it to the text, so
	/// "30" gives "... - after 30 sec.". Zero, negative or bad input keeps 15 seconds and the plain
	/// message.
	/// </summary>
	private void sendExamplePushCmd( string args )
	{
		int secondsAmount = 15;
		string pushMessage = "This is a test notification";
		if( args.Length > 0 )
		{
		    int argsInt = getIntFromArgs( args );
		    if( argsInt>0 )
		    {
		        secondsAmount = argsInt;
				pushMessage += " - after " + secondsAmount + " sec.";
		    }
		}

		PushNotificationsManager.Instance.ScheduleLocalNotification( LocalPushNotificationIds.NOTIFY_TEST,
			System.TimeSpan.FromSeconds( (float)secondsAmount ),
			"Outer Pioneer",
			pushMessage );
	}

    /// <summary>
    /// Remembers the camera last switched off. GameObject.Find does not return inactive objects, so
    /// after a camera is deactivated it can only be reached again through this field.
    /// </summary>
    private Camera cameraToTurnedOn;

    /// <summary>
    /// Kills by dealing the handler's own fatalDamage through the normal getHit path rather than
    /// setting health directly; the component must be present on "Player".
    /// </summary>
    private void killPlayerCmd( string args )
    {
		GameObject player = GameObject.Find( "Player" );
		if( player == null )
		{
			return;
		}

		PlayerHealthHandler pHealthHandler = player.GetComponent<PlayerHealthHandler>();
		pHealthHandler.getHit( Vector3.forward, pHealthHandler.fatalDamage, DamageType.TYPE_DEFAULT, null, false );
    }

    /// <summary>
    /// "1" to "4" pick a camera by object name, and anything else picks CameraMain.main. If the
    /// object or camera is missing, the NullReferenceException is caught and logged. The chosen
    /// camera is stored before it is deactivated, so turnOnCamera can find it again.
    /// </summary>
    private void turnOffCameraCmd(string args) {
        try {
            Camera camera;
            switch (args) {
                case "1":
                    camera = GameObject.Find("Main Camera").GetComponent<Camera>();
                    break;
                case "2":
                    camera = GameObject.Find("UICamera").GetComponent<Camera>();
                    break;
                case "3":
                    camera = GameObject.Find("IngameUICamera").GetComponent<Camera>();
                    break;
                case "4":
                    camera = GameObject.Find("ShadowPass").GetComponent<Camera>();
                    break;
                default:
                    camera = CameraMain.main;
                    break;
            }

            cameraToTurnedOn = camera;
            camera.gameObject.SetActive(false);
        } catch(System.Exception e) {
            Debug.LogError("Console Command ERROR - no camera on scene: " + e);
        }
    }

    /// <summary>
    /// For "1" to "4" the remembered camera wins, and a name lookup happens only when nothing is
    /// remembered. So "turnOffCamera 2" followed by "turnOnCamera 1" reactivates the UI camera. Any
    /// other argument overwrites the field with CameraMain.main.
    /// </summary>
    private void turnOnCameraCmd( string args )
    {
        try {
            switch (args) {
                case "1":
                    if (cameraToTurnedOn == null) cameraToTurnedOn = GameObject.Find("Main Camera").GetComponent<Camera>();
                    break;
                case "2":
                    if (cameraToTurnedOn == null) cameraToTurnedOn = GameObject.Find("UICamera").GetComponent<Camera>();
                    break;
                case "3":
                    if (cameraToTurnedOn == null) cameraToTurnedOn = GameObject.Find("IngameUICamera").GetComponent<Camera>();
                    break;
                case "4":
                    if (cameraToTurnedOn == null) cameraToTurnedOn = GameObject.Find("ShadowPass").GetComponent<Camera>();
                    break;
                default:
                	cameraToTurnedOn = CameraMain.main;
                    break;
            }

            cameraToTurnedOn.gameObject.SetActive(true);
        } catch(System.Exception e) {
            Debug.LogError("Console Command ERROR - no camera on scene: " + e);
        }
	}

    /// <summary>
    /// The quality indices 0 and 2 are passed as they are to QualityManager.
    /// </summary>
    private void setLowQualityCmd( string args )
    {
		QualityManager.SetQualitySettings( 0 );
    }

    private void setHighQualityCmd( string args )
    {
		QualityManager.SetQualitySettings( 2 );
    }

    /// <summary>
    /// Reading .material gives each renderer its own material instance, so the shader swap affects
    /// only renderers that are active now. The found arrays are kept in fields, but only
    /// turnOnAnimationsCmd reuses its cache.
    /// </summary>
    private void setUnlitMaterialCmd( string args )
    {
        Shader shader = Shader.Find("Unlit/Texture");
        objectsOnTheScreen = (MeshRenderer[])FindObjectsOfType(typeof(MeshRenderer));
        skinnedObjectsOnTheScreen = (SkinnedMeshRenderer[])FindObjectsOfType(typeof(SkinnedMeshRenderer));

        foreach (MeshRenderer o in objectsOnTheScreen) o.material.shader = shader;
        foreach (SkinnedMeshRenderer so in skinnedObjectsOnTheScreen) so.material.shader = shader;
    }

    /// <summary>
    /// Caches the disabled components so turnOnAnimationsCmd can find them later. FindObjectsOfType
    /// returns only active ones, so animations inactive at this point are not included.
    /// </summary>
    private void turnOffAnimationsCmd(string args) {
        animationsOfAllObjects = (Animation[])FindObjectsOfType(typeof(Animation));
        foreach(Animation anim in animationsOfAllObjects) anim.enabled = false;
    }

    /// <summary>
    /// Reuses the list from the last turn-off when there is one, so exactly those components are
    /// re-enabled. The null comparison uses Unity's overload to skip entries whose objects were
    /// destroyed since then, for example by a scene change.
    /// </summary>
    private void turnOnAnimationsCmd(string args) {
        if(animationsOfAllObjects == null) animationsOfAllObjects = (Animation[])FindObjectsOfType(typeof(Animation));
        foreach(Animation anim in animationsOfAllObjects) if(anim.gameObject != null) anim.enabled = true;
    }

    private MeshRenderer[] objectsOnTheScreen;
    private SkinnedMeshRenderer[] skinnedObjectsOnTheScreen;
    private Animation[] animationsOfAllObjects;
    
    private void unlockActiveSkillsCmd( string args ) {
        GameData.Instance.unlockAllActiveSkills();
    }

    /// <summary>
    /// The tier is written and saved without range checking; empty or bad input stores 0.
    /// </summary>
    private void setArmourTierCmd( string args ) {
        int value = getIntFromArgs(args);
        GameData.Instance.playerArmourTier = value;
        GameData.Instance.savePlayerData();
    }

    private void setRobotTierCmd( string args ) {
        int value = getIntFromArgs( args );
        GameData.Instance.robotTier = value;
        GameData.Instance.savePlayerData();
    }

    /// <summary>
    /// Flushes events already queued in the analytics SDK instead of waiting for its own send
    /// schedule.
    /// </summary>
    private void sendSwrveEvents( string args ) {
       SwrveComponent.Instance.SDK.SendQueuedEvents();
    }
    
	private void crashlyticsCrashCmd( string args )
	{
		Fabric.Crashlytics.Crashlytics.Crash();
	}
    
    /// <summary>
    /// The whole argument string is handed to Deeplink as the link, with false as the second
    /// parameter.
    /// </summary>
    private void deeplinkCmd( string args )
    {
        Deeplink.Instance.execute( args, false);
    }

    #region Star Commands
    /// <summary>
    /// Parses "star chapter". For example, "2 5" sets star index 1 of chapter 5, and the chapter
    /// defaults to the current absolute system index. Splitting an empty string yields one empty
    /// element that parses to 0, so "setStar" alone, or "0", sets all three stars of the current
    /// chapter.
    /// </summary>
    private void setStarCmd( string args )
    {
		string[] chapters = args.Split(' ');
		int starValue = 0;

		if( chapters.Length > 0 )
		{
			int.TryParse(chapters[0], out starValue);
		}

		int chapterValue = GameData.Instance.getCurrentGalaxyAbsoluteSystemIndex();

		if( chapters.Length > 1 )
		{
			int.TryParse( chapters[1], out chapterValue);
		}

		if( starValue > 0 )
		{
			GameData.Instance.setStar( chapterValue, starValue-1 );
		}
		else
		{
			for(int i = 0; i < 3; ++i)
				GameData.Instance.setStar( chapterValue, i);
		}

		GameData.Instance.savePlayerData();
    }

    /// <summary>
    /// Fills stars chapter by chapter from chapter 0, three per chapter, skipping ones already
    /// obtained. For example, "4" with none obtained sets all three in chapter 0 and the first in
    /// chapter 1. The loop ends only when the count reaches zero.
    /// </summary>
    private void addStarsCmd( string args )
    {
		int starsAmount = getIntFromArgs( args );
		int chapter = 0;

		while(starsAmount > 0)
		{
			for(int i = 0; i < 3 && starsAmount > 0; ++i)
			{
				if( !GameData.Instance.isStarObtained( chapter, i) )
				{
					GameData.Instance.setStar(chapter, i);
					starsAmount--;
				}
			}

			chapter++;
		}

		GameData.Instance.savePlayerData();
    }
    #endregion // Star Commands

    #region Ghosting Commands
    /// <summary>
    /// The count is raised to at least 1, so an empty or zero argument still spawns one ghost;
    /// without a GhostController nothing happens.
    /// </summary>
    private void addGhostCmd( string args )
    {
        if(GhostController.Instance != null)
        {
            int count = getIntFromArgs( args );
            count = Mathf.Max(count, 1);
            for(int i = 0; i < count; i++)
            {
                GhostController.Instance.spawnDebugGhost();
            }
        }
    }

    /// <summary>
    /// Both remove commands require a positive ghost count in GameData and a controller;
    /// removeGhostsCmd differs only in passing true.
    /// </summary>
    private void removeGhostCmd( string args )
    {
        if(GameData.Instance.numberOfGhosts > 0 && GhostController.Instance != null)
        {
            GhostController.Instance.withdrawDebugGhost(false);
        }
    }
    
    private void removeGhostsCmd( string args )
    {
        if(GameData.Instance.numberOfGhosts > 0 && GhostController.Instance != null)
        {
            GhostController.Instance.withdrawDebugGhost(true);
        }
    }

    private void killGhostCmd( string args )
    {
        if(GameData.Instance.numberOfGhosts > 0 && GhostController.Instance != null)
        {
            GhostController.Instance.killDebugGhost();
        }
    }
    #endregion

    /// <summary>
    /// With no argument it inverts the current shouldShowCutscene state; otherwise a number above
    /// zero enables cutscenes.
    /// </summary>
    private void cutscenesCmd( string args )
    {
        if(args.Length == 0)
            GameData.Instance.enableCutscenes(!GameData.Instance.shouldShowCutscene());
        else
            GameData.Instance.enableCutscenes(getIntFromArgs(args) > 0);
    }

    /// <summary>
    /// Calls itself with a string one character longer each time and has no stopping case, so it
    /// recurses until the call stack is exhausted.
    /// </summary>
    private void causeApplicationCrash( string args )
    {
        if(string.IsNullOrEmpty(args))
            causeApplicationCrash("x");
        else
            causeApplicationCrash(args + "x");
    }
    
	/// <summary>
	/// Only checks that the argument is an integer and that a GalaxyManager exists; the sector
	/// zoomed to comes from Random.Range(0, 20), which is 0 to 19, not from the parsed number.
	/// </summary>
	private void createSector( string number )
	{
		int num = 0;

		if( int.TryParse(number, out num ) && GalaxyManager.Instance != null)
		{
			GalaxyManager.Instance.ZoomToSector( Random.Range(0, 20), GalaxyManager.AnimationType.Immediately);
		}
	}
	
	/// <summary>
	/// Walks every sector already created by the 3D handler, then its systems, planets and levels,
	/// marking each level completed; sectors not yet created are not touched. Afterwards it jumps
	/// the view to level 1.
	/// </summary>
	private void unlockGalaxy()
	{
		GalaxyManager.Instance.Sector3DHandler.AllCreatedSectors.ForEach(x => {
			x.Systems.ForEach(o => {
				o.Info.Planets.ForEach(t => {
					t.Levels.ForEach(u => {
						GameData.Instance.setLevelAsCompleted(u);
					});
				});
			});
		});
		
		GalaxyManager.Instance.ZoomToLevel(1, GalaxyManager.AnimationType.Immediately);
	}

	private void setLowResolution()
	{
		QualityManager.SetLowResolution( true );
	}

	/// <summary>
	/// Adds a new debug component to the main camera on each call, so repeated calls stack several.
	/// </summary>
	private void swimDebug()
	{
		CameraMain.main.gameObject.AddComponent<SWIMDebugOnGUI>();
	}

	/// <summary>
	/// The argument must match one of the keys exactly, lowercase with no spaces; anything else
	/// only logs a warning.
	/// </summary>
	private void unlockAchievementCmd( string args )
	{
		switch (args) 
		{
		case "rookie":
			SocialManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_ROOKIE");
			break;
		case "hunter":
			SocialManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_HUNTER");
			break;
		case "realpioneer":
			SocialManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_REALPIONEER");
			break;
		case "explorer":
			SocialManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_EXPLORER");
			break;
		case "pragmatic":
			SocialManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PRAGMATIC");
			break;
		default:
			Debug.LogWarning("There is no this type of achievement");
			break;
		}
	}

	/// <summary>
	/// Each call creates another "AdsDebug" object with its own debug GUI.
	/// </summary>
	private void adsDebug(string args)
	{
		GameObject adsDebug = new GameObject("AdsDebug");
		adsDebug.AddComponent<AdsDebugGUI>();
	}

	/// <summary>
	/// When an ad manager exists it shows a rewarded video and ignores the result. Without one, it
	/// only creates a minimal manager, and no ad is shown in that call.
	/// </summary>
	private void showRewardVideo(string args)
	{
		if ( AdvertisementManager.Instance != null )
		{
			AdvertisementManager.Instance.ShowRewardedVideo( ( success ) =>
			{
			} );
		}
		else
		{
			AdsDebugGUI.CreateMinimalAdsManager ();
		}
	}

	private void showInterstitialVideo(string args)
	{
		if ( AdvertisementManager.Instance != null )
		{
			AdvertisementManager.Instance.ShowInterstitial( ( success ) =>
			{
			} );
		}
		else
		{
			AdsDebugGUI.CreateMinimalAdsManager ();
		}
	}

	/// <summary>
	/// Stores the literal "REAL" as the test device id for AdvertisementManager.
	/// </summary>
	private void setRealAds(string args)
	{
		AdvertisementManager.TestDeviceId = "REAL";
	}

	private void TurnOnStoreButtonsOnMenu()
	{
		PlayerPanelHandler panel = FindObjectOfType<PlayerPanelHandler>();
		if( panel != null )
		{
			panel.TurnOnDebugStoreButtons();
		}
	}

	/// <summary>
	/// Turns on the fade overlay, when a FadeManager exists, before asking ShopManager to restore
	/// each listed product id in order.
	/// </summary>
	private void FakeRestorCmd()
	{
		List<string> pIDList = new List<string> () { "com.fennoren.outerpioneer.wel_off_1", "com.fennoren.outerpioneer.ext_off_1" };

		if (FadeManager.Instance)
		{
			FadeManager.Instance.Fade.SetActive(true);
		}

		for (int i=0; i<pIDList.Count; i++)
		{
			ShopManager.Instance.RestorePurchase(pIDList[i]);
		}
	}

	public void RepeatAutoRestoreCmd()
	{
		Utils.repeatAutoRestore ();
	}

	/// <summary>
	/// Needs a ShopSpecialOfferTileHandler in the scene; with none, FindObjectOfType returns null
	/// and the call throws.
	/// </summary>
	private void ChangeOfferCmd()
	{
		ShopSpecialOfferTileHandler shopOffer = FindObjectOfType<ShopSpecialOfferTileHandler>();
		shopOffer.ChangeDisplayedOffer(true);
	}

	/// <summary>
	/// Needs a MenuStateManager in the scene; only the popup reference itself is checked for null.
	/// </summary>
	private void ShowWelcOfferCmd()
	{
		GameObject welcOffer = FindObjectOfType<MenuStateManager>().WelcomeOfferPopup;
		if( welcOffer != null)
		{
			welcOffer.SetActive(true);
		}
	}

	private void openBaseBuilding()
	{
		TransitionManager.Instance.transitionTo( "BaseBuilding" );
	}

	/// <summary>
	/// The parsed value is written directly. A missing or bad argument gives 0, which pauses
	/// time-scaled updates, and "1" restores normal speed.
	/// </summary>
	private void setTimeScale( string args )
	{
		float newTimeScale = getFloatFromArgs(args);
		Time.timeScale = newTimeScale;
	}

	/// <summary>
	/// Invoke looks the method up by its name string after 3 seconds, so renaming nativePopup1 or
	/// nativePopup2 stops the popup silently. The delay is skipped if this component is disabled or
	/// destroyed before it fires.
	/// </summary>
	private void delayedNativePopup1()
	{
		Invoke("nativePopup1", 3);
	}

	private void delayedNativePopup2()
	{
		Invoke("nativePopup2", 3);
	}

	private void nativePopup1()
	{
		MNPopup nativePopup = new MNPopup("Test Title", "Lorem ipsum test message");
		nativePopup.AddAction("Ok", delegate() { });
		nativePopup.AddDismissListener(delegate() { });
		nativePopup.Show();
	}

	/// <summary>
	/// Same popup as nativePopup1 but with two actions; both handlers are empty.
	/// </summary>
	private void nativePopup2()
	{
		MNPopup nativePopup = new MNPopup("Test Title", "Lorem ipsum test message");
		nativePopup.AddAction("Yes", delegate() { });
		nativePopup.AddAction("No", delegate() { });
		nativePopup.AddDismissListener(delegate() { });
		nativePopup.Show();
	}

	/// <summary>
	/// Sets spawnPercent to 1 before trying to spawn, and it stays 1 afterwards; this assumes a
	/// GoblinSpawner sits on the same object as the LevelController.
	/// </summary>
	private void spawnGoblin()
	{
		if( LevelController.Instance )
		{
			GoblinSpawner gobSpawner = LevelController.Instance.GetComponent<GoblinSpawner>();
			gobSpawner.spawnPercent = 1;
			gobSpawner.TryToSpawnGoblin(0);
		}
	}

	/// <summary>
	/// The argument is appended to Application.dataPath with no separator added, so it should start
	/// with one, for example "/sub". A missing directory makes GetFiles throw.
	/// </summary>
	private void dirCmd( string args )
	{
		string root = Application.dataPath + args;
		foreach (string dir in System.IO.Directory.GetFiles(root))
		{ 
		}
	}

	/// <summary>
	/// Sets up the horde session with the parsed number before loading the "Game" scene, so the
	/// scene starts with that session already in place.
	/// </summary>
	private void hordeCmd( string args )
	{
		GameData.Instance.setHordeSession( null, getIntFromArgs( args ) );
		TransitionManager.Instance.transitionTo( "Game" );
	}
}
