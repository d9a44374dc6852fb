/*
 * Plays the ultra boss drop sequence on the galaxy map whenever GameData reports it pending,
 * checked at Start and when the tutorial completes. The sequence hides selected UI and closes the
 * cinema stripes, jumps the view to the system before the boss, and sweeps the fog of war. A
 * spawned Xeldar prefab then hops system by system to the sector's last system while hidden boss
 * indicators reappear and the camera drifts right. Afterwards it restores the UI, reopens the
 * stripes, destroys the Xeldar, reshows indicators and lockers, and raises
 * UltraBossAnimationFinish. PrepareAnimation must run in sector view before the hop loop, because
 * the loop reads the indices and indicator list it fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

// This class deals with all elements of ultra boss animation and handles its life circle
public class UltraBossGaalxyController : MonoBehaviour
{
    // to be invoked when animation started
    public event Action UltraBossAnimationStart = () => { };
    // to be invoked when animation finished
    public event Action UltraBossAnimationFinish = () => { };
    
    // Whether it's playing or not
    public bool IsUltraBossAnimationPlaying;
    
    // UI elements that will be hidden while animation is playing, setting it manually in the inspector
    public List<RectTransform> UIToDisable = new List<RectTransform>();
    /// <summary>
    /// Records each hidden element's activeSelf, so only elements that were active before the
    /// sequence are re-enabled. It is cleared at every run so Add does not hit duplicate keys.
    /// </summary>
    private Dictionary<RectTransform, bool> uiToDisableInitialStates = new Dictionary<RectTransform, bool>();
    
    // prefab of flying object
    public GameObject MainXeldarPrefab;
    private GameObject mainXeldarInstance;
    private Animator mainXeldarAnimator;

    // camera that is used for screen effects, we need this beacuse uGUI is rendered in overlay space and cannot obey
    // regular camera effects rules
    public Camera CameraForEffects;

    private void Start()
    {
        InvokeStart();
    }

    private void OnEnable()
    {
        // Subscribes while enabled, so InvokeStart re-checks the pending flag when the tutorial
        // finishes.
        GameData.Instance.TutorialCompleted += TutorialCompleted;
    }

    private void TutorialCompleted()
    {
        InvokeStart();
    }

    private void OnDisable()
    {
        // The Unity bool check skips unsubscribing when the GameData object is missing or already
        // destroyed.
        if (GameData.Instance)
        {
            GameData.Instance.TutorialCompleted -= TutorialCompleted;
        }
    }

    public void InvokeStart()
    {
        // Cached here because MoveFogOfWarFurther drives this controller's Offset.
        fowController = FindObjectOfType<FOWController>();
        // only run if the drop animation is pending
        if (GameData.Instance.GetShouldUltraBossDropAnimationPlay())
        {
            if (!GameData.Instance.isTutorialCompleted())
            {
                GameData.Instance.SetShouldSkipAfterAnimation(true);
            }

            JumpOverSystemsProceduralAnimation();
        }
        
        // Assigned after the coroutine starts, but the coroutine waits a second before calling
        // stripes.Close, so stripes is set by then.
        stripes = FindObjectOfType<CinemaStripes>();
    }

    public AudioClip XeldarDropSound;
    public AudioMixerGroup MixerGroup;
    
    // plays sound of Xeldar dropping
    private void PlayDropSound()
    {
        if (GameData.Instance.isSoundEnabled())
        {
            // instantiate a separate sound object and destroy it afterwards
            var tempSoundObject = new GameObject("XeldarSound");
            var tempSource = tempSoundObject.AddComponent<AudioSource>();
            tempSource.outputAudioMixerGroup = MixerGroup;
            tempSource.clip = XeldarDropSound;
            tempSource.volume = 1f;
            tempSource.Play();
            // The temporary object is destroyed after 2 seconds, whatever the clip length.
            Destroy(tempSoundObject, 2f);
        }
    }
    
    private void Update()
    {
        // The fog is refreshed every frame except while MoveFogOfWarFurther sets Offset itself.
        if (!skipUpdateFow)
        {
            GalaxyManager.Instance.GalaxyUiHandler.UpdateFow();
        }
    }

    private int absoluteSystemIndexOfXeldarStart;
    private int absoluteSystemIndexOfXeldarEnd;

    // Starts the coroutine
    public void JumpOverSystemsProceduralAnimation()
    {
        IsUltraBossAnimationPlaying = true;
        UltraBossAnimationStart();
        // In system view, preparation is deferred to GmOnHologramsRefreshed, which fires during
        // the zoom-out in the coroutine.
        if (GalaxyManager.Instance.GetCurrentViewType() == GalaxyManager.ViewType.SectorView)
        {
            PrepareAnimation();
        }
        StartCoroutine(JumpOverSystemsCoroutine());
    }

    private void PrepareAnimation()
    {
        SetStartEndAbsoluteSystemIndices();
        HideBossHologramIndicators();
        SpawnMainXeldar();
        SetBeginningXeldarPosition();
        HideLockers();
    }

    private void HideLockers()
    {
        // Hides every locker, while ShowLockers later re-enables only those flagged
        // ShouldLockerBeVisible.
        GalaxyManager.Instance.Sector3DHandler.AllCreatedSectors.SelectMany(x => x.Systems).Where(x => x != null).Select(x => x.LockerInstance).Where(x => x != null).ToList()
            .ForEach(x =>
            {
                x.SetActive(false);
            });
    }

    private void ShowLockers()
    {
        GalaxyManager.Instance.Sector3DHandler.AllCreatedSectors.SelectMany(x => x.Systems).Where(x => x != null && x.ShouldLockerBeVisible).Select(x => x.LockerInstance).Where(x => x != null).ToList()
            .ForEach(x =>
            {
                x.SetActive(true);
            });
    }

    private void SpawnMainXeldar()
    {
        // Reuses an existing instance; CleanupAnimation destroys it, so the next run creates a new
        // one.
        if (mainXeldarInstance == null)
        {
            mainXeldarInstance =Instantiate(MainXeldarPrefab);
            mainXeldarAnimator = mainXeldarInstance.GetComponentInChildren<Animator>();
        }
    }

    private void SetBeginningXeldarPosition()
    {
        Vector3 beginningPosition = GetPositionOfAbsoluteSystem(absoluteSystemIndexOfXeldarStart);
        mainXeldarInstance.transform.position = beginningPosition + GetUpLift();
    }

    private static Vector3 GetPositionOfAbsoluteSystem(int systemIndex)
    {
        int relativeSystemIndex;
        int sectorIndex;
        GameData.Instance.GalaxyConfigPrefab.AbsoluteSystemToRelative(systemIndex, out sectorIndex, out relativeSystemIndex);
        Vector3 beginningPosition =
            GameData.Instance.GalaxyConfigPrefab.GetSystemPositionWorldSpace(0, sectorIndex, relativeSystemIndex);
        return beginningPosition;
    }

    private void SetStartEndAbsoluteSystemIndices()
    {
        int sectorIndex, sytemIndex, planetIndex, missionIndex;
        GalaxyManager.Instance.GetNextObjectIndicesToPlay(out sectorIndex, out sytemIndex, out planetIndex, out missionIndex);
        GalaxyConfig galaxyConfig = GameData.Instance.GalaxyConfigPrefab;
        int absoluteSystemIndexOfCompletedBoss = galaxyConfig.RelativeSystemToAbsolute(sectorIndex, sytemIndex);
        // The Xeldar starts one system before the next system to play and ends at the sector's
        // last system. If the next system is absolute 12 and the sector's last is 14, it starts at
        // 11 and hops 11→12, 12→13 and 13→14.
        absoluteSystemIndexOfXeldarStart = absoluteSystemIndexOfCompletedBoss - 1;
        absoluteSystemIndexOfXeldarEnd = galaxyConfig.RelativeSystemToAbsolute(sectorIndex, galaxyConfig.GetSystemCount(sectorIndex)-1);
    }

    List<GameObject> hiddenIndicators = new List<GameObject>();

    private void HideBossHologramIndicators()
    {
        int sector, system, planet, mission;
        GalaxyManager.Instance.GetNextObjectIndicesToPlay(out sector, out system, out planet, out mission);
        var closestSystemIndex = GameData.Instance.GalaxyConfigPrefab.RelativeSystemToAbsolute(sector, system);
        // Takes every created system from the start system onward, across all sectors. The hop
        // loop indexes this list by offset from the start, so it depends on systems being
        // enumerated in absolute order; null indicators are kept and skipped.
        hiddenIndicators = GalaxyManager.Instance.Sector3DHandler.AllCreatedSectors.SelectMany(x => x.Systems.Where(o => o.AbsoluteSystemIndex >= closestSystemIndex - 1))
            .Select(x => x.BossIndicator).ToList();

        hiddenIndicators.ForEach(x =>
        {
            if (x != null)
                x.transform.GetChild(0).gameObject.SetActive(false);
        });
    }

    private IEnumerator JumpOverSystemsCoroutine()
    {
        // Realtime waits keep the sequence running whatever Time.timeScale is.
        yield return new WaitForSecondsRealtime(1f);
        // Zooming stays blocked until the sequence ends further down.
        GalaxyManager.Instance.DisableSystemZooming = true;
        uiToDisableInitialStates.Clear();
        for (int i = 0; i < UIToDisable.Count; i++)
        {
            uiToDisableInitialStates.Add(UIToDisable[i], UIToDisable[i].gameObject.activeSelf);
            UIToDisable[i].gameObject.SetActive(false);
        }
        stripes.Close();
        
        yield return new WaitForSecondsRealtime(1f);

        if (GalaxyManager.Instance.GetCurrentViewType() == GalaxyManager.ViewType.SystemView)
        {
            // The handler is attached only for the zoom-out window, so PrepareAnimation runs once
            // the holograms refresh in sector view.
            GalaxyManager.Instance.OnBossHologramsRefreshed += GmOnHologramsRefreshed;
            GalaxyManager.Instance.GalaxyUiHandler.ZoomOutOfSystem();
            yield return new WaitForSecondsRealtime(1f);
            GalaxyManager.Instance.OnBossHologramsRefreshed -= GmOnHologramsRefreshed;
        }

        int sector, system;
        GameData.Instance.GalaxyConfigPrefab.AbsoluteSystemToRelative(absoluteSystemIndexOfXeldarStart, out sector, out system);
        GalaxyManager.Instance.ZoomToSector(sector, GalaxyManager.AnimationType.Immediately);
        GalaxyManager.Instance.ZoomToSystem(system, GalaxyManager.AnimationType.Immediately);

        // Waits for the fog sweep, during which Update stops refreshing the fog.
        yield return MoveFogOfWarFurther();
        animatingNow = true;
        StartCoroutine(SmoothViewSliding());
        // Clears the pending flag so a later InvokeStart does not replay the sequence.
        GameData.Instance.SetShouldUltraBossDropAnimationPlay(false);
        Vector3 upLift = GetUpLift();

        for (int i = absoluteSystemIndexOfXeldarStart; i < absoluteSystemIndexOfXeldarEnd; i++)
        {
            Vector3 from = GetPositionOfAbsoluteSystem(i);
            Vector3 next = GetPositionOfAbsoluteSystem(i + 1);
            var bossToShow = i - absoluteSystemIndexOfXeldarStart;
            var hiddenIndicator = hiddenIndicators[bossToShow];
            // Hop 0 reveals nothing. In the 11 to 14 example, the indicators at offsets 1 and 2
            // drop in mid-hop, and the rest are restored by CleanupAnimation.
            if (bossToShow > 0)
            {
                StartCoroutine(DelayedBossDrop(hiddenIndicator));
            }

            yield return PerformOneSystemJump(from + upLift, next + upLift);
            GalaxyManager.Instance.GalaxyUiHandler.UpdateFow();
        }

        animatingNow = false;

        yield return new WaitForSecondsRealtime(1f);
        
        int planet, level;
        // Recenters on the next object to play once the hops are over.
        GalaxyManager.Instance.GetNextObjectIndicesToPlay(out sector, out system, out planet, out level);
        GalaxyManager.Instance.ZoomToSector(sector, GalaxyManager.AnimationType.Immediately);
        GalaxyManager.Instance.ZoomToSystem(system, GalaxyManager.AnimationType.Immediately);

        stripes.Open();
        
        yield return new WaitForSecondsRealtime(1f);
        
        for (int i = 0; i < UIToDisable.Count; i++)
        {
            // Reactivates only elements that were active when hidden.
            if (uiToDisableInitialStates[UIToDisable[i]])
            {
                UIToDisable[i].gameObject.SetActive(true);
            }
        }

        
        GalaxyManager.Instance.DisableSystemZooming = false;
        CleanupAnimation();
        IsUltraBossAnimationPlaying = false;
        UltraBossAnimationFinish();
        GalaxyManager.Instance.GalaxyUiHandler.SetSectorView();
    }

    private IEnumerator DelayedBossDrop(GameObject hiddenIndicator)
    {
        yield return new WaitForSecondsRealtime(0.5f);
        PlayDropSound();
        hiddenIndicator.transform.GetChild(0).gameObject.SetActive(true); 
        // Shows the hologram child and then sets the indicator's scale to zero.
        hiddenIndicator.transform.localScale = Vector3.zero;
    }

    // fog of war is updated very often so we have to stop this protection while playing the movement inside the Fow script
    private bool skipUpdateFow;

    FOWController fowController;

    private IEnumerator MoveFogOfWarFurther()
    {
        skipUpdateFow = true;
        // i takes about 34 values (0, 0.03, … 0.99), each followed by a 0.02 s realtime wait. The
        // sweep therefore lasts at least about 0.68 s, with Offset moving from 0.89 toward -1.
        float beginVal = 0.89f;
        fowController.Offset = beginVal;
        fowController.LerpToEnd();
        for (float i = 0; i < 1; i += 0.03f)
        {
            float fow = Utils.ScaleValue(i, 0, 1, beginVal, -1);
            fowController.Offset = fow;
            yield return new WaitForSecondsRealtime(0.02f);
        }

        skipUpdateFow = false;
    }

    // this coroutine slides the view along while ultra boss is flying
    private IEnumerator SmoothViewSliding()
    {
        CameraLogic camlogic = FindObjectOfType<CameraLogic>();
        SectorViewLogicToken svlt = camlogic.GetToken<SectorViewLogicToken>();
        
        yield return new WaitForSecondsRealtime(1f);
        
        while (animatingNow)
        {
            yield return new WaitForEndOfFrame();
            // Slides the view at 17 units per second of scaled time, while the surrounding waits
            // use real time.
            svlt.Offset += Time.deltaTime * Vector3.right * 17f;
        }

        // Keeps the drift for 1.5 s after the hops end, then snaps the view offset back to zero.
        yield return new WaitForSecondsRealtime(1.5f);
        
        svlt.Offset = Vector3.zero;
    }

    private static Vector3 GetUpLift()
    {
        return Vector3.up * 10f;
    }

    // One pass of fly object with the respective jump animation and its movement
    private IEnumerator PerformOneSystemJump(Vector3 positionFrom, Vector3 positionTo)
    {
        var time = 2.6f;
        // Snaps to the start point, then tweens to the target with easeInOutExpo over the same 2.6
        // s the coroutine waits, so hops never overlap.
        mainXeldarAnimator.SetTrigger("Jump");
        mainXeldarInstance.transform.position = positionFrom;
        var _tweenArgs = new Hashtable();
        _tweenArgs.Add("easeType", iTween.EaseType.easeInOutExpo);
        _tweenArgs.Add("position", positionTo);
        _tweenArgs.Add("time", time);
        _tweenArgs.Add("movetopath", false);
        iTween.MoveTo(mainXeldarInstance, _tweenArgs);
        yield return new WaitForSecondsRealtime(time);
    }

    bool animatingNow;

    private CinemaStripes stripes;

    private void CleanupAnimation()
    {
        Destroy(mainXeldarInstance);
        ShowHiddenBossHolograms();
        ShowLockers();
    }

    private void GmOnHologramsRefreshed()
    {
        if (GalaxyManager.Instance.GetCurrentViewType() == GalaxyManager.ViewType.SectorView)
        {
            PrepareAnimation();
        }
    }

    private void ShowHiddenBossHolograms()
    {
        hiddenIndicators.ForEach(x =>
        {
            if (x != null)
                x.transform.GetChild(0).gameObject.SetActive(true);
        });
    }

    /// <summary>
    /// Set in Awake to whichever instance woke last, and never cleared here.
    /// </summary>
    public static UltraBossGaalxyController RecentActive { get; private set; }

    private void Awake()
    {
        RecentActive = this;
    }
}
