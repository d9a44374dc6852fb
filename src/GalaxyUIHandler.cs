/*
 * Runs the galaxy map's screen-space UI: it switches the button and panel layout between sector
 * view and system view, turns horizontal drags into a camera offset and into stepping between
 * systems, and turns clicks into raycasts that pick a system. The fog-of-war overlay and its
 * looping sound follow the screen position of a cached target system each frame. Screen-fade
 * transitions (zoom in, zoom out, jump to the next planet to play) set the static IsUILocked flag,
 * and the fade callback or a three-second real-time coroutine clears it. Drag, click and play
 * input are dropped while that lock is set or an ultra boss animation is playing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GalaxyUIHandler : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerClickHandler
{
    public Camera Camera3D;
    
    [Header("Script References")]
    [Tooltip("Assign text UI representing sector name")]
    public Text SectorNameText;
    [Tooltip("Assign text UI representing system name")]
    public Text SystemNameText;
	[Tooltip("Assign here zoom button gameobject, which leads to system view")]
    public GameObject ZoomButton;
	[Tooltip("Assign here play button gameobject, which leads to gameplay")]
    public GameObject PlayButton;
	[Tooltip("Assign here back button gameobject, which leads back to sector view")]
    public GameObject BackButton;
	[Tooltip("Assign here planet button gameobject, which leads back to current level to play view")]
    public GameObject PlanetButton;
	[Tooltip("Assign here secotr information object")]
    public GameObject SectorInformation;
	[Tooltip("Assign here planet information object")]
    public GameObject PlanetInformation;
	[Tooltip("Assign here planet name UI text")]
    public Text PlanetNameText;
	[Tooltip("Assign here planet score text object")]
    public Text PlanetScoreText;

    [Tooltip("Assign here screen fade script on scene object")]
    public FadeInOut ScreenFade;

    [Tooltip("Assign here popup telling about not enough stars to compete with Ultra Boss")]
    public GameObject NeedMoreStarsPopup;

	[Tooltip("Assign here Multiplayer mission Panel gameobject")]
	public GameObject MultiplayerMissionPanel;

	/// <summary>
	/// Swipe tuning values are percentages, and each use multiplies them by 0.01. They are static,
	/// so swipeMod changes them for every instance and they keep their values across scene loads.
	/// </summary>
	private static float initialSwipeSensitivity = 200;	//Default value 200%
	private static float swipeSensitivity = 100;		//Default value 100%
	private static float swipeThreshold = 200;			//Default value 200%
	private static float swipeRelease = 1;				//Default value 1%

	public PlanetProgressIndicator PlanetProgressIndicator;
	public SectorProgressIndicator SectorProgressIndicator;
    public BossStarConditionsPanelHandler bossPanel;
    public UltraBossRewardsPanelHandler UltraBossPanel;
    public CheckInternetConnection checkInternetConnection;

    [Tooltip("Put here a gameObject that holds rawImage of planets")]
    public RawImage planetsRawImage;

    /// <summary>
    /// Seconds left during which clicks are ignored. OnDrag sets it to 0.2 and Update counts it
    /// down with unscaled time, so a click that ends a drag does not also select a system.
    /// </summary>
    float dragSecurity = 0f;
    /// <summary>
    /// Set after a swipe has moved the selection and cleared again later in the same OnDrag call.
    /// It also makes OnPointerClick bail out.
    /// </summary>
    bool dragIgnore = false;
    Vector3 lastSectorPosition;
    /// <summary>
    /// The completed-system indicator hidden by ZoomIntoPlanet(int). ZoomOutOfSystem shows it again
    /// and then forgets it.
    /// </summary>
    GameObject unactiveCompleteSystemIndicator;

    /// <summary>
    /// Static, so one lock is shared by every instance and by every fade-driven transition.
    /// </summary>
    public static bool IsUILocked;

	public Image FogOfWarImage;
	FOWController fowController;
		
	/// <summary>
	/// Sum of scaled horizontal drag since the drag began. It drives both the camera offset and the
	/// swipe threshold test.
	/// </summary>
	float accumulatedHorizontalDrag = 0.0f;

	/// <summary>
	/// Cached once found. FindFirstLockedSystem keeps querying while it is null.
	/// </summary>
	Transform firstLockedSystem = null;

    Canvas rootCanvas;
    RectTransform rectTransform;

    AudioSource FogOfWarAudioSource;

    float FogOfWarTargetVolume = 0;

	private void Awake()
	{
		// Gives this Image its own material instance, so the offset and color that FOWController
		// sets do not change the shared material asset used by other UI.
		FogOfWarImage.material = new Material(FogOfWarImage.material);	
		fowController = FogOfWarImage.GetComponent<FOWController>();
	}

	// Use this for initialization
	void Start()
	{
		PlanetInformation.SetActive(false);
		SectorInformation.SetActive(true);

        SectorProgressIndicator.gameObject.SetActive(true);

        Utils.Initialize(gameObject);
	}

	/// <summary>
	/// Finds the lowest-indexed sector not yet completed, gathers its systems, orders them by
	/// AbsoluteSystemIndex and keeps the last one, which is the highest-indexed system of that
	/// sector. Take(1) limits the SelectMany to one sector. If every sector is completed the result
	/// is null, nothing is cached, and the query runs again on the next call.
	/// </summary>
	private void FindFirstLockedSystem()
	{
		if(firstLockedSystem == null)
		{
			GalaxyManager galaxyManager = GalaxyManager.Instance;


			RuntimeSectorSystem result =
			galaxyManager.Sector3DHandler.AllCreatedSectors
				.OrderBy(x => x.SectorIndex)
				.Where(x => !galaxyManager.IsSectorCompleted(x.SectorIndex))
				.Take(1)
				.SelectMany(x => x.Systems)
				.OrderBy(x => x.AbsoluteSystemIndex)
				.LastOrDefault();

			if(result != null)
			{
				firstLockedSystem = result.transform;
			}
		}
	}

	/// <summary>
	/// Overwrites the four static swipe percentages. An empty or null argument picks random values:
	/// the first three from 1 to 499 and the release from 0 to 99, because the int overload of
	/// Random.Range excludes its maximum. Otherwise the argument is split on spaces and parsed as
	/// integers, and it must hold at least four numbers because indices 0 to 3 are read.
	/// </summary>
	private void swipeMod(string args)
	{
		int[] values = {0, 0, 0, 0};

		if(string.IsNullOrEmpty(args))
		{
			values[0] = Random.Range(1, 500);
			values[1] = Random.Range(1, 500);
			values[2] = Random.Range(1, 500);
			values[3] = Random.Range(0, 100);
		}
		else
		{
			values = args.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries).Select(x => System.Convert.ToInt32(x)).ToArray();
		}

		initialSwipeSensitivity = values[0];
		swipeSensitivity = values[1];
		swipeThreshold = values[2];
		swipeRelease = values[3];
	}
    void OnEnable()
    {
        //temp for galaxy map script at first launch
        TopBarHandler infoBar = Object.FindObjectOfType<TopBarHandler>();
        if (infoBar != null)
        {
            infoBar.UpdateFacebookHint(true);
        }
    }
    void OnDisable()
    {
        //cleanup after galaxy map
        TopBarHandler infoBar = Object.FindObjectOfType<TopBarHandler>();
        if (infoBar != null)
        {
            infoBar.UpdateFacebookHint(false);
        }
    }
    /// <summary>
    /// Records the world position of the next system to play in lastSectorPosition. The same out
    /// variable receives both the planet and the level index, so only sector and system are used.
    /// </summary>
    void UpdateLastSystemPosition()
    {
        int sectorIndex, systemIndex, planetIndex;
        GalaxyManager.Instance.GetNextObjectIndicesToPlay(out sectorIndex, out systemIndex, out planetIndex, out planetIndex);
        lastSectorPosition = GameData.Instance.GalaxyConfigPrefab.GetSystemPositionWorldSpace(0, sectorIndex, systemIndex);
    }

	// Update is called once per frame
	void Update()
	{
        // -1 is a sentinel meaning no fog target this frame. UpdateFow returns it outside sector
        // view or while no locked system is known.
        float targetOpenness = -1;
	    targetOpenness = UpdateFow();

        if (dragSecurity >= 0)
            dragSecurity -= Time.unscaledDeltaTime;

		// Runs every frame because the search repeats until a target system exists.
		FindFirstLockedSystem();

        // The AudioSource is fetched lazily. The frame that fetches it does no volume work.
        if (FogOfWarAudioSource == null)
            FogOfWarAudioSource = FogOfWarImage.gameObject.GetComponent<AudioSource>();
        else
        {
            // With no fog target, the loop stops. A fresh start begins at volume 0, so it fades in
            // instead of popping.
            if (targetOpenness == -1)
            {
                if (FogOfWarAudioSource.isPlaying)
                    FogOfWarAudioSource.Stop();
            }
            else
            {
                if (!FogOfWarAudioSource.isPlaying)
                {
                    FogOfWarAudioSource.volume = 0f;
                    FogOfWarAudioSource.Play();
                }

                // The openness can go up to 2 and is clamped to a volume between 0 and 1.
                FogOfWarTargetVolume = Mathf.Clamp01(targetOpenness);

                // Eases the volume toward the target by the gap times deltaTime each frame.
                // Example: target 1, volume 0 and deltaTime 0.02 give 0.02 on the first frame,
                // then smaller steps. When fading down, anything below 0.01 snaps to 0, because
                // the proportional step would only approach zero and never reach it.
                if (FogOfWarAudioSource.volume != FogOfWarTargetVolume)
                {
                    float diff = FogOfWarTargetVolume - FogOfWarAudioSource.volume;
                    FogOfWarAudioSource.volume += diff * Time.deltaTime;

                    if(diff < 0 && FogOfWarAudioSource.volume < 0.01)
                        FogOfWarAudioSource.volume = 0;
                }
            }
        }
	}

	/// <summary>
	/// Converts the locked system's world position to pixel coordinates in this RectTransform,
	/// using the 3D camera and the root canvas camera. The x coordinate is rescaled with the ranges
	/// 0 to Screen.width and 2 to 0 to get the fog offset. The color and offset are written to the
	/// fog controller every call, including the -1 sentinel.
	/// </summary>
	public float UpdateFow()
	{
		float targetOpenness = -1;
		if (GalaxyManager.Instance != null && 
			GalaxyManager.Instance.GetCurrentViewType() == GalaxyManager.ViewType.SectorView && 
			firstLockedSystem != null) 
		{
            // Both references are cached on first use in sector view.
            if (rectTransform == null)
                rectTransform = GetComponent<RectTransform>();

            if (rootCanvas == null)
                rootCanvas = rectTransform.root.GetComponent<Canvas>();

		    Vector2 pos = firstLockedSystem.WorldPositionToScreenPixels(Camera3D, rootCanvas.worldCamera, rectTransform);

			targetOpenness = pos.x.ScaleValue(0, Screen.width, 2, 0);
		}

		fowController.Color = GalaxyMapBackgroundGenerator.Instance.GetBackgroundColor();
		fowController.Offset = targetOpenness;

	    return targetOpenness;
	}
    /// <summary>
    /// Jumps without animation to the next sector, system and level to play, in that order. Each
    /// zoom step narrows within the selection made by the previous one. The level is passed as the
    /// level number worked out from the three indices.
    /// </summary>
    public void SetActualPlanet()
    {
        if (GalaxyManager.Instance != null)
        {
            int sectorIndex, systemIndex, planetIndex, levelIndex;
            GalaxyManager.Instance.GetNextObjectIndicesToPlay(
                out sectorIndex, out systemIndex, out planetIndex, out levelIndex);

            GalaxyManager.Instance.ZoomToSector(
                sectorIndex, GalaxyManager.AnimationType.Immediately);
            GalaxyManager.Instance.ZoomToSystem(
                systemIndex, GalaxyManager.AnimationType.Immediately);
			GalaxyManager.Instance.ZoomToLevel(
				GameData.Instance.GalaxyConfigPrefab.GetLevelNumber(sectorIndex, systemIndex, planetIndex),GalaxyManager.AnimationType.Immediately);
        }
    }
    /// <summary>
    /// Sets the lock before the fade starts. UnlockUI clears it after three real seconds even if
    /// the fade's second callback never runs.
    /// </summary>
    public void SetActualPlanetWithScreenFade()
    {
        if (IsUILocked)
        {
            return;
        }

        IsUILocked = true;
        StartCoroutine(UnlockUI(3));

        ScreenFade.Fade(0.5f, () =>
        {
            SetActualPlanet();
        }, () =>
        {
            IsUILocked = false;
        }, GalaxyManager.Instance);
    }

    /// <summary>
    /// Refreshes texts, the zoom button, both boss panels and the stars popup from GalaxyManager's
    /// current selection. The view setters call it after changing the layout.
    /// </summary>
    public void UpdateUIState()
    {
        UpdateUITexts();
        UpdateZoomButton();
        UpdateBossPanel();
        UpdateUltraBossPanel();
        UpdateUltraBossPopup();
    }

    void UpdateUltraBossPopup()
    {
        bool isLocked = GalaxyManager.Instance.IsSelectedPlanetUltraBossLocked();

        if (isLocked)
        {
            NeedMoreStarsPopup.SetActive(true);
        }
        else
        {
            NeedMoreStarsPopup.SetActive(false);
        }
    }

	/// <summary>
	/// The zoom button component is only enabled when the current system is unlocked. The
	/// GameObject stays visible either way.
	/// </summary>
	void UpdateZoomButton()
	{
		ZoomButton zoomButton = this.ZoomButton.GetComponent<ZoomButton>();

		if(zoomButton != null)
		{
			GalaxyManager galaxyManager = GalaxyManager.Instance;

			int systemIndex = galaxyManager.GetCurrentSystemIndex();
			int sectorIndex = galaxyManager.GetCurrentSectorIndex();
			bool systemUnlocked = GalaxyManager.Instance.IsSystemUnlocked(systemIndex, sectorIndex);

			zoomButton.enabled = systemUnlocked;
		}
	}

    /// <summary>
    /// Returns early at the first missing link in the GalaxyManager, sector handler, current sector
    /// and systems chain, and then leaves every text unchanged. The fog image is visible only
    /// outside system view.
    /// </summary>
    void UpdateUITexts()
    {
        if (GalaxyManager.Instance == null)
        {
            return;
        }

        if (GalaxyManager.Instance.Sector3DHandler == null)
        {
            return;
        }

        if (GalaxyManager.Instance.Sector3DHandler.CurrentSectorObject == null)
        {
            return;
        }

        if (GalaxyManager.Instance.Sector3DHandler.CurrentSectorObject.Systems == null)
        {
            return;
        }

        SectorSystemInfo systemConfig = GalaxyManager.Instance.GetCurrentSystemInfo();

        if (systemConfig != null)
        {
			SystemNameText.text = systemConfig.GetName(GalaxyManager.Instance.GetCurrentSectorIndex(), GalaxyManager.Instance.GetCurrentSystemIndex()).ToUpper();
        }

        SectorInfo sectorInfo = GameData.Instance.GalaxyConfigPrefab.GetSectorInfo(GalaxyManager.Instance.GetCurrentSectorIndex());
        if (sectorInfo != null)
        {
			SectorNameText.text = Localizer.text("SECTOR") + " " + sectorInfo.GetName(GalaxyManager.Instance.GetCurrentSectorIndex()).ToUpper();
        }

        PlanetInfo planetInfo = GalaxyManager.Instance.GetCurrentPlanetInfo();
        if (planetInfo != null)
        {
            PlanetNameText.text = (Localizer.Instance.getLocalizedText("MENU_PLANET") + " " + planetInfo.GetName(GalaxyManager.Instance.GetCurrentSectorIndex(), GalaxyManager.Instance.GetCurrentSystemIndex(), GalaxyManager.Instance.GetCurrentPlanetIndex())).ToUpper();
        }

		if(GalaxyManager.Instance.GetCurrentViewType() == GalaxyManager.ViewType.SystemView)
		{
			this.FogOfWarImage.gameObject.SetActive(false);
		}
		else
		{
			this.FogOfWarImage.gameObject.SetActive(true);
		}
    }

    /// <summary>
    /// In system view, for a boss mission, this panel shows only when mission number + 1 is not an
    /// ultra boss mission. UpdateUltraBossPanel uses the opposite condition, so at most one of the
    /// two panels is shown.
    /// </summary>
    void UpdateBossPanel()
    {
        int currentMissionNumber = GalaxyManager.Instance.GetCurrentLevelToPlay();
        if (GalaxyManager.Instance.GetCurrentViewType() != GalaxyManager.ViewType.SystemView || !GameData.Instance.isBossLevel(currentMissionNumber) || 
		    GameData.Instance.GalaxyConfigPrefab.IsMissionWithUltraBoss(currentMissionNumber + 1))
        {
            bossPanel.gameObject.SetActive(false);
        }
        else
        {
            bossPanel.updatePanel();
            bossPanel.gameObject.SetActive(true);
        }
    }

    void UpdateUltraBossPanel()
    {
        int currentMissionNumber = GalaxyManager.Instance.GetCurrentLevelToPlay();
        if (GalaxyManager.Instance.GetCurrentViewType() != GalaxyManager.ViewType.SystemView || !GameData.Instance.isBossLevel(currentMissionNumber) || 
		    !GameData.Instance.GalaxyConfigPrefab.IsMissionWithUltraBoss(currentMissionNumber + 1))
        {
            UltraBossPanel.gameObject.SetActive(false);
        }
        else
        {
            UltraBossPanel.gameObject.SetActive(true);
        }
    }
    #region Swipe system

    public void OnDrag(PointerEventData eventData)
	{
		// Don't allow drag, when other ui locked
		if (IsUILocked || UltraBossGaalxyController.RecentActive.IsUltraBossAnimationPlaying)
		{
			return;
		}

        // Any accepted drag movement opens the 0.2 s click-block window.
        dragSecurity = 0.2f;

		// Scales the pixel delta. With the default 200% sensitivity, each pixel adds 0.06 × 200 ×
		// 0.01 = 0.12 units.
		float drag = eventData.delta.x * 0.06f * initialSwipeSensitivity * 0.01f;
		accumulatedHorizontalDrag += drag;

		// Apply drag to camera logic token - shift swipe locally.
		CameraLogic logic = Camera3D.GetComponent<CameraLogic>();
		SectorViewLogicToken token = logic.GetToken<SectorViewLogicToken>();
		if(token != null)
		{
			// Shifts the camera locally by the whole accumulated drag. This happens in any view,
			// before the sector-view check.
			token.Offset = Vector3.left * accumulatedHorizontalDrag;
		}


		if(GalaxyManager.Instance != null && GalaxyManager.Instance.GetCurrentViewType() == GalaxyManager.ViewType.SectorView)
		{
			if(dragIgnore)
			{
				return;
			}

			int systemIndex = GalaxyManager.Instance.GetCurrentSystemIndex();
			int sectorIndex = GalaxyManager.Instance.GetCurrentSectorIndex();

			// Drag units per extra step. Example: Screen.width 1000 and 100% sensitivity give 1000
			// / 50 × 1 = 20.
			float pixelsInDrag = Screen.width / 50.0f * swipeSensitivity * 0.01f;
			float currentDrag = accumulatedHorizontalDrag;
			
			// The default 200% threshold means a drag past ±14 units, about 117 pixels at the
			// default sensitivity. A left drag of -15 with 20 units per step seeks 1 - (int)(-15 /
			// 20) = 1 system forward. A right drag of +15 seeks -1 - 0 = 1 back. After the seek,
			// the drag is multiplied by the release percentage, so the default 1% leaves 0.15.
			if(currentDrag < -7.0f * swipeThreshold * 0.01f)
			{
				GameData.Instance.GalaxyConfigPrefab.SeekIndices(sectorIndex, systemIndex, 1 - (int) (currentDrag / pixelsInDrag), out sectorIndex, out systemIndex);
				dragIgnore = true;
				accumulatedHorizontalDrag *= swipeRelease * 0.01f;
			}
			else if(currentDrag > 7.0f * swipeThreshold * 0.01f)
			{
				GameData.Instance.GalaxyConfigPrefab.SeekIndices(sectorIndex, systemIndex, -1 - (int) (currentDrag / pixelsInDrag), out sectorIndex, out systemIndex);
				dragIgnore = true;
				accumulatedHorizontalDrag *= swipeRelease * 0.01f;
			}

			GalaxyMapBackgroundGenerator.Instance.SetDirectionForTravelEffect(currentDrag);

			if(dragIgnore)
			{
				// Moves only when the preceding sector is completed. The index is clamped so it is
				// never below 0. SeekIndices has already replaced the indices, so the zoom targets
				// the new system.
				if(GalaxyManager.Instance.IsSectorCompleted(Mathf.Max(0, sectorIndex-1)))
				{
					GalaxyManager.Instance.ZoomToSector(sectorIndex, GalaxyManager.AnimationType.Immediately);
					GalaxyManager.Instance.ZoomToSystem(systemIndex, GalaxyManager.AnimationType.Immediately);
				}

				dragIgnore = false;
			}
		}
	}

	/// <summary>
	/// Every drag starts counting from zero.
	/// </summary>
	public void OnBeginDrag(PointerEventData eventData)
	{
		Vector2 pos = eventData.position;
		pos.y = Screen.height - pos.y;

		accumulatedHorizontalDrag = 0;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
        // There's no dragging during ultra boss anim - to prevent interactions.
        if (UltraBossGaalxyController.RecentActive.IsUltraBossAnimationPlaying)
        {
            return;
        }

		dragIgnore = false;
		accumulatedHorizontalDrag = 0;
		
		// Reset offset to zero
		CameraLogic logic = Camera3D.GetComponent<CameraLogic>();
		SectorViewLogicToken token = logic.GetToken<SectorViewLogicToken>();
		if(token != null)
		{
			// accumulatedHorizontalDrag was just set to 0, so this writes a zero offset and snaps
			// the camera back.
			token.Offset = Vector3.left * accumulatedHorizontalDrag;
		}
	}

	public void OnPointerClick(PointerEventData eventData)
    {
        // Don't allow UI to click, when other ui locked
        if (IsUILocked || UltraBossGaalxyController.RecentActive.IsUltraBossAnimationPlaying)
        {
            return;
        }
        // Swallows a click that arrives within 0.2 s of a drag movement.
        if(dragSecurity > 0f)
            return;

		if (GalaxyManager.Instance.GetCurrentViewType() == GalaxyManager.ViewType.SystemView)
		{
			return;
		}
        if (dragIgnore)
        {
            return;
        }

        // This is a workaround for ray not being cast from camera position - there are 4 quadrants
        // with 4 different camera positions; thats why you can only choose nearest to camera planet
        Ray ray = Camera3D.ScreenPointToRay(eventData.position);

        // Turns the pointer's position inside its screen quadrant into an offset between -0.35 and
        // 0.35 that tilts the ray. Example: width 1000 and x = 750 give 250 / 500 × 0.35 = 0.175
        // in the right half. At x = 250 the same remainder gives 0.175, and the left-half branch
        // turns it into -(0.35 - 0.175) = -0.175.
        float verticalOffset = (eventData.position.y % (Screen.height >> 1)) / (float)(Screen.height >> 1) * 0.35f;
        float horizontalOffset = (eventData.position.x % (Screen.width >> 1)) / (float)(Screen.width >> 1) * 0.35f;
        if (eventData.position.x <= Screen.width >> 1)
        {
            horizontalOffset = -(0.35f - horizontalOffset);
        }
        if (eventData.position.y < Screen.height >> 1)
        {
            verticalOffset = -(0.35f - verticalOffset);
        }

        // The new direction adds the offsets to the camera's forward x and y, and averages the
        // forward z with the original ray's z.
        ray.direction = new Vector3(Camera3D.transform.forward.x + horizontalOffset,
            Camera3D.transform.forward.y + verticalOffset, (Camera3D.transform.forward.z + ray.direction.z) / 2f);

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            // The hit collider is expected to sit under a RuntimeSectorSystem. The same
            // completed-previous-sector rule as in swiping decides whether to zoom.
            RuntimeSectorSystem data = hit.collider.GetComponentInParent<RuntimeSectorSystem>();

            int sectorIndex = data.SectorIndex;
            int systemIndex = data.SystemIndex;

            if (GalaxyManager.Instance.IsSectorCompleted(Mathf.Max(0, sectorIndex - 1)))
            {
                GalaxyManager.Instance.ZoomToSector(sectorIndex, GalaxyManager.AnimationType.Immediately);
                GalaxyManager.Instance.ZoomToSystem(systemIndex, GalaxyManager.AnimationType.Immediately);
            }
        }
    }
    #endregion

    /// <summary>
    /// Switches to the system view layout only when ZoomToPlanet reports success, but refreshes the
    /// UI either way. It then hides the completed-system indicator of the planet's parent system
    /// and keeps a reference to it for ZoomOutOfSystem.
    /// </summary>
    public void ZoomIntoPlanet(int planetIndex)
    {
        if (GalaxyManager.Instance.ZoomToPlanet(planetIndex, GalaxyManager.AnimationType.Immediately))
        {
            SetSystemView();
        }
        UpdateUIState();

        if (GalaxyMapBackgroundGenerator.Instance)
        {
            GalaxyMapBackgroundGenerator.Instance.TurnOffEffectsOnMissionScreen();

            unactiveCompleteSystemIndicator = GalaxyManager.GetObjectParentSystem(GalaxyManager.Instance.GetCurrentGalaxyObject()).CompleteSystemIndicator;
            if (unactiveCompleteSystemIndicator)
            {
                unactiveCompleteSystemIndicator.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows play, multiplayer, ultra boss, back and planet info, and hides zoom, the planet
    /// shortcut and sector info. It does nothing while the ultra boss animation plays. The planet
    /// progress indicator is pointed at the current object's parent system.
    /// </summary>
    public void SetSystemView()
    {
        if (UltraBossGaalxyController.RecentActive.IsUltraBossAnimationPlaying)
        {
            return;
        }
        PlayButton.gameObject.SetActive(true);
		MultiplayerMissionPanel.SetActive(true);
        UltraBossPanel.gameObject.SetActive(true);
        ZoomButton.gameObject.SetActive(false);
        BackButton.gameObject.SetActive(true);
        PlanetButton.gameObject.SetActive(false);
        PlanetInformation.SetActive(true);
        SectorInformation.SetActive(false);

        SectorProgressIndicator.gameObject.SetActive(false);
        // This goes through the static Active instance, not the serialized field of the same name.
        global::PlanetProgressIndicator.Active.gameObject.SetActive(true);

        PlanetProgressIndicator.SetIndicatorForSystem(GalaxyManager.GetObjectParentSystem(GalaxyManager.Instance.GetCurrentGalaxyObject()));
        UpdateUIState();
    }
    
	/// <summary>
	/// The lock is cleared by the fade's second callback, or after three real seconds by UnlockUI,
	/// which runs on GalaxyManager.
	/// </summary>
	public void ZoomOutOfSystem()
    {
        if (IsUILocked)
        {
            return;
        }

        IsUILocked = true;

        GalaxyManager.Instance.StartCoroutine(UnlockUI(3));

        ScreenFade.Fade(0.5f, () =>
        {
            // The first fade callback re-zooms to the current system without animation, sends
            // analytics, switches the layout to sector view, records the next system's position,
            // and restores effects and any indicator that ZoomIntoPlanet(int) hid.
            GalaxyManager.Instance.ZoomToSystem(
                    GalaxyManager.Instance.GetCurrentSystemIndex(), GalaxyManager.AnimationType.Immediately);

			// Send analytics
			SWRVE.SendEvent("menu.galaxyMap", null);
			SWRVE.SendUserAttributes(false);

            SetSectorView();

            UpdateUIState();

            UpdateLastSystemPosition();

            if (GalaxyMapBackgroundGenerator.Instance)
            {
                GalaxyMapBackgroundGenerator.Instance.TurnOnEffectsOnMissionScreen();
            
                if (unactiveCompleteSystemIndicator != null)
                {
                    unactiveCompleteSystemIndicator.SetActive(true);
                    unactiveCompleteSystemIndicator = null;
                }
            }
        }, () =>
        {
            IsUILocked = false;
        }, GalaxyManager.Instance);


    }

    /// <summary>
    /// Waits in real time, so the unlock still happens if Time.timeScale is 0.
    /// </summary>
    IEnumerator UnlockUI(float time)
    {

        yield return new WaitForSecondsRealtime(time);
        IsUILocked = false;
    }

    /// <summary>
    /// The mirror image of SetSystemView. It clears the planet progress indicator and lays the
    /// sector indicator out for the galaxy.
    /// </summary>
    public void SetSectorView()
    {
        if (UltraBossGaalxyController.RecentActive.IsUltraBossAnimationPlaying)
        {
            return;
        }
        PlayButton.gameObject.SetActive(false);
		MultiplayerMissionPanel.SetActive(false);
        UltraBossPanel.gameObject.SetActive(false);
        ZoomButton.gameObject.SetActive(true);
        BackButton.gameObject.SetActive(false);
        PlanetButton.gameObject.SetActive(true);
        PlanetInformation.SetActive(false);
        SectorInformation.SetActive(true);

        PlanetProgressIndicator.Clear();

        SectorProgressIndicator.gameObject.SetActive(false);
        global::PlanetProgressIndicator.Active.gameObject.SetActive(false);
        SectorProgressIndicator.SetIndicatorForGalaxy();

        UpdateUIState();
    }

    /// <summary>
    /// Defaults to the last planet of the current system, for example index 3 of 4 planets. If the
    /// current system is also the next one to play, it uses the next planet to play. The index is
    /// fixed before the fade, and the fade's second callback releases the lock and records the next
    /// system's position.
    /// </summary>
    public void ZoomIntoPlanet()
    {
        if (IsUILocked)
        {
            return;
        }

        int sectorIndex = GalaxyManager.Instance.GetCurrentSectorIndex();
        int systemIndex = GalaxyManager.Instance.GetCurrentSystemIndex();

        int SectoridxToPlay;
        int SystemidxToPlay;
        int PlanetidxToPlay;
        int LevelidxToPlay;

        GalaxyManager.Instance.GetNextObjectIndicesToPlay(out SectoridxToPlay, out SystemidxToPlay, out PlanetidxToPlay, out LevelidxToPlay);

        int planetIndex = GameData.Instance.GalaxyConfigPrefab.GetPlanetCount(sectorIndex, systemIndex) - 1;

        if (sectorIndex == SectoridxToPlay && systemIndex == SystemidxToPlay)
        {
            planetIndex = PlanetidxToPlay;
        }
        IsUILocked = true;
        GalaxyManager.Instance.StartCoroutine(UnlockUI(3));

        ScreenFade.Fade(0.5f, () =>
        {
            ZoomIntoPlanet(planetIndex);

        }, () =>
        {
            IsUILocked = false;
            UpdateLastSystemPosition();

        }, GalaxyManager.Instance);


    }

    void RetryCheckConnection()
    {
        StartCoroutine(RetryCheckConnectionRoutine());
    }

    /// <summary>
    /// Waits 0.1 s of real time, then runs PlayPressed again from the start, with all its checks.
    /// </summary>
    IEnumerator RetryCheckConnectionRoutine()
    {
        yield return new WaitForSecondsRealtime(0.1f);
PlayPressed();
    }

    /// <summary>
    /// Refuses while the UI is locked, the ultra boss animation plays, or the selected ultra boss
    /// planet is locked, and also during a scene transition. When offline after the tutorial, a
    /// popup whose retry calls RetryCheckConnection can stop the launch. Otherwise it prepares
    /// session data, sets ghosts for multiplayer missions, flags replays, moves to the "Game" scene
    /// and saves player data.
    /// </summary>
    public void PlayPressed()
    {
        if (IsUILocked || UltraBossGaalxyController.RecentActive.IsUltraBossAnimationPlaying || GalaxyManager.Instance.IsSelectedPlanetUltraBossLocked())
        {
            return;
        }

        if (!TransitionManager.Instance.isTransitioning())

        {
            if (!InternetConnectionManager.Instance.isConnected() && GameData.Instance.isTutorialCompleted())
            {
                if (checkInternetConnection.showPopup(RetryCheckConnection))
                {
                    return;
                }
            }
            // Indexes the current sector's systems with the current system index. sector is not
            // used after this line.
            RuntimeSectorSystem sector = GalaxyManager.Instance.Sector3DHandler.CurrentSectorObject.Systems[GalaxyManager.Instance.GetCurrentSystemIndex()];

            PlanetInfo planetInfo = GameData.Instance.GalaxyConfigPrefab.GetPlanetInfo(GalaxyManager.Instance.GetCurrentSectorIndex(),
                        GalaxyManager.Instance.GetCurrentSystemIndex(),
                        GalaxyManager.Instance.GetCurrentPlanetIndex());

            GameData.Instance.ResetFailureCountInCurrentMission();		//Reset failure count.

            int currentMissionNumber = GalaxyManager.Instance.GetCurrentLevelToPlay();
           
            GameData.Instance.setSessionDataForLevel(currentMissionNumber, planetInfo.PlanetType);

			// Setup ghosts.
			if(GameData.Instance.isMultiplayerMission(currentMissionNumber))
			{
				MultiplayerMissionPanel.GetComponent<MultiplayerMissionPanelHandler>().SetSessionGhosts();
			}

            int highestMission = GameData.Instance.getHighestCompletedLevel();
            // A mission at or below the highest completed one counts as a replay. Example: highest
            // 12, current 10 gives true.
            bool onHold = (currentMissionNumber <= highestMission) ? true : false;
            GameData.Instance.setIsPlayingPreviousCompletedLevel(onHold);

            CheckAndPrepareIfLastMissionInSystem();

            TransitionManager.Instance.transitionTo("Game");
			GameData.Instance.setTotalMissionNo ();
            SWRVE.SendEvent("mission.playbutton",null);
            SWRVE.SendUserAttributes(false);
            GameData.Instance.savePlayerData();
        }
    }

    /// <summary>
    /// Flags the after-system-complete animation when the selected planet is at or beyond the last
    /// index of its system, for example index 3 when the system has 4 planets.
    /// </summary>
    private void CheckAndPrepareIfLastMissionInSystem()
    {
        int systemIndex = GalaxyManager.Instance.GetCurrentSystemIndex();
        int sectorIndex = GalaxyManager.Instance.GetCurrentSectorIndex();
        int planetIndex = GalaxyManager.Instance.GetCurrentPlanetIndex();
        if (planetIndex >= GameData.Instance.GalaxyConfigPrefab.GetPlanetCount(sectorIndex, systemIndex) - 1)
        {
            GalaxyManager.PerformAnimationAfterSystemComplete = true;
        }
    }
}
