/*
 * Drives the galaxy map. It turns saved progress from GameData and the galaxy config into a
 * current sector, system, planet and level, and zooms the 3D view and UI onto them. The ZoomTo
 * methods cascade from sector to system to planet to level, each updating the shared current
 * indices, the zoomed object and the view type, then raising selection events. On Start a
 * coroutine picks where to land from GameData flags: the next playable planet, the last played
 * level, or one of two completion animations. Completion checks also drive boss holograms,
 * completion flags with star counts, and the star gate for ultra boss fights.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GalaxyManager : MonoBehaviour
{
    /// <summary>
    /// Start sets this back to false, so an Inspector value is overwritten once the scene starts.
    /// </summary>
    [Tooltip("Check this at runtime to have some debug powers.")]
    public bool DebugMode = false;

    public const int Seed = 0;

    public enum AnimationType
    {
        Immediately,
        Short,
        Long
    }

    public enum ViewType
    {
        Unset,
        SectorView,
        SystemView
    }

    public static Color BossGreenColor = new Color(0.3f, 1f, 0.2f);
    public static Color BossRedColor = new Color(1f, 0f, 0f);

    [Header("References")]
    public GalaxyUIHandler GalaxyUiHandler;

    public Sector3DHandler Sector3DHandler;

    [Header("Prefabs")]
    public GameObject LockerPrefab;

    /// <summary>
    /// The empty default handler lets the class invoke this event without a null check, unlike the
    /// selection events below.
    /// </summary>
    public event Action<ViewType> OnViewChanged = (_) => { };

    public event Action OnBossHologramsRefreshed = () => { };

    public event Action<int> OnSelectedSectorChanged;

    public event Action<int> OnSelectedSystemChanged;

    public event Action<int> OnSelectedPlanetChanged;

    public event Action<int> OnSelectedLevelChanged;

    /// <summary>
    /// A public delegate field rather than an event, so outside code can also assign or invoke it;
    /// SetCurrentViewType checks it for null before calling.
    /// </summary>
    public Action<ViewType> OnViewTypeChanged;

    public static RandomWrapper Random = new RandomWrapper();

    /// <summary>
    /// Each entry is expected to carry a BossTypeHint component, since SetCurrentViewType reads it
    /// to pick which model to show.
    /// </summary>
    public GameObject[] bosses3D;

    public bool DisableSystemZooming;

    public float InterpolationSwipeMultiplier = 1f;

    /// <summary>
    /// The deepest galaxy object matching the current indices; rebuilt by UpdateCurrentZoomedObject
    /// after every index change.
    /// </summary>
    private IGalaxyObject currentZoomedObject;
    private int currentSectorIndex;
    private int currentSystemIndex;
    private int currentLevel;
    private ViewType viewType;

    /// <summary>
    /// Static, so the next playable indices outlive this component; they are valid only while
    /// cachedIndicesToPlayCalculated is true.
    /// </summary>
    private static int cachedSectorToPlay;
    private static int cachedSystemToPlay;
    private static int cachedPlanetToPlay;
    private static int cachedLevelToPlay;

    private StarCounterHandler starCounter;

    /// <summary>
    /// A planet index of -1 means no planet is selected, and the system is then the zoomed object.
    /// </summary>
    private int currentPlanetIndex
    {
        get { return _currentPlanetIndex; }
        set { _currentPlanetIndex = value; }
    }

    /// <summary>
    /// Reassigned by KeepValidReferences in Awake, Start and every Update, so it points to the
    /// instance that ran those most recently.
    /// </summary>
    public static GalaxyManager Instance { get; private set; }

    /// <summary>
    /// Counts unscaled time, so it keeps running while the game is paused or slowed, and
    /// SetCurrentViewType resets it to zero on each view change.
    /// </summary>
    public float TimeFromViewSwitch { get; private set; }

    private void UpdateCurrentZoomedObject()
    {
        // The search overwrites this at each depth, so the deepest match wins. With sector 2,
        // system 1 and planet -1 it ends on system 1 of sector 2, and if the sector is not yet
        // created it stays null.
        currentZoomedObject = null;
        for (int i = 0; i < Sector3DHandler.AllCreatedSectors.Count; i++)
        {
            if (Sector3DHandler.AllCreatedSectors[i].SectorIndex == currentSectorIndex)
            {
                currentZoomedObject = Sector3DHandler.AllCreatedSectors[i];
                for (int j = 0; j < Sector3DHandler.AllCreatedSectors[i].Systems.Count; j++)
                {
                    if (j == currentSystemIndex)
                    {
                        currentZoomedObject = Sector3DHandler.AllCreatedSectors[i].Systems[j];
                        // Highlighting the flag here keeps it in step with whichever system the
                        // indices point at.
                        SetOpacityOnIndicator(Sector3DHandler.AllCreatedSectors[i].Systems[j]);
                        for (int k = 0; k < Sector3DHandler.AllCreatedSectors[i].Systems[j].RuntimePlanets.Count; k++)
                        {
                            if (k == currentPlanetIndex)
                            {
                                currentZoomedObject = Sector3DHandler.AllCreatedSectors[i].Systems[j].RuntimePlanets[k];
                                // This break leaves only the planet loop; the sector and system
                                // loops still run to the end.
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The flag highlighted last, remembered so the next call can dim it back to 75% alpha.
    /// </summary>
    private Image oldFlagImage;
    private Color activeImageColor = new Color(1, 1, 1, 1);
    private Color unactiveImageColor = new Color(1, 1, 1, 0.75f);

    private void SetOpacityOnIndicator(RuntimeSectorSystem system)
    {
        if (oldFlagImage != null)
        {
            var oldImages = oldFlagImage.transform.GetComponentsInChildren<Image>();

            for (int i = 0; i < oldImages.Length; i++)
            {
                oldImages[i].color = unactiveImageColor;
            }
        }

        // Systems without a completion indicator have no flag to highlight, so the previous flag
        // stays dimmed and remains remembered.
        if (system.CompleteSystemIndicator == null)
            return;

        SystemIndicator systemIndicator = system.CompleteSystemIndicator.GetComponent<SystemIndicator>();
        Image newFlagImage = systemIndicator.FlagImage;

        var images = newFlagImage.transform.GetComponentsInChildren<Image>();

        for (int i = 0; i < images.Length; i++)
        {
            images[i].color = activeImageColor;
        }

        oldFlagImage = newFlagImage;
    }

    public IGalaxyObject GetCurrentGalaxyObject()
    {
        return currentZoomedObject;
    }

    public int GetCurrentLevelToPlay()
    {
        return currentLevel;
    }

    public int GetCurrentSectorIndex()
    {
        return currentSectorIndex;
    }

    public int GetCurrentSystemIndex()
    {
        return currentSystemIndex;
    }

    public int GetCurrentPlanetIndex()
    {
        return currentPlanetIndex;
    }

    public int HowManySystemsIsInSector(int sectorIndex)
    {
        // Counts come from the galaxy config and not from the created 3D sectors, so this works
        // for sectors that are not generated yet.
        return GameData.Instance.GalaxyConfigPrefab.GetSystemCount(sectorIndex);
    }

    public int HowManyPlanetsIsInSystem(int systemIndex, int sectorIndex)
    {
        if (sectorIndex < 0)
        {
            return 0;
        }

        if (systemIndex < 0)
        {
            return 0;
        }

        return GameData.Instance.GalaxyConfigPrefab.GetPlanetCount(sectorIndex, systemIndex);
    }

    public int HowManyLevelsIsInPlanet(int planetIndex, int systemIndex, int sectorIndex)
    {
        if (sectorIndex < 0)
        {
            return 0;
        }

        if (systemIndex < 0)
        {
            return 0;
        }

        if (planetIndex < 0)
        {
            return 0;
        }

        // Each planet holds exactly one level, so any non-negative index triple counts as one
        // level.
        return 1;
    }

    public bool IsLevelFinalInSector(int level, int sectorIndex)
    {
        // Flattens every level of the sector in config order (systems, then planets, then levels),
        // so the last element is the sector's final level. A sector without levels makes Last()
        // throw InvalidOperationException.
        int[] sectorLevels =
            GameData.Instance.GalaxyConfigPrefab.GetSectorInfo(sectorIndex)
                .Systems.SelectMany(x => x.Planets)
                .SelectMany(x => x.Levels)
                .ToArray();

        bool result = sectorLevels.Last() == level;

        return result;
    }

    public bool IsPlanetCompleted(int planetIndex, int systemIndex, int sectorIndex)
    {
        if (sectorIndex < 0)
        {
            return false;
        }

        if (systemIndex < 0)
        {
            return false;
        }

        if (planetIndex < 0)
        {
            return false;
        }

        // A planet counts as completed when its single level is completed in the save data.
        return GameData.Instance.isLevelCompleted(GameData.Instance.GalaxyConfigPrefab.GetLevelNumber(sectorIndex, systemIndex, planetIndex));
    }

    public bool IsSystemCompleted(int systemIndex, int sectorIndex)
    {
        if (sectorIndex < 0)
        {
            return false;
        }

        if (systemIndex < 0)
        {
            return false;
        }

        // Sectors up to the stored hint are treated as done without checking each planet;
        // IsSectorCompleted raises this hint.
        if (sectorIndex <= GameData.Instance.GetGuarantedCompletedSectorHint())
        {
            return true;
        }

        int numberOfPlanets = GameData.Instance.GalaxyConfigPrefab.GetPlanetCount(sectorIndex, systemIndex);

        // A system with zero planets skips the loop and counts as completed.
        for (int i = 0; i < numberOfPlanets; i++)
        {
            if (!IsPlanetCompleted(i, systemIndex, sectorIndex))
            {
                return false;
            }
        }

        return true;
    }

    public bool IsSectorCompleted(int sectorIndex)
    {
        if (sectorIndex < 0)
        {
            return false;
        }

        if (sectorIndex <= GameData.Instance.GetGuarantedCompletedSectorHint())
        {
            return true;
        }

        int countOfSystems = GameData.Instance.GalaxyConfigPrefab.GetSystemCount(sectorIndex);

        for (int i = 0; i < countOfSystems; i++)
        {
            if (!IsSystemCompleted(i, sectorIndex))
            {
                return false;
            }
        }

        // Storing the hint lets later calls for this sector and any lower one return at once.
        // Because of this side effect, checking a sector can change what IsSystemCompleted reports
        // for lower sectors.
        GameData.Instance.SetGuarantedCompletedSectorHint(sectorIndex);
        return true;
    }

    public void ZoomToSector(int sectorIndex, AnimationType fullAnimation)
    {
        // Generates the target sector and its neighbours, clamped at zero: sector 3 builds 2, 3
        // and 4, and sector 0 builds 0 and 1.
        for (int index = Mathf.Max(0, sectorIndex - 1); index <= sectorIndex + 1; index++)
        {
            SectorInfo info = GameData.Instance.GalaxyConfigPrefab.GetSectorInfo(index);
            Sector3DHandler.GenerateSector(info, 0, index);
        }

        // Captured before the update so the sector event below fires only on a real change.
        int oldIndex = GetCurrentSectorIndex();
        currentSectorIndex = sectorIndex;
        UpdateCurrentZoomedObject();

        int systemIndex;
        int planetIndex;
        int levelIndexInPlanet;
        // This overwrites the sectorIndex parameter with the next playable sector, which the two
        // checks below compare with the sector just selected.
        GetNextObjectIndicesToPlay(out sectorIndex, out systemIndex, out planetIndex, out levelIndexInPlanet);
        // If the next playable system lies in another sector, land on system 0; otherwise land on
        // the system the player should play next.
        if (sectorIndex != currentSectorIndex)
        {
            ZoomToSystem(0, AnimationType.Immediately);
        }

        if (sectorIndex == currentSectorIndex)
        {
            ZoomToSystem(systemIndex, AnimationType.Immediately);
        }

        RefreshBossHolograms();

        GalaxyUiHandler.UpdateUIState();

        if (OnSelectedSectorChanged != null)
        {
            if (currentSectorIndex != oldIndex)
            {
                OnSelectedSectorChanged(currentSectorIndex);
            }
        }
    }

    bool needRefreshBossHolograms = false;

    /// <summary>
    /// For each created sector and each system with planets, a hologram is wanted only when the
    /// system has a boss level and is not completed. Clears the pending flag that
    /// SetCurrentViewType raises on entering the system view.
    /// </summary>
    private void RefreshBossHolograms()
    {
        needRefreshBossHolograms = false;
        for (int i= 0; i < Sector3DHandler.AllCreatedSectors.Count; i++)
        {
            RuntimeSector sector = Sector3DHandler.AllCreatedSectors[i];
            // The system count comes from the config, so it assumes each config system also exists
            // in the created runtime sector that IndicateABossSystem looks up.
            for (int j = 0; j < GameData.Instance.GalaxyConfigPrefab.GetSystemCount(sector.SectorIndex); j++)
            {
                if (GameData.Instance.GalaxyConfigPrefab.GetPlanetCount(sector.SectorIndex, j) > 0)
                {
                    bool existsBoss = HasSystemABoss(j, sector.SectorIndex) && !IsSystemCompleted(j, sector.SectorIndex);

                    IndicateABossSystem(j, sector.SectorIndex, existsBoss);
                }
            }
        }

        OnBossHologramsRefreshed();
    }

    public void ZoomToSystem(int systemIndex, AnimationType fullAnimation)
    {
        // An index outside the current sector is read as a relative step from the current system
        // and resolved across sector borders by SeekIndices. For example, index 5 while on system
        // 4 is a step of +1.
        if (systemIndex < 0 || systemIndex >= GameData.Instance.GalaxyConfigPrefab.GetSystemCount(currentSectorIndex))
        {
            int outSector;
            int outSystem;
            GameData.Instance.GalaxyConfigPrefab.SeekIndices(currentSectorIndex, currentSystemIndex,
                systemIndex - currentSystemIndex, out outSector, out outSystem);

            // Crossing into another sector is refused unless the sector before it is completed;
            // sector 0 is always reachable.
            if (!Instance.IsSectorCompleted(outSector - 1) && outSector != 0)
            {
                return;
            }

            currentSectorIndex = outSector;
            systemIndex = outSystem;
        }

        // Clearing the planet first makes UpdateCurrentZoomedObject stop at the system level.
        currentPlanetIndex = -1;
        currentSystemIndex = systemIndex;
        UpdateCurrentZoomedObject();

        Sector3DHandler.ZoomToSystem(systemIndex);

        SetCurrentViewType(ViewType.SectorView);

        if (OnSelectedSystemChanged != null)
        {
            OnSelectedSystemChanged(systemIndex);
        }

        GalaxyUiHandler.UpdateUIState();
        // The flag is set whenever the system view was entered, so holograms are rebuilt on the
        // first return to the sector view.
        if (needRefreshBossHolograms)
        {
            RefreshBossHolograms();
        }

        UpdateSunCopy();
    }

    private void UpdateSunCopy()
    {
        // Removes the previous copy so only the current system's star prefab is shown, placed at
        // the parent's local origin.
        Utils.RemoveChildren(Instance.Sector3DHandler.SunCopyParent);
        var o = Instantiate(GetCurrentSystemInfo().SystemStarPrefab);
        o.transform.SetParent(Instance.Sector3DHandler.SunCopyParent.transform);
        o.transform.localPosition = Vector3.zero;
    }

    private void KeepValidReferences()
    {
        Instance = this;
    }

    void Update()
    {
        KeepValidReferences();

        // Time.unscaledDeltaTime ignores Time.timeScale, so this counter advances even while
        // gameplay time is paused.
        TimeFromViewSwitch += Time.unscaledDeltaTime;
    }

    public bool ZoomToPlanet(int planetIndex, AnimationType fullAnimation)
    {
        // A negative planet index is clamped to the first planet.
        if (planetIndex < 0)
        {
            planetIndex = 0;
        }

        // A system with no planets cannot be zoomed into, so the map moves on to the next playable
        // point instead.
        if (HowManyPlanetsIsInSystem(currentSystemIndex, currentSectorIndex) == 0)
        {
            int lastCinematicSector = GameData.Instance.GetLastCinematicSector();
            // When the sector after this one is the stored last cinematic sector, that marker is
            // advanced by one and the warp animation plays first, with the move-on queued as its
            // post-animation action. The false result tells the caller the move is deferred.
            if (currentSectorIndex + 1 == lastCinematicSector)
            {
                GameData.Instance.SetLastCinematicSector(lastCinematicSector + 1);
                GalaxyWarp.Active.PostAnimationAction = MoveOnDelayed;
                GalaxyWarp.Active.AnimationBegin();
                SetCurrentViewType(ViewType.Unset);
                return false;
            }

            SetCurrentViewType(ViewType.Unset);
            MoveOnDelayed();
            return true;
        }

        // The planet index must be stored before the view switch, because SetCurrentViewType
        // passes it to the UI when entering the system view.
        currentPlanetIndex = planetIndex;
        UpdateCurrentZoomedObject();

        Sector3DHandler.ZoomToPlanet(planetIndex);

        SetCurrentViewType(ViewType.SystemView);

        GalaxyUiHandler.UpdateUIState();

        Update3DBosses();

        if (OnSelectedPlanetChanged != null)
        {
            OnSelectedPlanetChanged(planetIndex);
        }

        return true;
    }

    void Update3DBosses()
    {
        // Paints every 3D boss green when the current system is completed and red otherwise.
        bool completed = IsSystemCompleted(currentSystemIndex, currentSectorIndex);
        bosses3D.ToList().ForEach(x =>
        {
            x.GetComponentsInChildren<Renderer>().ToList().ForEach(o =>
            {
                // A fresh Material copy per renderer keeps the colour change off the shared
                // material asset; a new copy is made on every call.
                o.material = new Material(o.material);
                o.material.color = completed ? BossGreenColor : BossRedColor;
            });
        });
    }

    public void ZoomToLevel(int levelNumber, AnimationType animationType)
    {
        if (levelNumber < 0)
        {
            Debug.LogError("ZoomToLevel fail, negative level number was given.");
            return;
        }

        currentLevel = levelNumber;

        // Searches only the current sector; a level number from another sector leaves the view
        // unchanged but still sets currentLevel and raises the event.
        for (int i = 0; i < GameData.Instance.GalaxyConfigPrefab.GetSystemCount(currentSectorIndex); i++)
        {
            for (int j = 0; j < GameData.Instance.GalaxyConfigPrefab.GetPlanetCount(currentSectorIndex, i); j++)
            {
                int nextLevelNumber = GameData.Instance.GalaxyConfigPrefab.GetLevelNumber(currentSectorIndex, i, j);
                if (nextLevelNumber == levelNumber)
                {
                    // Switches system only when needed, so a level in the current system zooms
                    // straight to its planet.
                    if (i != currentSystemIndex)
                    {
                        ZoomToSystem(i, AnimationType.Immediately);
                    }

                    ZoomToPlanet(j, animationType);
                    // This leaves only the planet loop; the system loop keeps scanning the rest of
                    // the sector.
                    break;
                }
            }
        }

        if (OnSelectedLevelChanged != null)
        {
            OnSelectedLevelChanged(currentLevel);
        }
    }

    public PlanetIds GetPlanetIdForLevel(int level)
    {
        // Negative levels skip the scan and fall through to the error log below.
        if (level >= 0)
        {
            for (int sector = 0; /* Atm. it's an infinite loop, but it's ok. */; sector++)
            {
                for (int system = 0; system < GameData.Instance.GalaxyConfigPrefab.GetSystemCount(sector); system++)
                {
                    for (int planet = 0; planet < GameData.Instance.GalaxyConfigPrefab.GetPlanetCount(sector, system); planet++)
                    {
                        for (int levelInPlanet = 0; levelInPlanet < 1; levelInPlanet++)
                        {
                            int levelNumber = GameData.Instance.GalaxyConfigPrefab.GetLevelNumber(sector, system, planet);
                            {
                                if (levelNumber == level)
                                {
                                    return GameData.Instance.GalaxyConfigPrefab.GetPlanetInfo(sector, system, planet).PlanetType;
                                }

                                // Level numbers are expected to rise in config order, so the scan
                                // gives up at the first number past the target and returns the
                                // random planet type.
                                if (levelNumber > level)
                                {
                                    return PlanetIds.PLANET_RANDOM;
                                }
                            }
                        }
                    }
                }
            }
        }

        Debug.LogError("Cannot find PlanetIds for level. " + level);
        return PlanetIds.PLANET_RANDOM;
    }

    private int[] GetCurrentSystemPlanetLevels(int planetIndex)
    {
        return GameData.Instance.GalaxyConfigPrefab.GetPlanetInfo(currentSectorIndex, currentSystemIndex, planetIndex).Levels.ToArray();
    }

    public void ZoomToObject(IGalaxyObject objectToZoom)
    {
        // Sets all three indices from the object and does not zoom the 3D view, change the view
        // type or refresh the UI.
        currentSectorIndex = objectToZoom.SectorIndex;
        currentSystemIndex = objectToZoom.SystemIndex;
        currentPlanetIndex = objectToZoom.PlanetIndex;
        UpdateCurrentZoomedObject();

        // Each non-negative index raises its selection event. These events are invoked without a
        // null check, so they need a subscriber.
        if (objectToZoom.SectorIndex >= 0)
        {
            OnSelectedSectorChanged(objectToZoom.SectorIndex);
        }

        if (objectToZoom.SystemIndex >= 0)
        {
            OnSelectedSystemChanged(objectToZoom.SystemIndex);
        }

        if (objectToZoom.PlanetIndex >= 0)
        {
            OnSelectedPlanetChanged(objectToZoom.PlanetIndex);
        }
    }

    private int _currentPlanetIndex;

    private void SetCurrentViewType(ViewType type)
    {
        // Repeated calls with the same type do nothing, so events fire and the timer resets only
        // on a real change.
        if (type != viewType)
        {
            viewType = type;

            if (viewType == ViewType.SectorView)
            {
                GalaxyUiHandler.SetSectorView();
            }
            else if (viewType == ViewType.SystemView)
            {
                needRefreshBossHolograms = true;
                // The boss fight config is keyed by the galaxy-wide system index, so the
                // sector-relative index is converted first.
                int absIndex = GameData.Instance.GalaxyConfigPrefab.RelativeSystemToAbsolute(currentSectorIndex, currentSystemIndex);
                EnemyIds bossId = GameData.Instance.getBossFightConfigForSystem(absIndex).EnemyType;
                // An ultra boss system overrides the configured enemy, so the ultra boss model is
                // shown.
                if (GameData.Instance.GalaxyConfigPrefab.HasSystemAUltraBoss(absIndex))
                {
                    bossId = EnemyIds.ENEMY_ULTRA_BOSS;
                }
                // Shows only the 3D boss whose BossTypeHint matches the chosen enemy and hides the
                // others.
                for (int i = 0; i < bosses3D.Length; i++)
                {
                    bosses3D[i].SetActive(bosses3D[i].GetComponent<BossTypeHint>().EnemyType == bossId);
                }
                // Runs after the 3D boss is chosen and passes the planet index that ZoomToPlanet
                // has already stored.
                GalaxyUiHandler.ZoomIntoPlanet(currentPlanetIndex);
            }

            if (OnViewTypeChanged != null)
            {
                OnViewTypeChanged(viewType);
            }

            // Runs after OnViewTypeChanged, so both listeners see the new view before
            // TimeFromViewSwitch is reset.
            OnViewChanged(viewType);

            TimeFromViewSwitch = 0f;
        }
    }

    public ViewType GetCurrentViewType()
    {
        return viewType;
    }

    public IGalaxyObject GetCurrentZoomedObject()
    {
        return currentZoomedObject;
    }

    public void GetNextObjectIndicesToPlay(out int sectorIndex, out int systemIndex, out int planetIndex, out int levelIndex)
    {
        sectorIndex = 0;
        systemIndex = 0;
        planetIndex = 0;
        levelIndex = 0;

        // Once computed, the result is reused until the static flag is cleared, which Start does;
        // progress made later in the same scene does not move it.
        if (cachedIndicesToPlayCalculated)
        {
            sectorIndex = cachedSectorToPlay;
            systemIndex = cachedSystemToPlay;
            planetIndex = cachedPlanetToPlay;
            levelIndex = cachedLevelToPlay;

            return;
        }

        // Galloping search: the step doubles each time (sectors 0, 2, 6, 14, and so on) until it
        // reaches an incomplete sector, assuming completion is contiguous from sector 0.
        int deltaJump = 1;
        while (IsSectorCompleted(sectorIndex))
        {
            deltaJump *= 2;
            sectorIndex += deltaJump;
        }

        // Binary search narrows the last jump to the first incomplete sector. With sectors 0 to 3
        // complete, the gallop stops at 6, Search covers 2 to 6, and the first midpoint 4 matches,
        // so sector 4 is chosen.
        sectorIndex = Search(i => IsSectorCompleted(i), Mathf.Max(0, sectorIndex - deltaJump), sectorIndex);

        int systemCountOfSector = GameData.Instance.GalaxyConfigPrefab.GetSystemCount(sectorIndex);
        // Takes the first incomplete system, but never goes past the last system in the sector.
        while (systemIndex < systemCountOfSector - 1 && IsSystemCompleted(systemIndex, sectorIndex))
        {
            systemIndex++;
        }

        int planetCountOfSystem = GameData.Instance.GalaxyConfigPrefab.GetPlanetCount(sectorIndex, systemIndex);
        // Stops at the first incomplete planet, or at the last planet when all are done.
        while (planetIndex < planetCountOfSystem - 1 && IsPlanetCompleted(planetIndex, systemIndex, sectorIndex))
        {
            planetIndex++;
        }

        int levelCountOfPlanet = 1;

        bool isLevelCompleted = GameData.Instance.isLevelCompleted(GameData.Instance.GalaxyConfigPrefab.GetLevelNumber(sectorIndex, systemIndex, planetIndex));
        if (levelIndex < levelCountOfPlanet - 1 && isLevelCompleted)
        {
            levelIndex += levelCountOfPlanet - levelIndex;
        }
        // Saved to the static cache, which this method reads back on the next call while the flag
        // stays true.
        cachedSectorToPlay = sectorIndex;
        cachedSystemToPlay = systemIndex;
        cachedPlanetToPlay = planetIndex;
        cachedLevelToPlay = levelIndex;
        cachedIndicesToPlayCalculated = true;
        Debug.Log(string.Format("Next galaxy indices to play: Sector {0}, System {1}, Planet {2}, Level {3}", sectorIndex, systemIndex, planetIndex, levelIndex));
    }

    /// <summary>
    /// Binary search for the first index i where searchFunc(i - 1) is true and searchFunc(i) is
    /// false. It needs the function to be true then false across the range, and it returns 0 when
    /// no such index is found.
    /// </summary>
    public static int Search(Func<int, bool> searchFunc, int rangeFrom, int rangeTo)
    {
        int left = rangeFrom;
        int right = rangeTo;

        while (left <= right)
        {
            int middle = (left + right) / 2;
            // The match test reads middle - 1, so for middle 0 the function is called with -1;
            // IsSectorCompleted returns false for that, so index 0 is never matched.
            if (searchFunc(middle - 1) && (searchFunc(middle) == false))
            {
                return middle;
            }
            else if (searchFunc(middle) == false)
            {
                right = middle - 1;
            }
            else
            {
                left = middle + 1;
            }
        }

        return 0;
    }

    /// <summary>
    /// Public and static, so other code can clear it to force GetNextObjectIndicesToPlay to
    /// recompute.
    /// </summary>
    public static bool cachedIndicesToPlayCalculated = false;

    public PlanetInfo GetCurrentPlanetInfo()
    {
        if (GetCurrentSystemIndex() < 0)
        {
            return null;
        }

        if (GetCurrentPlanetIndex() < 0)
        {
            return null;
        }

        return GameData.Instance.GalaxyConfigPrefab.GetPlanetInfo(currentSectorIndex, currentSystemIndex, currentPlanetIndex);
    }

    public SectorSystemInfo GetCurrentSystemInfo()
    {
        if (GetCurrentSystemIndex() < 0)
        {
            return null;
        }

        return GameData.Instance.GalaxyConfigPrefab.GetSystemInfo(currentSectorIndex, currentSystemIndex);
    }

    public void IndicateABossSystem(int systemIndex, int sectorIndex, bool enabled)
    {
        // Finds the runtime system through the created sectors, so only sectors already generated
        // by Sector3DHandler can be indicated.
        if (Sector3DHandler != null)
        {
           
            RuntimeSectorSystem systemTo = Sector3DHandler.AllCreatedSectors.FirstOrDefault(x => x.SectorIndex == sectorIndex).Systems.FirstOrDefault(x => x.SystemIndex == systemIndex);

            // An indicator left without a parent is destroyed and rebuilt below.
            if (systemTo.BossIndicator != null && systemTo.BossIndicator.transform.parent == null)
            {
                Destroy(systemTo.BossIndicator);
                systemTo.BossIndicator = null;
            }

            // An indicator that already exists is kept as it is, so a change in completion shows
            // only after that indicator is cleared.
            if (systemTo.BossIndicator == null)
            {
                
                // The hologram is looked up by the galaxy-wide system index; when none exists, no
                // instance is made and the indicator stays null.
                var bpr = EnemyConfig.GetHologramForSystem(GameData.Instance.GalaxyConfigPrefab.RelativeSystemToAbsolute(sectorIndex, systemIndex));

                GameObject instance = bpr == null ? null : Instantiate(bpr);

                bool completed = IsSystemCompleted(systemIndex, sectorIndex);
                // This overload takes relative system and sector indices, unlike the
                // absolute-index call in SetCurrentViewType.
                bool isUltraBoss = GameData.Instance.GalaxyConfigPrefab.HasSystemAUltraBoss(systemIndex, sectorIndex);

                if (instance != null)
                {
                    instance.name = "Boss Indicator";

                    instance.GetComponentsInChildren<Renderer>().ToList().ForEach(x =>
                    {
                        // Only completed systems get green material copies; others keep the
                        // prefab's own materials.
                        if (completed)
                        {
                            x.material = Instantiate(x.material);
                            x.material.color = BossGreenColor;
                        }                      
                    });

                    if (completed)
                    {
                        // Reads the 0 to 3 stars stored for this system to choose between the
                        // empty and full completion indicators.
                        int numberOfStars = GetNrOfStars(systemTo);

                        // A completed normal boss keeps its green hologram only when under three
                        // stars; with all three, the full indicator replaces it.
                        if(isUltraBoss == false)
                        {
                            //normal boss
                            if (numberOfStars < 3)
                            {
                                if (isUltraBoss == false)
                                {
                                    systemTo.CompleteSystemIndicator =
                                        Instantiate((Resources.Load("Models/galaxy/Prefabs/Complete_System_Indicator_Empty") as GameObject));
                                    ShowUnlockedStarsOnIndicator(numberOfStars, systemTo);
                                }
                            }
                            else
                            {
                                // All three stars: the full indicator is shown alone, and the
                                // hologram is destroyed at once so null is stored below.
                                systemTo.CompleteSystemIndicator =
                                    Instantiate((Resources.Load("Models/galaxy/Prefabs/Complete_System_Indicator_Full") as GameObject));

                                DestroyImmediate(instance);
                                instance = null;
                            }
                        }
                        else
                        {           //ultraboss
                            // A completed ultra boss system has its hologram removed and gets no
                            // completion indicator.
                            DestroyImmediate(instance);
                            instance = null;
                        }
                    }
                }

                // Stores the result even when null, so the next call builds a new indicator.
                systemTo.BossIndicator = instance;
            }
        }
    }

    /// <summary>
    /// Called only with fewer than three stars, so at most two stars are placed on the flag: the
    /// first on the left and the second on the right.
    /// </summary>
    private void ShowUnlockedStarsOnIndicator(int nrOfStars, RuntimeSectorSystem system)
    {
        if (nrOfStars > 0)
        {

            // The stars are parented under the indicator's FlagImage child, so they move with the
            // flag.
            Transform flagImageParent = system.CompleteSystemIndicator.transform.FindChild("FlagImage");

            GameObject[] stars = new GameObject[nrOfStars];

            for (int i = 0; i < nrOfStars; i++)
            {
                stars[i] = (Instantiate((Resources.Load("Models/galaxy/Prefabs/Star_small")) as GameObject));
                stars[i].transform.SetParent(flagImageParent);

                if (i == 0)
                    stars[i].transform.localPosition = new Vector3(-2.4f, 1.68f, 0f);
                if (i == 1)
                    stars[i].transform.localPosition = new Vector3(2.56f, 1.68f, 0f);
                stars[i].transform.localRotation = Quaternion.Euler(Vector3.zero);
            }
        }
    }

    private int GetNrOfStars(RuntimeSectorSystem system)
    {
        int starsCount = 0;
        int absoluteSystemIndex = GameData.Instance.GalaxyConfigPrefab.RelativeSystemToAbsolute(system.SectorIndex, system.SystemIndex);
        // Each system has three star slots, indexed 0 to 2 by the galaxy-wide system index.
        for (int i = 0; i < 3; i++)
        {
            if (GameData.Instance.isStarObtained(absoluteSystemIndex, i))
            {
                starsCount++;
            }
        }

        return starsCount;
    }

    public static RuntimeSectorSystem GetObjectParentSystem(IGalaxyObject galaxyObject)
    {
        while (true)
        {
            // The type check comes before the null check; walking up ParentGalaxyObject from a
            // planet reaches its system, and an object with no system ancestor ends in null.
            if (galaxyObject is RuntimeSectorSystem)
            {
                return galaxyObject as RuntimeSectorSystem;
            }

            if (galaxyObject == null)
            {
                return null;
            }

            galaxyObject = galaxyObject.ParentGalaxyObject;
        }
    }

    void Awake()
    {
        KeepValidReferences();
    }

    void Start()
    {
        // Clears the static cache so the first lookup in this scene recomputes from current
        // progress.
        cachedIndicesToPlayCalculated = false;
        KeepValidReferences();

        ConsoleCommandManager.RegisterConsoleCommand("movetosystem", system =>
        {
            int sectorIndex;
            int systemIndex;
            // The console argument is a 1-based galaxy-wide system number, so "5" seeks 4 systems
            // forward from sector 0, system 0.
            int seek = Int32.Parse(system) - 1;
            GameData.Instance.GalaxyConfigPrefab.SeekIndices(0, 0, seek, out sectorIndex, out systemIndex);

            // Moves the target back to the first incomplete earlier sector, if any; the system
            // index found by the seek stays unchanged.
            for (int i = 0; i < sectorIndex; i++)
            {
                if (!Instance.IsSectorCompleted(i))
                {
                    sectorIndex = i;
                    break;
                }
            }

            Instance.ZoomToSector(sectorIndex, AnimationType.Immediately);

            Instance.ZoomToSystem(systemIndex, AnimationType.Immediately);
        }, "Moving to x system in galaxy map");
        
        // Steps past the sector edge go through ZoomToSystem's cross-sector seek, which also
        // applies the completed-sector gate.
        ConsoleCommandManager.RegisterConsoleCommand("movetonextsystem", x =>
        {
            Instance.ZoomToSystem(GetCurrentSystemIndex() + 1, AnimationType.Immediately);
        }, "Moving to nexy system in galaxy map");
                
        ConsoleCommandManager.RegisterConsoleCommand("movetoprevsystem", x =>
        {
            Instance.ZoomToSystem(GetCurrentSystemIndex() - 1, AnimationType.Immediately);
        }, "Moving to prev system in galaxy map");
                
        ConsoleCommandManager.RegisterConsoleCommand("movetofirstsystem", x =>
        {
            Instance.ZoomToSector(0, AnimationType.Immediately);
            Instance.ZoomToSystem(0, AnimationType.Immediately);
        }, "Moving to the first system in galaxy map");
                        
        // Lands on the system of the next playable point, but stays in the current sector.
        ConsoleCommandManager.RegisterConsoleCommand("movetolastsystem", x =>
        {
            int sectorIndex, systemIndex, planetIndex, levelIndex;
            Instance.GetNextObjectIndicesToPlay(out sectorIndex, out systemIndex, out planetIndex, out levelIndex);
            Instance.ZoomToSystem(systemIndex, AnimationType.Immediately);
        }, "Moving to last playable system in galaxy manager");

        // Turns debug mode off even if it was set in the Inspector.
        DebugMode = false;
        MoveOnDelayed();

        ReadToFightUltraBossFromSwrve();
    }

    private void ReadToFightUltraBossFromSwrve()
    {
        // Reads an override list from a remote resource attribute; an empty default means no
        // override.
        string overridingValue = SWRVE.GetResourceAttribute<string>("DifficultyBalance", "StarsNeededToFightUltraBoss", string.Empty);

        StarsNeededToFightUltraBossFromSwrve = new List<int>();
        // Values of length 0 or 1 are ignored, so the list stays empty and no override applies.
        if (overridingValue.Length > 1)
        {
            int i = 0;
            foreach (string val in overridingValue.Split(',').ToList())
            {
                int overridingVal = -1;
                // Each entry must parse as a non-negative integer; one bad entry drops the whole
                // list. For example, "2,x" gives an empty list.
                if (int.TryParse(val, out overridingVal) && overridingVal >= 0)
                {
                    // The first entry is always forced to 0, so "5,3,7" becomes [0, 3, 7].
                    if (i == 0)
                    {
                        overridingVal = 0;
                    }

                    StarsNeededToFightUltraBossFromSwrve.Add(overridingVal);
                }
                else
                {
                    Debug.Log("StarsNeededToFightUltraBoss in DifficultyBalance Swrve Resource has configuration error - Overriding ommited");
                    StarsNeededToFightUltraBossFromSwrve = new List<int>();
                    break;
                }
                i++;
            }
        }
    }

    private void MoveOnDelayed()
    {
        // Always starts with the Immediately animation type.
        StartCoroutine(LateMoveOn(AnimationType.Immediately));
    }

    private IEnumerator LateMoveOn(AnimationType animType)
    {
        //wait for late updates
        yield return null;

        // The checks are tried in order, and the first one that holds decides where the map lands.
        if (GameData.Instance.GetShouldUltraBossDropAnimationPlay())
        {
            yield return MoveOn();
        }
        else
        {
            // Replaying an old level returns to it only after the tutorial is done; otherwise the
            // later branches apply.
            bool shouldNotPlayAnimation = GameData.Instance.isPlayingPreviousCompletedLevel();

            if (shouldNotPlayAnimation && GameData.Instance.isTutorialCompleted())
            {
                yield return MoveToLastPlayedLevel();
            }
            else if (GameData.Instance.ShouldSkipAfterAnimation())
            {
                GameData.Instance.SetShouldSkipAfterAnimation(false);
                yield return MoveOn();
            }
            else if (PerformAnimationAfterSystemComplete)
            {
                yield return AnimationAfterSystemComplete();
            }
            else if (PerformAnimationAfterPlanetComplete)
            {
                yield return AnimationAfterPlanetComplete();
            }
            else
            {
                yield return MoveOn();
            }
        }

        // Runs after whichever branch ran, so connection lines match the final progress.
        Sector3DHandler.AllCreatedSectors.ForEach(x => x.UpdateConnectionLines());
    }

    /// <summary>
    /// Static flags that survive scene reloads; each completion animation clears its own flag as
    /// its first step so it plays once.
    /// </summary>
    public static bool PerformAnimationAfterSystemComplete = false;
    public static bool PerformAnimationAfterPlanetComplete = false;

    IEnumerator AnimationAfterPlanetComplete()
    {
        PerformAnimationAfterPlanetComplete = false;

        // Entering the system view sets the hologram refresh flag and selects the boss model
        // before the zoom calls below.
        SetCurrentViewType(ViewType.SystemView);

        int sectorIndex;
        int systemIndex;
        int planetIndex;
        int levelIndex;
        GetNextObjectIndicesToPlay(out sectorIndex, out systemIndex, out planetIndex, out levelIndex);
        ZoomToSector(sectorIndex, AnimationType.Immediately);
        ZoomToSystem(systemIndex, AnimationType.Immediately);
        yield return null;

        // The next level is expected to be one after the level just finished, so levelNumber - 1
        // is the previous level.
        int levelNumber = GameData.Instance.GalaxyConfigPrefab.GetLevelNumber(sectorIndex, systemIndex, planetIndex);
        // If the previous level is in the same system, it is shown for one real-time second before
        // moving to the next level.
        if (GameData.Instance.GalaxyConfigPrefab.GetSystemOfLevel(levelNumber - 1) == systemIndex)
        {
            ZoomToLevel(levelNumber - 1, AnimationType.Immediately);
            yield return new WaitForSecondsRealtime(1f);
        }
        ZoomToLevel(levelNumber, AnimationType.Immediately);
        GalaxyUiHandler.PlanetProgressIndicator.SetIndicatorForSystem(GetObjectParentSystem(Instance.GetCurrentGalaxyObject()));
    }

    IEnumerator AnimationAfterSystemComplete()
    {
        PerformAnimationAfterSystemComplete = false;

        int sectorIndex;
        int systemIndex;
        int planetIndex;
        int levelIndex;
        GetNextObjectIndicesToPlay(out sectorIndex, out systemIndex, out planetIndex, out levelIndex);
        // Steps one system back from the next playable point to show the system just completed,
        // crossing into the previous sector if needed.
        GameData.Instance.GalaxyConfigPrefab.SeekIndices(sectorIndex, systemIndex, -1, out sectorIndex, out systemIndex);
        ZoomToSector(sectorIndex, AnimationType.Immediately);
        ZoomToSystem(systemIndex, AnimationType.Immediately);

        // Zooms out on the completed system, waits 0.6 real seconds, moves to the next system,
        // waits again, then zooms into its planet.
        GalaxyUiHandler.ZoomOutOfSystem();
        // Realtime waits ignore Time.timeScale, so the animation runs at the same pace even while
        // gameplay is paused.
        yield return new WaitForSecondsRealtime(0.6f);

        GetNextObjectIndicesToPlay(out sectorIndex, out systemIndex, out planetIndex, out levelIndex);
        ZoomToSector(sectorIndex, AnimationType.Immediately);
        ZoomToSystem(systemIndex, AnimationType.Immediately);
        yield return new WaitForSecondsRealtime(0.6f);

        GalaxyUiHandler.ZoomIntoPlanet();
    }

    public void InvokeMoveOn()
    {
        StartCoroutine(MoveOn());
    }

    IEnumerator MoveOn()
    {
        AnimationType animType = AnimationType.Immediately;
        
        int sectorIndex;
        int systemIndex;
        int planetIndex;
        int levelIndex;
        GetNextObjectIndicesToPlay(out sectorIndex, out systemIndex, out planetIndex, out levelIndex);

        // During the ultra boss drop animation the map lands one system back, on the level just
        // before the next playable one.
        if (GameData.Instance.GetShouldUltraBossDropAnimationPlay())
        {
            int msec;
            int msys;
            GameData.Instance.GalaxyConfigPrefab.SeekIndices(sectorIndex, systemIndex, -1, out msec, out msys);

            ZoomToSector(msec, animType);

            // Waits one frame between the sector zoom and the system zoom.
            yield return null;

            ZoomToSystem(msys, animType);
            if (levelIndex >= 0)
            {
                int levelNumber = GameData.Instance.GalaxyConfigPrefab.GetLevelNumber(sectorIndex, systemIndex, planetIndex);
                ZoomToLevel(levelNumber - 1, animType);
            }
        }
        else
        {
            ZoomToSector(sectorIndex, animType);

            yield return null;

            ZoomToSystem(systemIndex, animType);
            if (levelIndex >= 0)
            {
                int levelNumber = GameData.Instance.GalaxyConfigPrefab.GetLevelNumber(sectorIndex, systemIndex, planetIndex);
                ZoomToLevel(levelNumber, animType);
            }
        }
    }

    IEnumerator MoveToLastPlayedLevel()
    {
		Debug.Log ("Moving to last played level");
		
        // The last played level number from the session; its sector and system come from the
        // galaxy config.
        int lastPlayedLevel = GameData.Instance.getSessionLevel();
        GalaxyConfig config = GameData.Instance.GalaxyConfigPrefab;
        int sector = config.GetSectorOfLevel(lastPlayedLevel);
        int system = config.GetSystemOfLevel(lastPlayedLevel);
        ZoomToSector(sector, AnimationType.Immediately);
        yield return null;
        ZoomToSystem(system, AnimationType.Immediately);
        ZoomToLevel(lastPlayedLevel, AnimationType.Immediately);
    }

    public bool IsSystemUnlocked(int systemIndex, int sectorIndex)
    {
        bool unlocked = false;

        // A system is unlocked when the system before it is completed, so the index steps back
        // one.
        systemIndex--;
        // Stepping back from the first system goes to the last system of the previous sector.
        // System 0 of sector 0 has none before it and is always unlocked.
        if (systemIndex < 0)
        {
            sectorIndex--;
            if (sectorIndex < 0)
            {
                unlocked = true;
            }
            else
            {
                systemIndex = GameData.Instance.GalaxyConfigPrefab.GetSystemCount(sectorIndex) - 1;
            }
        }

        // The OR keeps the first system of sector 0 unlocked even though IsSystemCompleted(-1, -1)
        // returns false.
        unlocked |= IsSystemCompleted(systemIndex, sectorIndex);

        return unlocked;
    }

    public bool HasSystemABoss(int systemIndex, int sectorIndex)
    {
        // A system has a boss when any of its planets' single level is a boss level.
        int amountPlanets = GameData.Instance.GalaxyConfigPrefab.GetPlanetCount(sectorIndex, systemIndex);
        for (int i = 0; i < amountPlanets; i++)
        {
            int amountLevels = 1;
            for (int j = 0; j < amountLevels; j++)
            {
                if (GameData.Instance.isBossLevel(GameData.Instance.GalaxyConfigPrefab.GetLevelNumber(sectorIndex, systemIndex, i)))
                {
                    return true;
                }   
            }
        }

        return false;
    }

    /// <summary>
    /// Filled in Start from the remote override; an empty list makes GetStarsNeededToFightUltraBoss
    /// return 0.
    /// </summary>
    private List<int> StarsNeededToFightUltraBossFromSwrve = new List<int>();

    public int GetStarsNeededToFightUltraBoss()
    {
        // Without an override list no stars are required. With the list [0, 3, 7] and highest
        // completed sector 1, 3 is needed; for sector 5 the config value is used because the list
        // is too short.
        if (StarsNeededToFightUltraBossFromSwrve.Count > 0)
        {
            int highestCompletedSector = GameData.Instance.GalaxyConfigPrefab.GetHighestCompletedSector();
            int starsRequired = GameData.Instance.GalaxyConfigPrefab.GetStarsNeededToFightUltraBoss(highestCompletedSector);

            if (StarsNeededToFightUltraBossFromSwrve.Count > highestCompletedSector)
            {
                starsRequired = StarsNeededToFightUltraBossFromSwrve[highestCompletedSector];
            }

            return starsRequired;
        }

        return 0;
    }

    public int GetStarsCollectedToFightUltraBoss()
    {
        return GameData.Instance.getStarsCount();
    }

    /// <summary>
    /// The selected planet is locked only when all four hold: too few stars, the current system has
    /// an ultra boss, the last planet is selected, and the selected level is beyond the highest
    /// completed one.
    /// </summary>
    public bool IsSelectedPlanetUltraBossLocked()
    {
        bool isLocked = IsUltraBossLocked();

        int systemIndex = Instance.GetCurrentSystemIndex();
        int sectorIndex = Instance.GetCurrentSectorIndex();
        bool isUltraBossSystem = GameData.Instance.GalaxyConfigPrefab.HasSystemAUltraBoss(systemIndex, sectorIndex);
        // Uses >= so any index at or past the last planet counts as last.
        bool isLastPlanet = (Instance.GetCurrentPlanetIndex() >= GameData.Instance.GalaxyConfigPrefab.GetPlanetCount(sectorIndex, systemIndex) - 1);
        int completedLevel = GameData.Instance.getHighestCompletedLevel();
        int selectedLevel = Instance.GetCurrentLevelToPlay();
        // A selected level at or below the highest completed one is a replay and is never locked.
        bool isLastLevelCompleted = (selectedLevel > completedLevel);

        bool result = isLocked && isUltraBossSystem && isLastPlanet && isLastLevelCompleted;

        return result;
    }

    /// <summary>
    /// Compares the save data's total star count with the requirement, and is locked only when
    /// strictly fewer stars are collected.
    /// </summary>
    private static bool IsUltraBossLocked()
    {
        int starsCollected = Instance.GetStarsCollectedToFightUltraBoss();
		int starsNeeded = Instance.GetStarsNeededToFightUltraBoss();
        bool isLocked = starsCollected < starsNeeded;
        return isLocked;
    }
}
