/*
 * Builds a horizontal strip of progress elements, one per level of a sector system, and keeps a
 * boss reminder in sync as the strip scrolls. SetIndicatorForSystem flattens every planet's levels
 * into one ordered list, creates the elements and connectors, and hands the elements to the
 * HorizontalBrowser. When the browser activates an element, OnActivateElement maps its index back
 * through the same flattening to zoom the galaxy view. Each frame, Update compares element
 * positions with BossReminder to show or hide the elements and the reminder.
 */
using UnityEngine;
using System.Linq;

[RequireComponent(typeof(HorizontalBrowser))]  
public class PlanetProgressIndicator : ProgressIndicator, IInitializable 
{    
	[Tooltip("Element representing typical mission")]
	public ProgressIndicatorElement StandardElementPrefab;    
	[Tooltip("Element representing mission with boss")]
	public ProgressIndicatorElement BossElementPrefab;
	[Tooltip("Element representing mission with Xeldar")]
	public ProgressIndicatorElement UltraBossElementPrefab;	
	[Tooltip("Element representing connection between other types of elements")]
	public ProgressIndicatorElement ConnectorPrefab;
	
	[Tooltip("Drop here boss indicator line reference")]
	public Transform BossReminder; 

	[Tooltip("Set here color for completed levels")]
	public Color CompletedColor;

	/// <summary>
	/// Holds the most recently awakened instance, since Init assigns it.
	/// </summary>
	public static PlanetProgressIndicator Active { get; private set; }
	
	public bool IsIndicatingBossPlanet { get; private set; }

	private RuntimeSectorSystem indicatedSystem;
	private IBrowsableElement lastBossElement; 
	private IBrowsableElement[] elements;
	private bool isUltraBossIndication;

	public void Init() {
		Active = this;
		Browser = GetComponent<HorizontalBrowser>();
		Browser.OnActivateElement = OnActivateElement;
		Active = this;
	}

	void Awake()
	{
		Init();
	}
    
	/// <summary>
	/// levelIndex is a position in the flattened level list of the current system. For example,
	/// planets with levels [0,1,2] and [3,4] flatten to five entries, so index 3 zooms to level 3.
	/// The boss flag is updated even when the index is negative or out of range.
	/// </summary>
	protected override void OnActivateElement(int levelIndex, string customTag)
	{		
		if (levelIndex >= 0)
		{	
			GalaxyManager galaxyManager = GalaxyManager.Instance;
			
			if (galaxyManager.GetCurrentSystemInfo() != null)
			{				
				int[] levels = galaxyManager.GetCurrentSystemInfo().Planets.SelectMany(x => x.Levels).ToArray();
				
				if (levelIndex < levels.Length)
				{
					galaxyManager.ZoomToLevel(levels[levelIndex], GalaxyManager.AnimationType.Immediately);
				}
			}
		}
		
		IsIndicatingBossPlanet = customTag == "boss";
	}
	
	void Update()
	{
		// The reminder shows only while the last boss element's x plus 0.8 is right of the
		// reminder. Every element at or past that point is hidden, so the strip appears cut off at
		// the reminder.
		bool showBossReminder = lastBossElement != null;
		
		if (showBossReminder)
		{
			showBossReminder = ((MonoBehaviour)lastBossElement).GetComponent<RectTransform>().position.x + 0.8f > BossReminder.position.x;
			
			for (int i = 0; i < elements.Length; i++)
			{
				MonoBehaviour grapel = elements[i] as MonoBehaviour;
				grapel.gameObject.SetActive(grapel.transform.position.x + 0.8f < BossReminder.position.x);
			}
			
			// Child 0 is the standard boss marker and child 1 the ultra boss marker. Exactly one
			// is active, and it takes the boss element's color.
			BossReminder.transform.GetChild(isUltraBossIndication ? 1 : 0).gameObject.SetActive(true);
			BossReminder.transform.GetChild(isUltraBossIndication ? 0 : 1).gameObject.SetActive(false);
			
			ProgressIndicatorElement indicator = BossReminder.transform.GetChild(isUltraBossIndication ? 1 : 0).
													GetComponent<ProgressIndicatorElement>();
			indicator.Color = ((ProgressIndicatorElement)lastBossElement).Color;
			indicator.UpdateColors();
		}
		
		// With an AlphaAnimator the reminder fades in or out instead of being switched on and off.
		AlphaAnimator alphaAnimator = BossReminder.GetComponent<AlphaAnimator>();
		
		if (alphaAnimator != null)
		{
			alphaAnimator.TargetAlphaMultiplier = showBossReminder ? 1f : 0f;
			
			if (showBossReminder)
			{
				BossReminder.GetComponent<UnityEngine.UI.Image>().color = ((ProgressIndicatorElement)lastBossElement).Color;
			}
		}
		else
		{
			BossReminder.gameObject.SetActive(showBossReminder);
		}	
	}
	
	/// <summary>
	/// Resets to an empty array rather than null, so the loop in Update still runs safely if a boss
	/// element is later set.
	/// </summary>
	public override void Clear()
	{
		base.Clear();
		
		indicatedSystem = null;
		lastBossElement = null;
		elements = new IBrowsableElement[0];
		BossReminder.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Level n is browsable only if level n-1 is completed, and the first level always is. For
	/// example, completed, completed, open, open gives browsable, browsable, browsable and
	/// blinking, then locked.
	/// </summary>
	public void SetIndicatorForSystem(RuntimeSectorSystem system)
	{		
		Clear();
		
		indicatedSystem = system;		
		
		var grapelsBrowsable = new System.Collections.Generic.List<IBrowsableElement>();
		IBrowsableElement activateElement = null;
        bool prevGrapelLevelCompleted = true;
		
		int[] levels = system.Info.Planets.SelectMany(x => x.Levels).ToArray();
		for (int index = 0; index < levels.Length; index++)
        {
			int levelNumber = levels[index];
			bool isBossLevel = GameData.Instance.isBossLevel(levelNumber);
			bool isLevelCompleted = GameData.Instance.isLevelCompleted(levelNumber);
			isUltraBossIndication = GameData.Instance.GalaxyConfigPrefab.IsMissionWithUltraBoss(levelNumber+1);
			
			ProgressIndicatorElement element;
			
			if (isBossLevel)
			{
				element = (ProgressIndicatorElement)Instantiate(isUltraBossIndication ? UltraBossElementPrefab : BossElementPrefab);
				element.CustomTag = "boss"; // this tag is used by PlanetProgressIndicator
				
				// A boss element starts red. Its enabled color is green when completed, but a
				// completed level then gets CompletedColor below.
				element.DisabledColor = element.Color = Color.red;
				element.EnabledColor = isLevelCompleted ? GalaxyManager.BossGreenColor : GalaxyManager.BossRedColor;
				
				lastBossElement = element;
			}
			else
			{
				element = (ProgressIndicatorElement)Instantiate(StandardElementPrefab);
			}			
			
			if (isLevelCompleted)
			{
				element.EnabledColor = CompletedColor;
			}
			
			if (prevGrapelLevelCompleted)
			{
				element.SetBrowsable(true);
				
				if (!isLevelCompleted)
				{
					element.Blink();
				}
			}
			else
			{
				element.SetBrowsable(false);
			}
			
			// Only a browsable element is chosen. If none matches, activateElement stays null when
			// passed to the browser.
			if (element.IsBrowsable() && index == GalaxyManager.Instance.GetCurrentPlanetIndex())
			{
				activateElement = element;
			}
			
			element.SetLabel((levelNumber + 1).ToString());		
			prevGrapelLevelCompleted = isLevelCompleted;	
			element.ParentIndicator = this;			
			element.transform.SetParent(ContentPanel, false);
			
			CurrentElements.Add(element);
			grapelsBrowsable.Add(element);
            
            // Each pair of neighboring levels gets one connector, so n levels yield n-1.
            // Connectors are kept out of CurrentElements and the browsable list.
            if (index < levels.Length-1)
            {
				ProgressIndicatorElement connector = (ProgressIndicatorElement)Instantiate(ConnectorPrefab);
				connector.ParentIndicator = this;
				connector.transform.SetParent(ContentPanel, false);
            }
        }

		// Set to browse clicks
		Browser.SetBrowsableElements(grapelsBrowsable.ToArray());
		Browser.ActivateElement(activateElement);
		
		// Set to object
		elements = grapelsBrowsable.ToArray();
	}		
}
