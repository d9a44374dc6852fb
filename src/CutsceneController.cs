/*
 * Singleton that decides in Awake whether to play the level-2 cutscene, instantiating the first
 * prefab in cutscenesPath as its child. If one is playing, Start hides objectsToHide, remembering
 * each object's active state, and shows the cutscene panel and letterbox stripes. startGame later
 * restores those states, activates the player beacon and tweens the stripes away.
 */
using UnityEngine;
using UnityEngine.UI;

public class CutsceneController : MonoBehaviour {
	public string[] cutscenesPath;
	private GameObject cutscene;
	
	public CameraFollow cameraScript;
	public GameObject cutscenePanel;
	
	public Text debugTimeText;
	
	public GameObject topStripe;
	public GameObject bottomStripe;

	public GameObject[] objectsToHide;
	public GameObject playerBeacon;

	Vector3 originalPos;
	private bool _cutscenePlaying = false;
	private bool[] _objectsToHideActiveState;

	// singleton
	private static CutsceneController _instance;
	public static CutsceneController Instance
	{
	 get {
		 if(_instance == null)
		 {
			 _instance = GameObject.FindObjectOfType<CutsceneController>();
		 }
		 return _instance;
		}
	}
	
	void Awake()
	{
		// Either condition plays the cutscene; both need cutscenesPath[0] to exist.
		if ((GameData.Instance.getSessionLevel() == 2 && GameData.Instance.tutorialDailyRewardsCompleted == false //when the daily reward completion panel is not active
            || GameData.Instance.shouldShowCutscene() && GameData.Instance.getSessionLevel() == 2) && cutscenesPath.Length > 0) //cutscene is not completed & level 2 & and exist
        {

            // Placed at the origin as a child of this controller; initCutscene only sets the
            // playing flag that Start checks.
            cutscene = GameObject.Instantiate(Resources.Load(cutscenesPath[0]),
                Vector3.zero, Quaternion.Euler(Vector3.zero), transform) as GameObject;
            cutscene.SetActive(true);
            initCutscene();
		}
	}
	
	// Use this for initialization
	void Start () {
		if(_cutscenePlaying)
		{
            // startGame reads this array back, so it has to run after Start; its early return
            // covers the case where no cutscene was started.
            _objectsToHideActiveState = new bool[objectsToHide.Length];
            for (int i = 0; i < objectsToHide.Length; i++)
            {
                _objectsToHideActiveState[i] = objectsToHide[i].activeSelf;
                objectsToHide[i].SetActive(false);
            }

			cutscenePanel.SetActive(true);
			showStripeBars(true);
		}
	}
	
	
	
	/// <summary>
	/// Tween callback where t runs from 0 (hidden) to 1 (shown); e.g. at t 0.5 the top stripe sits
	/// at y 0 with alpha 0.5, and at t 1 the top sits at −45 and the bottom at 45. At t 0 both
	/// stripes are deactivated.
	/// </summary>
	void showStripeBarsTween(float t)
	{
		// move stripes
		topStripe.SetActive(t>0);
		topStripe.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 90*(1-t) - 45);
		topStripe.GetComponent<Image>().color = new Color(0, 0, 0, t);
		
		bottomStripe.SetActive(t>0);
		bottomStripe.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -90*(1-t) + 45);
		bottomStripe.GetComponent<Image>().color = new Color(0, 0, 0, t);
	}
	
	public void showStripeBars(bool skipShowingTransition = false)
	{
		// Stopping any running tween first keeps a show and a hide tween from both driving the
		// stripes.
		iTween.Stop(gameObject);
		// When skipped, the tween runs from 1 to 1, keeping the stripes fully shown throughout.
		iTween.ValueTo(gameObject, iTween.Hash("from", skipShowingTransition?1f:0f, "to", 1f, "time", 0.5f, "onupdate", "showStripeBarsTween"));
	}
	
	public void hideStripeBars(bool skipHidingTransition = false)
	{
		iTween.Stop(gameObject);
		// When skipped, the tween runs from 0 to 0, hiding the stripes at once.
		iTween.ValueTo(gameObject, iTween.Hash("from", skipHidingTransition?0f:1f, "to", 0f, "time", 0.5f, "onupdate", "showStripeBarsTween"));
	}
	

	public void initCutscene()
	{
		_cutscenePlaying = true;
	}

    public bool isCutScenPlaying()
    {
        return _cutscenePlaying;
    }
	
	public void startGame()
	{
		// Runs once per cutscene; later calls return immediately.
		if(!_cutscenePlaying) return;
		_cutscenePlaying = false;
		playerBeacon.SetActive(true);
		
		hideStripeBars();
        for (int i = 0; i < objectsToHide.Length; i++)
        {
            objectsToHide[i].SetActive(_objectsToHideActiveState[i]);
        }
    }
    
    public void setCameraTarget(Vector3 position)
    {
    	cameraScript.setLookAtPosition(position);
    }
    
    public void setCameraZoom(float zoom)
    {
    	cameraScript.setCameraZoom(zoom);
    }
}
