/*
 * Fades the screen to black over transitionTime using unscaled time while lowering audio volume,
 * then swaps scenes through an additively loaded empty scene before fading back in. transitionTo
 * starts the work, and Transition_Coroutine chains into TransitionOut_Coroutine. activeScene
 * tracks the current scene by name between transitions. The one-shot
 * ActionsToPerformAfterNextSceneLoad event fires after the new scene is active.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

public class TransitionManager : MonoBehaviour {
	public const string SCENE_NAME="EmptyTransitionScene";
	public float transitionTime;
	private string nextScene;
	bool transitionInProgress;
	public Image fadeImage;
	Color color= Color.black;
	float transitionProgressTime;
	string activeScene=string.Empty;
	/// <summary>
	/// Holds the surviving GameObject rather than the component, so Instance looks the component up
	/// on each access.
	/// </summary>
	private static GameObject _instance=null;
	public event Action ActionsToPerformAfterNextSceneLoad;

	public static TransitionManager Instance {
		get {	if (_instance!=null) {		
				return _instance.GetComponent<TransitionManager>();	
			}	return null;	}
	}

	void Awake() {
		if (_instance == null) {	
			_instance=this.gameObject;
			DontDestroyOnLoad(this.gameObject);        
		}	
		else {	Destroy(this.gameObject);	}
	}
	void Start () {
		string name= SceneManager.GetActiveScene ().name;
		activeScene=name;
	}

	public bool isTransitioning() {
		return transitionInProgress;
	}

	IEnumerator Transition_Coroutine() {
		transitionInProgress=true;
		yield return null; 

		transitionProgressTime=0;
		fadeImage.gameObject.SetActive(true);
		color.a=0;
		while (transitionProgressTime < transitionTime) {
			transitionProgressTime += Time.unscaledDeltaTime;
			// Alpha rises linearly: with transitionTime 0.5, after 0.25 s alpha is 0.5 and volume
			// below is 0.5.
			color.a = transitionProgressTime / transitionTime;
			AudioListener.volume= Mathf.Abs(-1+color.a);
			fadeImage.color= color;
			yield return null;
		}

		//Loading of empty transition scene
		AsyncOperation transitionSceneOp;
		transitionSceneOp= SceneManager.LoadSceneAsync(SCENE_NAME,LoadSceneMode.Additive);
		// The empty scene stays loaded while the current scene unloads, so at least one scene is
		// always loaded.
		yield return transitionSceneOp; 

		//Unload current scene
		Scene currentScene= SceneManager.GetSceneByName(activeScene);
		if (currentScene.isLoaded) {
			AsyncOperation unloadOp= SceneManager.UnloadSceneAsync(currentScene);
			yield return unloadOp;
		}

		System.GC.Collect(); 
		Resources.UnloadUnusedAssets ();
		if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaClass systemClass = new AndroidJavaClass ("java.lang.System");
			systemClass.CallStatic("gc");
		}

		yield return null;

			AsyncOperation loadOp= SceneManager.LoadSceneAsync(nextScene,LoadSceneMode.Additive);
			yield return loadOp;
		// SetActiveScene needs a loaded scene, which the awaited loadOp ensures.
		SceneManager.SetActiveScene(SceneManager.GetSceneByName(nextScene));	
		activeScene=nextScene;

		//unloading of Transition scene
		transitionSceneOp= SceneManager.UnloadSceneAsync(SCENE_NAME);
		yield return transitionSceneOp; 

		transitionInProgress=false;
		color.a=1;
		transitionProgressTime=0;
		StartCoroutine(TransitionOut_Coroutine());

		yield return null;
		// Runs one frame after the fade-in starts, then clears the event so its subscribers run
		// only once.
		if (ActionsToPerformAfterNextSceneLoad!=null) {
			ActionsToPerformAfterNextSceneLoad();
			ActionsToPerformAfterNextSceneLoad=null;
		}
	}
	
	IEnumerator TransitionOut_Coroutine() {
		while (transitionProgressTime < transitionTime) {
			transitionProgressTime += Time.unscaledDeltaTime;
			var progressValue= transitionProgressTime / transitionTime;
			AudioListener.volume=progressValue;
			color.a =1- progressValue;
			fadeImage.color= color;
			yield return null;
		}
		fadeImage.gameObject.SetActive(false);
	}


	public void transitionTo(string scene) {
			// Requests made during a running transition are dropped, not queued.
			if (transitionInProgress) {
			return;
		}

		// Leaving gameplay for the main menu flags an interstitial and syncs the profile when
		// logged in; entering gameplay from the menu also syncs.
		if (activeScene=="Game" || activeScene=="BaseBuilding") {
			if (scene=="MainMenu") {
				BackFromGameplayInterstitial.RequestShow=true;
				if (SWIMManager.Instance!=null && FBManager.IsLoggedIn) {
					SWIMManager.Instance.SyncProfile();	
				}
			}
		}  
		if (scene=="Game" || scene=="BaseBuilding") {
			if (activeScene=="MainMenu") {
				if (SWIMManager.Instance!=null && FBManager.IsLoggedIn) {
					SWIMManager.Instance.SyncProfile();	
				}
			}
		}
		nextScene=scene;
		StartCoroutine(Transition_Coroutine());
	}
}
