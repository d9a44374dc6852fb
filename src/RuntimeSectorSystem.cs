/*
 * Builds and runs one star system on the galaxy map. Start creates a collapsed ring, an expanded
 * ring with a corona and two models per planet (low-poly and high-poly), the star, a dotted link
 * to the next system and a lock marker, then moves the system's content under ZoomPivot. Update
 * applies ExpandedState changes only for unlocked systems. While this system is the current
 * selection, it eases ZoomPivot toward the camera in sector view. Sector3DHandler sets
 * ExpandedState, calls SetHidden and swaps the planet models, and GalaxyManager supplies the
 * current indices, the view type and the unlock and completion state.
 */
using EmeraldAI;
using EmeraldAI.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RuntimeSectorSystem : MonoBehaviour, IGalaxyObject, IHideable, IZoomable
{
	[TooltipAttribute("System configuration (assigned automatically in runtime by generator)")]
	public SectorSystemInfo Info;
	[TooltipAttribute("Parent sector (assigned automatically in runtime by generator)")]
	public RuntimeSector ParentSector;
	[TooltipAttribute("Expands or collapses the view of system")]
	public bool ExpandedState = false;

	[TooltipAttribute("Scale multiplier of the system rings and planets")]
	public float Scale = 1.0f;
	[TooltipAttribute("Thickness multiplier of the rings")]
	public float ThicknessMultiplier = 1.0f;

	/// <summary>
	/// Last ExpandedState that TriggerExpandOrCollapse applied; Update compares against it to catch
	/// changes made from outside.
	/// </summary>
	private bool prevExpanded = false;

	[TooltipAttribute("Collapsed object reference (assigned automatically in runtime by generator)")]
	public GameObject CollapsedStateObject;
	[TooltipAttribute("Expanded object reference (assigned automatically in runtime by generator)")]
	public GameObject ExpandedStateObject;
	public GameObject LockerInstance;

	private GameObject bossIndicator;
	private GameObject completeSystemIndicator;

	public Transform ZoomPivot;
	private bool zoomedInView = false;
	/// <summary>
	/// World position that ZoomPivot eases toward in sector view: the system itself, or 80 units
	/// toward the camera while zoomed in.
	/// </summary>
	private Vector3 zoomPivotTarget;

	/// <summary>
	/// CreateExpandedStateObject adds one entry per planet to each of these three lists, so index i
	/// means the same planet in all of them, and Sector3DHandler relies on that.
	/// </summary>
	public List<GameObject> LowPolyPlanets = new List<GameObject>();
	public List<GameObject> HighPolyPlanets = new List<GameObject>();
	public List<RuntimePlanet> RuntimePlanets = new List<RuntimePlanet>();

	/// <summary>
	/// Target scale and height for the boss indicator; Update raises them to 4.5 and 7.2 while
	/// zoomed in and restores the base values on leaving.
	/// </summary>
	private float zoomInViewBossIndicatorScale = baseBossIndicatorScale;
	private float bossTargetVerticalOffset = baseBossVerticalOffset;
	/// <summary>
	/// Static, so all system instances share one mesh, loaded in Start only while it is still null.
	/// </summary>
	private static Mesh coronaMesh;
	private GameObject corona;
	private DottedLink link;
	private bool linkShouldBeVisible;
	private const float baseBossIndicatorScale = 5f;
	private const float baseBossVerticalOffset = 6f;
	private const float completeFlagIndicatorOffeset = -2f;
	private float completeTargetVerticalOffset = completeFlagIndicatorOffeset;

	public bool ShouldLockerBeVisible { get; private set; }
	public Vector3 ZoomCenter
	{
		get
		{
			return transform.position;
		}
	}

	public float ZoomDistance
	{
		get
		{
			return 0;
		}
	}

	public IGalaxyObject ParentGalaxyObject
	{
		get
		{
			return ParentSector;
		}
	}
	public int SectorIndex { get; set; }
	/// <summary>
	/// Derived from this system's place in the parent sector's Systems list, so it needs
	/// ParentSector and is -1 if this system is missing from that list.
	/// </summary>
	public int SystemIndex { get { return ParentSector.Systems.IndexOf(this); } }
	public int PlanetIndex { get { return -1; } }
	public int AbsoluteSystemIndex { get; set; }

	public float XeldarAnimationIndicatorTargetScale;
	public float XeldarAnimationIndicatorCurrentScale;

	public GameObject BossIndicator
	{
		get
		{
			return bossIndicator;
		}
		// Destroys the previous indicator, then parents the new one under ZoomPivot so it follows
		// the zoom, at the current target height but the base scale; Update eases both from there.
		// The corona is shown only while an indicator is set.
		set
		{
			Destroy(bossIndicator);
			bossIndicator = value;
			if (bossIndicator != null)
			{
				bossIndicator.transform.SetParent(ZoomPivot);
				bossIndicator.transform.localPosition = new Vector3(0, bossTargetVerticalOffset, 0);
				bossIndicator.transform.localScale = Vector3.one * baseBossIndicatorScale;
			}
			if (corona != null)
			{
				corona.SetActive(value != null);
			}
		}
	}
	public GameObject CompleteSystemIndicator
	{
		get
		{
			return completeSystemIndicator;
		}
		set
		{
			if (completeSystemIndicator != null)
			{
				Destroy(completeSystemIndicator);
			}
			completeSystemIndicator = value;
			if (completeSystemIndicator != null)
			{
				completeSystemIndicator.transform.SetParent(ZoomPivot);
				completeSystemIndicator.transform.localPosition = new Vector3(0, completeTargetVerticalOffset, 0);
			}
		}
	}

	/// <summary>
	/// Creates the pivot before Start runs; Start calls CreateZoomPivot again, which reuses this
	/// pivot and only re-centres it.
	/// </summary>
	void Awake()
	{
		CreateZoomPivot();
	}

	private void Start()
	{
		if (coronaMesh == null)
		{
			coronaMesh = Resources.Load<Mesh>("Models/taper");
		}

		CreateZoomPivot();

		CollapsedStateObject = CreateCollapsedStateObject();
		ExpandedStateObject = CreateExpandedStateObject();

		if (Info.Planets.Count == 0)
		{
			CollapsedStateObject.SetActive(false);
		}

		var star = Instantiate(Info.SystemStarPrefab, transform);
		star.transform.localPosition = Vector3.zero;

		TriggerExpandOrCollapse();

		// Reparents the star and any other direct children onto ZoomPivot so they move with its
		// eased position; the rings and planet holders already sit under it.
		for (var c = 0; c < transform.childCount; c++)
		{
			transform.GetChild(c).SetParent(ZoomPivot);
		}

		// The pivot is a root object until here. Attaching it now lets its zero local position in
		// non-sector views put it exactly on the system.
		ZoomPivot.SetParent(transform);

		link = new GameObject("SystemLink").AddComponent<DottedLink>();
		link.transform.SetParent(transform);
		link.transform.localPosition = Vector3.zero;

		// The link runs from this system's configured position to the next system's (SystemIndex +
		// 1) and is shown only once this system is completed.
		link.Begin = GameData.Instance.GalaxyConfigPrefab.GetSystemPositionWorldSpace(0, SectorIndex, SystemIndex);
		link.End = GameData.Instance.GalaxyConfigPrefab.GetSystemPositionWorldSpace(0, SectorIndex, SystemIndex + 1);

		linkShouldBeVisible = GalaxyManager.Instance.IsSystemCompleted(SystemIndex, SectorIndex);
		link.gameObject.SetActive(linkShouldBeVisible);

		UpdateProgressView();

		// The lock marker shows only while the system is locked; its billboards face the main
		// camera, and LateUpdate keeps moving it.
		LockerInstance = Instantiate(GalaxyManager.Instance.LockerPrefab, transform, false);
		ShouldLockerBeVisible = !GalaxyManager.Instance.IsSystemUnlocked(SystemIndex, SectorIndex);
		LockerInstance.gameObject.SetActive(ShouldLockerBeVisible);
		LockerInstance.GetComponents<Billboarder>().Concat(LockerInstance.GetComponentsInChildren<Billboarder>()).ToList().ForEach(x => x.CameraToUse = GalaxyManager.Instance.Sector3DHandler.MainCamera.GetComponent<Camera>());
		LockerInstance.transform.localScale *= 3.0f;
	}

	private void CreateZoomPivot()
	{
		if (ZoomPivot == null)
		{
			ZoomPivot = new GameObject("System Pivot").transform;
		}
		ZoomPivot.transform.position = transform.position;
		zoomPivotTarget = transform.position;
	}

	/// <summary>
	/// On every re-enable (for example when ZoomToSystem reactivates systems) this clears the
	/// zoomed-in flag and snaps back to the configured position. That position also becomes the
	/// restore position of the ScreenPin this object must carry.
	/// </summary>
	void OnEnable()
	{
		if (ParentSector != null)
		{
			zoomedInView = false;
			transform.position = GameData.Instance.GalaxyConfigPrefab.GetSystemPositionWorldSpace(0, SectorIndex, SystemIndex);
			GetComponent<ScreenPin>().PositionToRestore = transform.position;
			zoomPivotTarget = transform.position;
		}
	}

	/// <summary>
	/// Returns null without Info. Otherwise it builds a ring cylinder whose shader draws one ring
	/// per planet and a corona. For each planet it adds a rotating RuntimePlanet holder with a
	/// low-poly and a high-poly model, each tagged with a ScreenPin.
	/// </summary>
	private GameObject CreateExpandedStateObject()
	{
		if (Info == null)
		{
			return null;
		}

		var cilinder = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
		cilinder.name = "Expanded";
		cilinder.transform.SetParent(ZoomPivot);
		cilinder.transform.localPosition = Vector3.zero;
		cilinder.transform.localScale = Vector3.one * 34f;
		cilinder.transform.rotation = Quaternion.Euler(90, 0, 0);
		var mat = new Material(Shader.Find("Unlit/OrbitalEffect"));
		mat.SetInt("_RingCount", Info.Planets.Count);
		cilinder.GetComponent<MeshRenderer>().material = mat;

		var c = 0;

		corona = new GameObject("Corona");
		corona.transform.SetParent(cilinder.transform);
		// Scaled in the cylinder's space, so with the cylinder at 34 the corona comes to about 2.4
		// by 10.9 by 2.4 units.
		corona.transform.localScale = new Vector3(7.0f, 32.0f, 7.0f) * 0.01f;
		corona.transform.localPosition = Vector3.zero;
		var meshFilter = corona.AddComponent<MeshFilter>();
		meshFilter.mesh = coronaMesh;
		var material = new Material(Shader.Find("Unlit/SystemCorona"));
		var meshRenderer = corona.AddComponent<MeshRenderer>();
		meshRenderer.material = material;

		for (; c < Info.Planets.Count; c++)
		{
			var newpin = new GameObject("Planet").AddComponent<RuntimePlanet>();
			newpin.transform.SetParent(ZoomPivot.transform, false);
			newpin.ParentGalaxyObject = this;
			newpin.AbsoluteSystemIndex = AbsoluteSystemIndex;
			newpin.SectorIndex = SectorIndex;
			newpin.SystemIndex = SystemIndex;
			newpin.gameObject.AddComponent<CFX_AutoRotate>().rotation = new Vector3(0, 10, 0);
			RuntimePlanets.Add(newpin);

			var planet = Instantiate(GameData.Instance.GalaxyConfigPrefab.PlanetGenres.FirstOrDefault(x => x.PlanetType == Info.Planets[c].PlanetType).PlanetPrefab);
			planet.transform.SetParent(newpin.transform, false);

			// Both models of a planet share one random direction on the XZ plane, so they lie on
			// the same bearing from the star.
			var circle = UnityEngine.Random.insideUnitCircle.normalized;
			planet.transform.localPosition = new Vector3(circle.x, 0, circle.y) * Utils.ScaleValue(c, 0, Info.Planets.Count - 1, 7f, 12.3f);
			// Size shrinks as planets are added: with 4 planets, Scale 1 and a random factor of
			// 0.75, 1/4 * 0.8 * 0.75 = 0.15.
			planet.transform.localScale = Vector3.one / Info.Planets.Count * 0.2f * 4.0f * Scale * GalaxyManager.Random.Range(0.5f, 1f);
			LowPolyPlanets.Add(planet);

			var pin = planet.AddComponent<ScreenPin>();
			pin.PlanetIndex = c;
			pin.SectorIndex = SectorIndex;
			pin.SystemIndex = SystemIndex;
			pin.AbsoluteSystemIndex = GameData.Instance.GalaxyConfigPrefab.RelativeSystemToAbsolute(SectorIndex, SystemIndex);

			//High poly planets
			var planetGround = Instantiate(GameData.Instance.GalaxyConfigPrefab.PlanetGenres.FirstOrDefault(x => x.PlanetType == Info.Planets[c].PlanetType).HighPolyPrefab);
			planetGround.transform.SetParent(newpin.transform, false);
			// The high-poly copy sits c + 4 units out (4, 5, 6, ...) at twice the low-poly size,
			// e.g. 0.3 for the 0.15 above.
			planetGround.transform.localPosition = new Vector3(circle.x, 0, circle.y) * (c + 4);
			planetGround.transform.localScale = planet.transform.localScale * 2.0f;
			HighPolyPlanets.Add(planetGround);

			var pin1 = planetGround.gameObject.AddComponent<ScreenPin>();
			pin1.SectorIndex = SectorIndex;
			pin1.SystemIndex = SystemIndex;
			pin1.PlanetIndex = c;
			pin1.AbsoluteSystemIndex = GameData.Instance.GalaxyConfigPrefab.RelativeSystemToAbsolute(SectorIndex, SystemIndex);
			// Follows the high-poly size: 50 * 0.3 = 15 in that example.
			newpin.ZoomDistance = 50.0f * planetGround.transform.localScale.x;
			newpin.PlanetIndex = c;
			newpin.SystemIndex = SystemIndex;
		}

		cilinder.SetActive(false);
		return cilinder;
	}

	/// <summary>
	/// Single-ring marker at scale 30, tinted with the locked colour while the system is locked and
	/// with the completed colour otherwise.
	/// </summary>
	GameObject CreateCollapsedStateObject()
	{
		var cilinder = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
		cilinder.name = "Collapsed";
		cilinder.transform.SetParent(ZoomPivot);
		cilinder.transform.localPosition = Vector3.zero;
		cilinder.transform.localScale = Vector3.one * 30;
		cilinder.transform.rotation = Quaternion.Euler(90, 0, 0);
		var mat = new Material(Shader.Find("Unlit/OrbitalEffect"));
		mat.SetInt("_RingCount", 1);
		bool isLocked = !GalaxyManager.Instance.IsSystemUnlocked(SystemIndex, SectorIndex);
		mat.SetColor("_Color", isLocked ? GameData.Instance.GalaxyConfigPrefab.LockedSystemColor : GameData.Instance.GalaxyConfigPrefab.CompletedSystemColor);
		cilinder.GetComponent<MeshRenderer>().material = mat;
		return cilinder;
	}

	void Update()
	{
		if (ExpandedState != prevExpanded)
		{
			// A locked system cannot expand, so the request is undone by forcing the flag back to
			// false.
			if (GalaxyManager.Instance.IsSystemUnlocked(SystemIndex, SectorIndex))
			{
				TriggerExpandOrCollapse();
			}
			else
			{
				ExpandedState = false;
			}
		}

		// zoomedInView ensures the background coroutine starts only once per visit; it receives
		// the x part of the camera-to-system direction.
		if (GalaxyManager.Instance.GetCurrentSectorIndex() == SectorIndex && GalaxyManager.Instance.GetCurrentSystemIndex() == SystemIndex && !zoomedInView)
		{
			StartCoroutine(GalaxyMapBackgroundGenerator.Instance.MoveObstaclesOnGalaxyMapBackground((GalaxyManager.Instance.Sector3DHandler.MainCamera.transform.position - transform.position).normalized.x));
			zoomedInView = true;
		}
		else if (GalaxyManager.Instance.GetCurrentSectorIndex() != SectorIndex || GalaxyManager.Instance.GetCurrentSystemIndex() != SystemIndex)
		{
			// Leaving the selection resets the zoom target and the boss indicator's scale and
			// height to base, and the lerps below ease back to them.
			if (zoomedInView)
			{
				zoomedInView = false;
				zoomPivotTarget = transform.position;
				zoomInViewBossIndicatorScale = baseBossIndicatorScale;
				bossTargetVerticalOffset = baseBossVerticalOffset;
			}
		}

		if (zoomedInView)
		{
			Vector3 viewDirection = (GalaxyManager.Instance.Sector3DHandler.MainCamera.transform.position - transform.position).normalized;
			if (GalaxyManager.Instance.DisableSystemZooming)
			{
				zoomPivotTarget = transform.position;
			}
			else
			{
				zoomPivotTarget = transform.position + viewDirection * 80.0f;
			}
			
			zoomInViewBossIndicatorScale = baseBossIndicatorScale - 0.5f;
			bossTargetVerticalOffset = baseBossVerticalOffset + 1.2f;
		}

		if (GalaxyManager.Instance.GetCurrentViewType() == GalaxyManager.ViewType.SectorView)
		{
			// Each frame covers a fraction, Utils.UnscaledDeltaLerp * 0.3, of the remaining gap,
			// so the pivot and the indicator approach their targets gradually.
			ZoomPivot.transform.position = Vector3.Lerp(ZoomPivot.transform.position, zoomPivotTarget, Utils.UnscaledDeltaLerp * 0.3f);
			if (BossIndicator != null)
			{
				BossIndicator.transform.localScale = Vector3.Lerp(BossIndicator.transform.localScale, zoomInViewBossIndicatorScale * Vector3.one, Utils.UnscaledDeltaLerp * 0.3f);

				var pos = BossIndicator.transform.localPosition;
				pos.y = Mathf.Lerp(pos.y, bossTargetVerticalOffset, Utils.UnscaledDeltaLerp * 0.3f);
				BossIndicator.transform.localPosition = pos;

				corona.SetActive(true);
			}

			link.gameObject.SetActive(linkShouldBeVisible);
		}
		else
		{
			// Outside sector view the pivot sits exactly on the system and the corona and link
			// stay hidden.
			ZoomPivot.transform.localPosition = Vector3.zero;
			corona.SetActive(false);
			link.gameObject.SetActive(false);
		}

		if (!ExpandedState)
		{
			zoomPivotTarget = transform.position;
		}
	}

	void LateUpdate()
	{
		// Puts the lock marker 60 units from the camera on the line toward the pivot, so its
		// camera distance stays at 60 however far away the system is.
		if (LockerInstance.gameObject.activeInHierarchy)
		{
			var cameraTransform = GalaxyManager.Instance.Sector3DHandler.MainCamera.transform;
			var direction = (ZoomPivot.position - cameraTransform.position).normalized;
			LockerInstance.transform.position = cameraTransform.position + direction * 60;
		}
	}

	public void UpdateProgressView()
	{
		bool completed = Info.Planets.SelectMany(x => x.Levels).All(o => GameData.Instance.isLevelCompleted(o));
		if (completed && ExpandedStateObject != null && CollapsedStateObject != null)
		{
		}
	}

	void TriggerExpandOrCollapse()
	{
		prevExpanded = ExpandedState;
		if (ExpandedState)
		{
			Expand();
		}
		else
		{
			DelayedCollapse();
		}
	}

	void Expand()
	{
		ExpandedStateObject.SetActive(true);
		CollapsedStateObject.SetActive(false);
		RuntimePlanets.ForEach(x => x.gameObject.SetActive(true));
	}

	void DelayedCollapse()
	{
		if (!ExpandedState)
		{
			ExpandedStateObject.SetActive(false);
			CollapsedStateObject.SetActive(true);
			RuntimePlanets.ForEach(x => x.gameObject.SetActive(false));
		}
	}

	/// <summary>
	/// Only the boss indicator is toggled; IsHidden reports the stored flag.
	/// </summary>
	public void SetHidden(bool hide)
	{
		hiddenState = hide;

		if (bossIndicator != null)
		{
			bossIndicator.SetActive(!hide);
		}
	}

	bool hiddenState;
	public bool IsHidden
	{
		get
		{
			return hiddenState;
		}
	}
}
