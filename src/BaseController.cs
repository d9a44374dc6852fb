/*
 * Runs the base from the saved BaseBuilderData. Start makes one BaseSlot per configured slot, lays
 * the saved state over it, finishes a construction whose time ran out, spawns each slot's objects
 * and, in MODE_STANDARD, settles attacks that ended while away. Update then completes the watched
 * construction on time and starts the player's defence once a scheduled attack has begun.
 * Building, grinding and attack code change slots in place, then redraw the slot with
 * CreateSlotObject and write every slot back with SaveSlots. Attack timing hangs on
 * LastClaimedResultTime, and a shown-panel count blocks taps on slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The space base: its slots and buildings (kept in PlayerData's BaseBuilderData), building and
/// upgrading with coins and crystals over time, crystals ground by resource buildings up to the
/// storage cap, the attacks on the base and their results, the menu's notification and the base's
/// UI panels. Found by the name "BaseController", in the base scene (MODE_STANDARD) and in the main
/// menu (MODE_MENU). Times are system timestamps in seconds.
/// </summary>
public class BaseController : MonoBehaviour
{
    /// <summary>
    /// In MODE_MENU taps on slots are ignored, buildings get the menu material, no live defence
    /// starts and Start neither settles missed attacks nor updates the currency texts.
    /// </summary>
    public BaseControllerMode ControllerMode = BaseControllerMode.MODE_STANDARD;

    [Header("Panels")]
    public BaseBuildingBuildingScrollHandler BuildingListPanel;
    public BaseBuildingPanel UpgradePanel;
    public BaseBuildingPanel UpgradeInProgressPanel;
    public GameObject GemsShopPanel;
    public PopupHandler Popup;
    public BaseBuildingInGameTutorial Tutorial;
    public Material BaseUpgradePanelBuildingOverrideMaterial;

    [Header("Currencies")]
    public GameObject CurrenciesPanel;
    public Text CoinsAmountText;
    public Text GemsAmountText;
    public Text PlayerLevelText;
    public BaseBuildingMenuCrystalsAmountHandler CrystalsAmountHandler;
    public BaseCurrencyEffectsHandler GemsEffectsHandler;
    public BaseCurrencyEffectsHandler CrystalsEffectsHandler;

    [Header("Menu")]
    public GameObject MenuSpaceBaseNotificationHint;
    public BaseBuildingMenuNotificationHintHandler MenuNotificationHintHandler;
    public Text MenuNotificationCount;

    [Header("Gems prices")]
    [Tooltip("Gems for each hour of build time skipped")]
    public float GemsPerHour = 10f;
    [Tooltip("Gems for each crystal bought")]
    public float GemsPerCrystal = 0.2f;
    [Tooltip("Gems for each coin bought")]
    public float GemsPerCoin = 0.01f;

    /// <summary>
    /// Entry i is built for configuration entry i, and code throughout looks slots up as
    /// SlotList[Id], so index and slot id must stay equal.
    /// </summary>
    [HideInInspector]
    public List<BaseSlot> SlotList = new List<BaseSlot>();

    /// <summary>
    /// Set back to true at the start of every live defence.
    /// </summary>
    public bool NextReviveForAdIfAvailable = true;

    public event Action OnBuildingTypewriterUpdateAction;

    /// <summary>
    /// -1 when nothing is being built. Update checks only this slot for completion, and while it is
    /// set a tap on any built slot opens the in-progress panel.
    /// </summary>
    public int SlotBeingBuiltIndex { get; private set; }
    /// <summary>
    /// True only after Start has built the slots, spawned their objects and saved them.
    /// </summary>
    public bool ControllerFinishedStart { get; private set; }

    /// <summary>
    /// Slot of the last accepted tap, -1 for none; StartBuilding and UpgradeBuilding act on it, and
    /// hiding a panel clears it.
    /// </summary>
    private int selectedSlotIndex = -1;
    private bool buildingListPanelIsActive;
    /// <summary>
    /// Kept by SetOnUiPanelIsShownAction and never below zero; SelectSlot ignores taps while it is
    /// above zero.
    /// </summary>
    private int numberOfUiPanelIsShownAtTheMoment;
    private bool gemsShopBackgroundFullBlack;
    /// <summary>
    /// Set only when ShowGemsShop itself stopped time during a defence, so closing the shop
    /// restores the time scale only in that case.
    /// </summary>
    private bool pausedForShop;
    private bool baseEnabled = true;
    private bool timeGatesEnabled = true;

    /// <summary>
    /// Live defence state, from StartLiveAttack to FinishAttack or RestartBaseWhilePlayingAttack;
    /// while true, Update does not start the same attack again.
    /// </summary>
    private bool liveAttackRunning;
    private int liveAttackEnemiesToKill;
    /// <summary>
    /// Enemies the capsules report they could not spawn; GetNumberOfEnemiesLeftToKill counts them
    /// as killed.
    /// </summary>
    private int capsuleEnemiesFailedToSpawn;
    private BaseAttackReward liveAttackReward;
    private readonly List<GameObject> enemyCapsules = new List<GameObject>();

    void Awake()
    {
        // Callers find the controller by this name.
        gameObject.name = "BaseController";
        // An int auto-property starts at 0, which would name slot 0 as under construction, so it
        // is set to -1 before Start scans the slots.
        SlotBeingBuiltIndex = -1;
        // Both switches are read once here, with true passed as the fallback. baseEnabled gates
        // attacks and the menu count; timeGatesEnabled off makes every construction end at its
        // start and leaves build time out of instant prices.
        baseEnabled = SWRVE.GetResourceAttribute<bool>("BaseBuilding", "BaseBuildingEnabled", true);
        timeGatesEnabled = SWRVE.GetResourceAttribute<bool>("BaseBuilding", "TimeGatesEnabled", true);
    }

    void Start()
    {
        BaseBuildingConfig config = BaseBuildingConfig.Instance;
        bool isInMenu = ControllerMode == BaseControllerMode.MODE_MENU;

        // A fresh list each Start: slot i takes configuration entry i, then the saved entry with
        // Id i if there is one; slots missing from the save keep what the constructor gives them.
        SlotList = new List<BaseSlot>();
        for (int i = 0; i < config.SlotsConfiguration.Length; i++)
        {
            BaseSlot Slot = new BaseSlot(i, config.SlotsConfiguration[i], isInMenu);
            BaseBuilderSlotData Saved = Data.Slots.Find(x => x.Id == i);
            if (Saved != null)
            {
                Slot.OverwriteSlotData(Saved);
            }
            // Max health is taken from the current config rather than the save, for every built
            // slot.
            if (Slot.BuildingType != BaseBuildingType.BUILDING_NONE && Slot.Level >= 1)
            {
                Slot.MaxHealth = GetBuildingMaxHealth(GetBuildingConfig(Slot.BuildingType), Slot.Level);
            }
            // A save taken mid-construction resumes it; if several slots are saved as building,
            // the last one found is watched.
            if (Slot.State == BaseSlotState.STATE_BUILDING)
            {
                SlotBeingBuiltIndex = i;
            }
            SlotList.Add(Slot);
        }

        // The close buttons hide through HidePanel, which also lowers the panel count, clears the
        // back button and pops the window stack.
        if (UpgradePanel != null && UpgradePanel.CloseButton != null)
        {
            UpgradePanel.CloseButton.onClick.AddListener(HideUpgradePanel);
        }
        if (UpgradeInProgressPanel != null && UpgradeInProgressPanel.CloseButton != null)
        {
            UpgradeInProgressPanel.CloseButton.onClick.AddListener(HideUpgradeInProgressPanel);
        }

        // A construction whose end passed while away finishes before the objects are made.
        // CompleteBuilding already creates that slot's object, and the loop below then swaps its
        // building again.
        UpdateConstructions();
        foreach (BaseSlot Slot in SlotList)
        {
            CreateSlotObject(Slot);
        }

        if (ControllerMode == BaseControllerMode.MODE_STANDARD)
        {
            if (Tutorial != null)
            {
                // The hint shows until the tutorial is seen; CompleteBuilding switches it off when
                // the first construction finishes.
                Tutorial.SetRunning(!GetTutorialSeen());
            }

            // Attacks missed while away are settled on arrival; an attack going on is fought.
            int Outstanding = CountEndedAttacks(GetUtcNow());
            // Attacks are searched from LastClaimedResultTime plus the minimum gap, so storing one
            // second past the last ended attack's end, less the gap, makes the next search start
            // right after that end. Example: last end 10000, gap 3600: stored 6401, next search
            // from 10001.
            if (Outstanding > 0)
            {
                GenerateAutoAttackResults(Outstanding);
                Data.LastClaimedResultTime = LastEndedAttackEnd(GetUtcNow()) + 1 - GetMinimumAttackGap();
            }

            CoinAmountTextUpdate();
            GemsAmountTextUpdate();
            ResourceAmountTextUpdate();
            PlayerLevelTextUpdate();
        }

        // Writes back the slot list just rebuilt from config, so slots new in the config enter the
        // save.
        SaveSlots();
        UpdateMenuNotification();
        ControllerFinishedStart = true;
    }

    void Update()
    {
        // Polled each frame, so a construction completes on the first frame at or after its end,
        // including a zero-length one on the next frame.
        UpdateConstructions();

        // IsBaseUnderAttack turns true once a scheduled attack has begun; FinishAttack settles it,
        // so afterwards the search looks past it to the next one.
        if (ControllerMode == BaseControllerMode.MODE_STANDARD && !liveAttackRunning && IsBaseUnderAttack())
        {
            StartLiveAttack();
        }
    }

    /// <summary>
    /// Read from GameData each time, so a reloaded save is followed.
    /// </summary>
    private BaseBuilderData Data
    {
        // Every read goes through GameData, so assigning Data.Slots or Data.CurrentAttack changes
        // the save object GameData holds at that moment.
        get { return GameData.Instance.GetBaseBuilderData(); }
    }

    private static long GetUtcNow()
    {
        // Whole seconds; GetNextScheduledAttack reads these values as Unix seconds.
        return Utils.getSystemTimestamp();
    }

    #region Configuration

    public BuildingConfig GetBuildingConfig(BaseBuildingType BuildingType)
    {
        // The first enabled entry of the type wins. With none, a new BuildingConfig with its class
        // defaults is returned, never null, so callers do not null-check.
        foreach (BuildingConfig Config in BaseBuildingConfig.Instance.BuildingsConfiguration)
        {
            if (Config.Enabled && Config.Type == BuildingType)
            {
                return Config;
            }
        }
        return new BuildingConfig();
    }

    public int TimeUnitToSeconds(TimeUnit Unit, int Amount)
    {
        // Any other unit, TIMEUNIT_SECOND included, passes Amount through as seconds. Example:
        // TIMEUNIT_HOUR with 3 gives 10800. The arithmetic is int, so day amounts above 24855
        // overflow.
        switch (Unit)
        {
            case TimeUnit.TIMEUNIT_MINUTE:
                return Amount * 60;
            case TimeUnit.TIMEUNIT_HOUR:
                return Amount * 60 * 60;
            case TimeUnit.TIMEUNIT_DAY:
                return Amount * 60 * 60 * 24;
            default:
                return Amount;
        }
    }

    /// <summary>
    /// AmountPerTime is ground every TimeUnitsAmount units of time.
    /// </summary>
    public float GrindAmountPerSecond(TimeUnit Unit, int TimeUnitsAmount, float AmountPerTime)
    {
        int Seconds = TimeUnitToSeconds(Unit, TimeUnitsAmount);
        // Example: 30 crystals every 2 hours is 30 / 7200, about 0.00417 per second. A zero or
        // negative period gives 0 rather than a division.
        return Seconds > 0 ? AmountPerTime / Seconds : 0f;
    }

    public bool GetTimeGatesEnabled()
    {
        return timeGatesEnabled;
    }

    public bool GetEnabled()
    {
        return baseEnabled;
    }

    public bool GetTutorialSeen()
    {
        return Data.TutorialSeen;
    }

    public BaseBuildingType GetTutorialActiveBuilding()
    {
        return Tutorial != null ? Tutorial.TutorialBuilding : BaseBuildingType.BUILDING_NONE;
    }

    /// <summary>
    /// While the tutorial runs, taps on buildings do nothing: only its slot can be chosen.
    /// </summary>
    public bool GetIsTutorialTapLocked()
    {
        return !GetTutorialSeen();
    }

    /// <summary>
    /// 0 when the player level allows building the given level (1-based), otherwise the player
    /// level needed.
    /// </summary>
    public int CheckBuildingUpgradeByPlayerLevelAvailability(BuildingConfig Config, int Level)
    {
        // No table, or a level outside it, counts as allowed. Example: Level 2 reads entry 1; with
        // MinimumPlayerLevel 5 a level-3 player gets 5 and a level-5 player 0.
        if (Config.BuildLevelsAsArray == null || Level < 1 || Level > Config.BuildLevelsAsArray.Length)
        {
            return 0;
        }
        int MinimumPlayerLevel = Config.BuildLevelsAsArray[Level - 1].MinimumPlayerLevel;
        return GameData.Instance.getPlayerLevel() >= MinimumPlayerLevel ? 0 : MinimumPlayerLevel;
    }

    /// <summary>
    /// Whether the player has the coins and crystals for the next level of a building now at
    /// CurrentLevel (0 for a new building).
    /// </summary>
    public bool CheckBuildingUpgradeByCoinsAndResourcesAvailability(BuildingConfig Config, int CurrentLevel)
    {
        BuildingPriceConfig Price = GetPrice(Config, CurrentLevel);
        return GameData.Instance.getCoins() >= Price.CoinAmount && GameData.Instance.getCrystals() >= Price.CrystalAmount;
    }

    private BuildingPriceConfig GetPrice(BuildingConfig Config, int CurrentLevel)
    {
        // Prices are indexed by the current level: entry 0 is the first build, entry n the step
        // from level n to n+1. Outside the table a new BuildingPriceConfig is returned.
        if (Config.BuildPricesAsArray == null || CurrentLevel < 0 || CurrentLevel >= Config.BuildPricesAsArray.Length)
        {
            return new BuildingPriceConfig();
        }
        return Config.BuildPricesAsArray[CurrentLevel];
    }

    /// <summary>
    /// Build time of the next level of a building now at CurrentLevel; one hour when not set.
    /// </summary>
    private int GetBuildSeconds(BuildingConfig Config, int CurrentLevel)
    {
        // Indexed like prices: entry CurrentLevel is the time to reach CurrentLevel + 1.
        if (Config.BuildTimesAsArray == null || CurrentLevel < 0 || CurrentLevel >= Config.BuildTimesAsArray.Length)
        {
            return 60 * 60;
        }
        return TimeUnitToSeconds(Config.BuildTimesAsArray[CurrentLevel].TimeUnit, Config.BuildTimesAsArray[CurrentLevel].TimeUnitsAmount);
    }

    private float GetBuildingMaxHealth(BuildingConfig Config, int Level)
    {
        // Health levels are 1-based against Level. -1 means no health, which the MaxHealth > 0
        // check in CreateSlotObject skips.
        if (Config.HealthLevelsAsArray == null || Level < 1 || Level > Config.HealthLevelsAsArray.Length)
        {
            return -1f;
        }
        return Config.HealthLevelsAsArray[Level - 1].MaxHealth;
    }

    public int GetAlreadyBuiltNumber(BaseBuildingType BuildingType)
    {
        // Counts slots holding the type in any state, under construction and destroyed ones
        // included.
        int Count = 0;
        foreach (BaseSlot Slot in SlotList)
        {
            if (Slot.BuildingType == BuildingType)
            {
                Count++;
            }
        }
        return Count;
    }

    private int GemsFor(long Seconds, int Crystals, int Coins)
    {
        // Build time is priced per hour, crystals and coins per unit; negative counts add nothing.
        // A positive total rounds up, with 1 gem as the least. Example with the defaults: 30
        // minutes costs 0.5 × 10 = 5 gems, and 1 minute (0.17) costs 1.
        float Gems = Seconds / 3600f * GemsPerHour + Mathf.Max(0, Crystals) * GemsPerCrystal + Mathf.Max(0, Coins) * GemsPerCoin;
        return Gems > 0f ? Mathf.Max(1, Mathf.CeilToInt(Gems)) : 0;
    }

    /// <summary>
    /// Gems that replace the coins, crystals and build time of the next level.
    /// </summary>
    private int GetInstantUpgradePrice(BuildingConfig Config, int CurrentLevel)
    {
        BuildingPriceConfig Price = GetPrice(Config, CurrentLevel);
        // With time gates off the time part is 0, so only the coins and crystals are priced.
        return GemsFor(timeGatesEnabled ? GetBuildSeconds(Config, CurrentLevel) : 0, Price.CrystalAmount, Price.CoinAmount);
    }

    private int GetInstantFinishPrice(BaseSlot Slot)
    {
        // Only the seconds left count, so a construction already past its end costs 0 gems.
        return GemsFor(Math.Max(0, Slot.BuildTimeEnd - GetUtcNow()), 0, 0);
    }

    #endregion

    #region Slots and buildings

    public int GetSlotIndexSelectedByPlayer()
    {
        return selectedSlotIndex;
    }

    /// <summary>
    /// A tap on a slot: an empty slot opens the building list, a built one its upgrade panel, and
    /// while anything is being built the panel of that construction. Grinding buildings hand over
    /// their crystals. Taps are ignored while a panel is shown.
    /// </summary>
    public void SelectSlot(int SlotId)
    {
        // Taps count only in MODE_STANDARD, with no panel counted as shown, and for an existing
        // slot.
        if (ControllerMode != BaseControllerMode.MODE_STANDARD || numberOfUiPanelIsShownAtTheMoment > 0 || SlotId < 0 || SlotId >= SlotList.Count)
        {
            return;
        }
        // Before the tutorial is seen only TutorialStandardSlotId can be chosen; a negative id
        // lifts that lock.
        if (!GetTutorialSeen() && BaseBuildingConfig.Instance.TutorialStandardSlotId >= 0 && SlotId != BaseBuildingConfig.Instance.TutorialStandardSlotId)
        {
            return;
        }

        selectedSlotIndex = SlotId;
        BaseSlot Slot = SlotList[SlotId];

        if (Slot.BuildingType == BaseBuildingType.BUILDING_NONE)
        {
            BuildingListPanel.ShowBuildingList();
        }
        else
        {
            // Pays out every building that grinds this building's resource, not only this slot.
            CollectResources(GetBuildingConfig(Slot.BuildingType).GrindType);
            // Any construction going on shows its panel, even when another building was tapped.
            if (SlotBeingBuiltIndex != -1)
            {
                ShowUpgradeInProgressPanel();
            }
            else
            {
                ShowUpgradePanel(Slot);
            }
        }

        TypewriterUpdate();
    }

    public void StartBuilding(BaseBuildingType BuildingType)
    {
        if (selectedSlotIndex == -1)
        {
            return;
        }
        BaseSlot Slot = SlotList[selectedSlotIndex];
        Slot.BuildingType = BuildingType;
        // LastLevel keeps the level before the build; Level itself is raised only in
        // CompleteBuilding.
        Slot.LastLevel = Slot.Level;
        BeginConstruction(Slot);

        BuildingListPanel.HideBuildingList();
        selectedSlotIndex = -1;
        TypewriterUpdate();
    }

    /// <summary>
    /// Starts the next level of the selected building; Instant finishes it at once.
    /// </summary>
    public void UpgradeBuilding(bool Instant)
    {
        if (selectedSlotIndex == -1)
        {
            return;
        }
        BaseSlot Slot = SlotList[selectedSlotIndex];
        BuildingConfig Config = GetBuildingConfig(Slot.BuildingType);
        // Refused at the configured maximum level or while this slot is already building.
        if (Slot.Level >= Config.MaximumBuildLevel || Slot.State == BaseSlotState.STATE_BUILDING)
        {
            return;
        }

        // With Instant the construction starts and completes in this call, so grinding stops and
        // restarts from now and the slot's building is swapped twice.
        BeginConstruction(Slot);
        if (Instant)
        {
            CompleteBuilding(Slot);
        }
        HideUpgradePanel();
    }

    /// <summary>
    /// Pays gems instead of waiting: for the construction going on, or else for the whole next
    /// level of the selected building.
    /// </summary>
    public void InstantUpgradeBuilding()
    {
        // The construction going on takes precedence over the selected slot. When spendGems
        // returns false, the gems shop opens at section 2 and nothing is built.
        if (SlotBeingBuiltIndex != -1)
        {
            BaseSlot Slot = SlotList[SlotBeingBuiltIndex];
            if (!GameData.Instance.spendGems(GetInstantFinishPrice(Slot)))
            {
                ShowGemsShop(2);
                return;
            }
            CompleteBuilding(Slot);
            HideUpgradeInProgressPanel();
        }
        else if (selectedSlotIndex != -1)
        {
            BaseSlot Slot = SlotList[selectedSlotIndex];
            if (!GameData.Instance.spendGems(GetInstantUpgradePrice(GetBuildingConfig(Slot.BuildingType), Slot.Level)))
            {
                ShowGemsShop(2);
                return;
            }
            UpgradeBuilding(true);
        }

        // Runs on both paths, and also when neither index is set.
        GemsAmountDecreesedFX();
        GemsAmountTextUpdate();
        GameData.Instance.savePlayerData();
    }

    /// <summary>
    /// The slot starts building its next level. Its crystals are collected first and grinding
    /// stops until the work is done. During the tutorial the work is done at once.
    /// </summary>
    private void BeginConstruction(BaseSlot Slot)
    {
        BuildingConfig Config = GetBuildingConfig(Slot.BuildingType);
        long Now = GetUtcNow();

        // Collecting first pays the grind up to now; StopGrinding then freezes the slot at Now, so
        // construction time earns nothing.
        CollectResources(Config.GrindType);
        StopGrinding(Slot, Now);

        // LastState keeps the state from before the construction.
        Slot.LastState = Slot.State;
        Slot.State = BaseSlotState.STATE_BUILDING;
        Slot.BuildTimeStart = Now;
        // Before the tutorial is seen, or with time gates off, the end equals the start and the
        // next Update completes it. Example: 2 hours of build time at Now 1000 gives BuildTimeEnd
        // 8200.
        Slot.BuildTimeEnd = Now + (timeGatesEnabled && GetTutorialSeen() ? GetBuildSeconds(Config, Slot.Level) : 0);
        SlotBeingBuiltIndex = Slot.Id;

        CreateSlotObject(Slot);
        SaveSlots();
        UpdateMenuNotification();
    }

    private void UpdateConstructions()
    {
        if (SlotBeingBuiltIndex == -1)
        {
            return;
        }
        BaseSlot Slot = SlotList[SlotBeingBuiltIndex];
        if (Slot.State == BaseSlotState.STATE_BUILDING && GetUtcNow() >= Slot.BuildTimeEnd)
        {
            CompleteBuilding(Slot);
        }
    }

    private void CompleteBuilding(BaseSlot Slot)
    {
        BuildingConfig Config = GetBuildingConfig(Slot.BuildingType);
        long Now = GetUtcNow();

        Slot.LastLevel = Slot.Level;
        Slot.Level++;
        // MaxLevel is refreshed from the config on every completion.
        Slot.MaxLevel = Config.MaximumBuildLevel;
        Slot.LastState = Slot.State;
        Slot.State = BaseSlotState.STATE_COMPLETE;
        Slot.LastBuildTimeEnd = Now;
        Slot.BuildTimeStart = -1;
        Slot.BuildTimeEnd = -1;
        // A finished level comes back at full health and no longer disabled.
        Slot.MaxHealth = GetBuildingMaxHealth(Config, Slot.Level);
        Slot.CurrentHealth = Slot.MaxHealth;
        Slot.IsDisabled = false;
        // Grinding buildings start a fresh grind from now with no pause time; nothing from before
        // the construction carries over.
        if (IsGrindingBuilding(Config))
        {
            Slot.IsGrinding = true;
            Slot.GrindTimeStart = Now;
            Slot.GrindTimeEnd = -1;
            Slot.GrindPauseTotal = 0;
        }
        SlotBeingBuiltIndex = -1;
        // UpdateMenuNotification counts this while it is 0 or more; this class only sets it.
        Data.BuildingCompletedSlotIdForNotification = Slot.Id;

        // The first completion marks the tutorial seen, which also unlocks taps on every slot and
        // lets AttacksActive become true.
        if (!Data.TutorialSeen)
        {
            Data.TutorialSeen = true;
            if (Tutorial != null)
            {
                Tutorial.SetRunning(false);
            }
        }

        CreateSlotObject(Slot);
        SaveSlots();
        UpdateMenuNotification();
        TypewriterUpdate();
    }

    public BuildingBeingBuilt GetBuildingBeingBuilt()
    {
        BuildingBeingBuilt Result = new BuildingBeingBuilt();
        // With nothing built the type is BUILDING_NONE and the name empty; Level is the level
        // before the construction.
        Result.BuildingType = BaseBuildingType.BUILDING_NONE;
        Result.Name = string.Empty;
        if (SlotBeingBuiltIndex != -1)
        {
            BaseSlot Slot = SlotList[SlotBeingBuiltIndex];
            Result.Level = Slot.Level;
            Result.Name = Localizer.text(GetBuildingConfig(Slot.BuildingType).Name);
            Result.BuildingType = Slot.BuildingType;
            Result.TimeLeft = Math.Max(0, Slot.BuildTimeEnd - GetUtcNow());
        }
        return Result;
    }

    public Texture GetBuildingIconFromSlotId(int SlotId)
    {
        BaseSlot Slot = SlotList[SlotId];
        if (BaseBuildingRenderedTextures.Instance == null)
        {
            return null;
        }
        // Empty slots and level 0 ask for the level-1 icon.
        return BaseBuildingRenderedTextures.Instance.GetBuildingIconTexture(Slot.BuildingType, Mathf.Max(1, Slot.Level));
    }

    public string GetBuildingNameFromSlotId(int SlotId)
    {
        BuildingConfig Config = GetBuildingConfig(SlotList[SlotId].BuildingType);
        // An unset config name gives an empty string instead of a lookup.
        return string.IsNullOrEmpty(Config.Name) ? string.Empty : Localizer.text(Config.Name);
    }

    /// <summary>
    /// The slot's object, then its building as a child tagged "BaseBuilding": the level's model,
    /// with the in-progress material while built, the destroyed model when destroyed, and the
    /// disabled effect on top when disabled.
    /// </summary>
    private void CreateSlotObject(BaseSlot Slot)
    {
        BaseBuildingConfig Config = BaseBuildingConfig.Instance;
        // The slot object is made once and kept; later calls only swap the building beneath it.
        if (Slot.Object == null)
        {
            string SlotPrefabPath = Slot.Type == BaseSlotType.TYPE_DEFENSE ? Config.DefenceSlotPrefabPath : Slot.Type == BaseSlotType.TYPE_DRONE ? Config.DroneSlotPrefabPath : Config.StandardSlotPrefabPath;
            Slot.Object = Instantiate(Resources.Load(SlotPrefabPath)) as GameObject;
            Slot.Object.name = Slot.Name;
            Slot.Object.transform.position = Slot.Position;
            Slot.Object.transform.eulerAngles = Slot.Rotation;
            BaseSlotActivityHandler Handler = Slot.Object.AddComponent<BaseSlotActivityHandler>();
            Handler.SlotId = Slot.Id;
            Handler.Controller = this;
        }

        // Every child tagged BaseBuilding goes, so repeated calls leave one building. Unity's
        // Destroy takes effect at the end of the frame, so the old one still exists until then.
        foreach (Transform Child in Slot.Object.transform)
        {
            if (Child.gameObject.tag == "BaseBuilding")
            {
                Destroy(Child.gameObject);
            }
        }

        if (Slot.BuildingType == BaseBuildingType.BUILDING_NONE)
        {
            return;
        }

        BuildingConfig BuildingCfg = GetBuildingConfig(Slot.BuildingType);
        GameObject Building;
        // A destroyed slot whose config has no destroyed prefab shows its normal level model.
        if (Slot.State == BaseSlotState.STATE_DESTROYED && BuildingCfg.BuildingDestroyedPrefab != null)
        {
            Building = Instantiate(BuildingCfg.BuildingDestroyedPrefab);
        }
        else
        {
            // A construction shows the level being built. Example: Level 2 under construction with
            // three paths reads Paths[2]; levels past the table use the last path, level 0 the
            // first.
            int ModelLevel = Slot.State == BaseSlotState.STATE_BUILDING ? Slot.Level + 1 : Slot.Level;
            string[] Paths = BuildingCfg.BuildingPrefabsPaths;
            // With no paths, the type's enum name is loaded as the resource path.
            string Path = Paths != null && Paths.Length > 0 ? Paths[Mathf.Clamp(ModelLevel - 1, 0, Paths.Length - 1)] : Slot.BuildingType.ToString();
            Building = Instantiate(Resources.Load(Path)) as GameObject;
        }

        Building.tag = "BaseBuilding";
        Building.transform.SetParent(Slot.Object.transform, false);
        Building.transform.localPosition = Vector3.zero;
        Building.transform.eulerAngles = Slot.BuildingRotation;
        // A zero BuildingScale keeps the prefab's own scale.
        if (Config.BuildingScale != Vector3.zero)
        {
            Building.transform.localScale = Config.BuildingScale;
        }

        Material OverrideMaterial = null;
        // In the menu every building gets the menu material; in the base only one under
        // construction gets the in-progress material.
        if (ControllerMode == BaseControllerMode.MODE_MENU)
        {
            OverrideMaterial = Config.BaseInMenuOverrideMaterial;
        }
        else if (Slot.State == BaseSlotState.STATE_BUILDING)
        {
            OverrideMaterial = BuildingCfg.BuildingInProgressMaterial;
        }
        if (OverrideMaterial != null)
        {
            foreach (Renderer BuildingRenderer in Building.GetComponentsInChildren<Renderer>())
            {
                BuildingRenderer.material = OverrideMaterial;
            }
        }

        if (Slot.IsDisabled && !string.IsNullOrEmpty(Config.DisabledBuildingFXAddOnPrefabPath))
        {
            GameObject DisabledFX = Instantiate(Resources.Load(Config.DisabledBuildingFXAddOnPrefabPath)) as GameObject;
            DisabledFX.transform.SetParent(Building.transform, false);
            DisabledFX.transform.localPosition = Config.DisabledBuildingFXAddOnPrefabPosition;
        }

        BaseBuildingBuildingTouchControll TouchControl = Building.AddComponent<BaseBuildingBuildingTouchControll>();
        TouchControl.SetParentSlotId(Slot.Id);
        TouchControl.SetSlotActivityHandler(Slot.Object.GetComponent<BaseSlotActivityHandler>());

        // Buildings that can be hit in a defence lose their health there.
        HealthHandler Health = Building.GetComponentInChildren<HealthHandler>();
        // Health is wired only for complete buildings with a positive max; a saved CurrentHealth
        // of 0 or less starts at full. The death callback captures this slot, so that building's
        // death marks it destroyed.
        if (Health != null && Slot.MaxHealth > 0 && Slot.State == BaseSlotState.STATE_COMPLETE)
        {
            Health.setMaxHealth((int)Slot.MaxHealth);
            Health.setHealth(Slot.CurrentHealth > 0 ? Slot.CurrentHealth : Slot.MaxHealth);
            Health.addOnDeathCallback(() => OnBuildingDestroyed(Slot));
        }
    }

    private void OnBuildingDestroyed(BaseSlot Slot)
    {
        // Grinding stops at the moment of death; it starts again through RepairBuildings or when a
        // new level completes.
        StopGrinding(Slot, GetUtcNow());
        Slot.LastState = Slot.State;
        Slot.State = BaseSlotState.STATE_DESTROYED;
        Slot.CurrentHealth = 0;
        CreateSlotObject(Slot);
        SaveSlots();
    }

    /// <summary>
    /// Destroyed and disabled buildings work again at full health.
    /// </summary>
    private void RepairBuildings()
    {
        long Now = GetUtcNow();
        foreach (BaseSlot Slot in SlotList)
        {
            // Only destroyed or disabled slots are touched.
            if (Slot.State != BaseSlotState.STATE_DESTROYED && !Slot.IsDisabled)
            {
                continue;
            }
            if (Slot.State == BaseSlotState.STATE_DESTROYED)
            {
                Slot.LastState = Slot.State;
                Slot.State = BaseSlotState.STATE_COMPLETE;
            }
            Slot.IsDisabled = false;
            Slot.CurrentHealth = Slot.MaxHealth;
            // For a slot with a recorded stop, ResumeGrinding adds the stopped time to
            // GrindPauseTotal, so the downtime earns nothing.
            ResumeGrinding(Slot, Now);
            CreateSlotObject(Slot);
        }
    }

    public void SetBuildingsHandlersActive(bool Active)
    {
        foreach (BaseSlot Slot in SlotList)
        {
            if (Slot.Object == null)
            {
                continue;
            }
            // Inactive turrets are included, so every turret is switched whatever its object's
            // state.
            foreach (TurretAI Turret in Slot.Object.GetComponentsInChildren<TurretAI>(true))
            {
                Turret.enabled = Active;
            }
        }
    }

    public void SetBaseShaderParams()
    {
        Vector3 Center = BaseBuildingConfig.Instance.BaseCenter;
        // The base centre goes to every shader as the global _BaseCenter, with w 0.
        Shader.SetGlobalVector("_BaseCenter", new Vector4(Center.x, Center.y, Center.z, 0f));
    }

    private void SaveSlots()
    {
        // The saved list is replaced from SlotList as a whole, and player data is written at once
        // on every call.
        Data.Slots = new List<BaseBuilderSlotData>();
        foreach (BaseSlot Slot in SlotList)
        {
            BaseBuilderSlotData Saved = new BaseBuilderSlotData();
            Saved.FillInWithSlotData(Slot);
            Saved.MaxHealth = Slot.MaxHealth;
            Data.Slots.Add(Saved);
        }
        GameData.Instance.savePlayerData();
    }

    private void TypewriterUpdate()
    {
        if (OnBuildingTypewriterUpdateAction != null)
        {
            OnBuildingTypewriterUpdateAction();
        }
    }

    #endregion

    #region Grinding

    private static bool IsGrindingBuilding(BuildingConfig Config)
    {
        // A building grinds only with a resource type and at least one grind level.
        return Config.GrindType != BuildingResourceType.RESOURCE_NONE && Config.GrindLevelsAsArray != null && Config.GrindLevelsAsArray.Length > 0;
    }

    /// <summary>
    /// What the slot has ground since its last collection, not counting paused time.
    /// </summary>
    private float GetSlotGrinded(BaseSlot Slot, BuildingConfig Config, long Now)
    {
        // A negative GrindTimeStart means no grind has been started.
        if (!IsGrindingBuilding(Config) || Slot.Level < 1 || Slot.GrindTimeStart < 0)
        {
            return 0f;
        }
        // A stopped slot counts only up to GrindTimeEnd; paused seconds are taken off, and a
        // negative span counts as zero.
        long End = Slot.IsGrinding ? Now : Slot.GrindTimeEnd;
        long Seconds = Math.Max(0, End - Slot.GrindTimeStart - Slot.GrindPauseTotal);
        // Levels past the grind table use its last entry. Example: 0.01 per second, started at
        // 1000 with 200 paused, now 4600: (4600 - 1000 - 200) × 0.01 = 34.
        BuildingGrindConfig Grind = Config.GrindLevelsAsArray[Mathf.Min(Slot.Level, Config.GrindLevelsAsArray.Length) - 1];
        return Seconds * GrindAmountPerSecond(Grind.TimeUnit, Grind.TimeUnitsAmount, Grind.AmountPerTime);
    }

    /// <summary>
    /// Everything the buildings have ground and not yet handed over, before the storage cap.
    /// </summary>
    public int GetGrindedOffline(BuildingResourceType ResourceType)
    {
        long Now = GetUtcNow();
        // Summed as a float and truncated once, so fractions from several slots can add up to a
        // whole unit.
        float Total = 0f;
        foreach (BaseSlot Slot in SlotList)
        {
            BuildingConfig Config = GetBuildingConfig(Slot.BuildingType);
            if (Config.GrindType == ResourceType)
            {
                Total += GetSlotGrinded(Slot, Config, Now);
            }
        }
        return (int)Total;
    }

    /// <summary>
    /// The base storage of the resource plus the capacity of every storage building's level.
    /// </summary>
    public int GetMaximumStorageCapacity(BuildingResourceType ResourceType)
    {
        int Capacity = 0;
        foreach (ResourceAmountConfig Amount in BaseBuildingConfig.Instance.MaximumResourceCapacity)
        {
            if (Amount.GrindType == ResourceType)
            {
                Capacity += Amount.Amount;
            }
        }
        foreach (BaseSlot Slot in SlotList)
        {
            // Empty, unbuilt and destroyed slots add no storage; disabled ones still do.
            if (Slot.BuildingType == BaseBuildingType.BUILDING_NONE || Slot.Level < 1 || Slot.State == BaseSlotState.STATE_DESTROYED)
            {
                continue;
            }
            BuildingConfig Config = GetBuildingConfig(Slot.BuildingType);
            // Storage entries are 1-based against Level and add only when their resource matches.
            if (Config.StorageLevelsAsArray != null && Slot.Level <= Config.StorageLevelsAsArray.Length && Config.StorageLevelsAsArray[Slot.Level - 1].GrindType == ResourceType)
            {
                Capacity += Config.StorageLevelsAsArray[Slot.Level - 1].GrindStorageCapacity;
            }
        }
        return Capacity;
    }

    /// <summary>
    /// Hands what the buildings have ground, up to the storage cap, to the player; the rest is
    /// lost and every grinder starts again from now.
    /// </summary>
    private void CollectResources(BuildingResourceType ResourceType)
    {
        if (ResourceType == BuildingResourceType.RESOURCE_NONE)
        {
            return;
        }
        // Example: 520 ground against a cap of 500 pays 500, and the other 20 are lost when the
        // grinders restart below.
        int Amount = Mathf.Min(GetGrindedOffline(ResourceType), GetMaximumStorageCapacity(ResourceType));
        long Now = GetUtcNow();
        foreach (BaseSlot Slot in SlotList)
        {
            BuildingConfig Config = GetBuildingConfig(Slot.BuildingType);
            // Every grinder of the type restarts from now; a stopped one also moves GrindTimeEnd
            // to now, so it counts zero until it resumes.
            if (Config.GrindType == ResourceType && IsGrindingBuilding(Config) && Slot.GrindTimeStart >= 0)
            {
                Slot.GrindTimeStart = Now;
                Slot.GrindPauseTotal = 0;
                if (!Slot.IsGrinding)
                {
                    Slot.GrindTimeEnd = Now;
                }
            }
        }
        if (Amount > 0)
        {
            GameData.Instance.addCrystals(Amount, "BaseGrind");
            CrystalsAmountIncreasedFX();
            ResourceAmountTextUpdate();
        }
        // Saved even when nothing was paid, since the grind times changed.
        SaveSlots();
    }

    private void StopGrinding(BaseSlot Slot, long Now)
    {
        // An already stopped slot keeps its first stop time.
        if (Slot.IsGrinding)
        {
            Slot.IsGrinding = false;
            Slot.GrindTimeEnd = Now;
        }
    }

    private void ResumeGrinding(BaseSlot Slot, long Now)
    {
        if (Slot.IsGrinding || !IsGrindingBuilding(GetBuildingConfig(Slot.BuildingType)) || Slot.Level < 1)
        {
            return;
        }
        // With a known start and stop, the gap joins GrindPauseTotal and the old start keeps
        // counting. Example: started 1000, stopped 2000, resumed 2500: pause 500, and at 3000 it
        // has ground 1500 seconds' worth.
        if (Slot.GrindTimeStart >= 0 && Slot.GrindTimeEnd >= 0)
        {
            Slot.GrindPauseTotal += Now - Slot.GrindTimeEnd;
        }
        else
        {
            // Otherwise a fresh grind starts now.
            Slot.GrindTimeStart = Now;
            Slot.GrindPauseTotal = 0;
        }
        Slot.GrindTimeEnd = -1;
        Slot.IsGrinding = true;
    }

    #endregion

    #region Attacks

    /// <summary>
    /// Attacks come once the base is open to the player and its tutorial is done.
    /// </summary>
    private bool AttacksActive()
    {
        // Checked on every call, so reaching the unlock level starts the schedule without a
        // reload.
        return baseEnabled && GetTutorialSeen()
            && GameData.Instance.getPlayerLevel() >= BaseBuildingConfig.Instance.BaseBuildingUnlockLevel
            && BaseBuildingConfig.Instance.AttackHours != null && BaseBuildingConfig.Instance.AttackHours.Length > 0;
    }

    private long GetAttackLength()
    {
        return TimeUnitToSeconds(BaseBuildingConfig.Instance.AttackTimeUnit, BaseBuildingConfig.Instance.AttackTimeLength);
    }

    private long GetMinimumAttackGap()
    {
        return TimeUnitToSeconds(BaseBuildingConfig.Instance.MinimumAttackGapTimeUnit, BaseBuildingConfig.Instance.MinimumAttackGapTimeValue);
    }

    /// <summary>
    /// The first attack of the daily schedule (AttackHours, "HH:MM" local time) starting at or
    /// after the given time.
    /// </summary>
    private BaseAttack GetNextScheduledAttack(long After)
    {
        string[] Hours = BaseBuildingConfig.Instance.AttackHours;
        // The calendar date in local time of After.
        DateTime Day = DateTimeOffset.FromUnixTimeSeconds(After).ToLocalTime().Date;
        BaseAttack Best = null;
        // The day before, the day of and the day after After are tried in order; the first day
        // with a start at or after After gives its earliest such start. Example: with 08:00 and
        // 20:00, noon gives 20:00 that day with ConfigIndex 1, and 21:00 gives 08:00 the next day.
        for (int d = -1; d <= 1 && Best == null; d++)
        {
            for (int i = 0; i < Hours.Length; i++)
            {
                // Entries are read as HH or HH:MM; int.Parse throws on anything else.
                string[] Parts = Hours[i].Split(':');
                DateTime Time = Day.AddDays(d).AddHours(int.Parse(Parts[0])).AddMinutes(Parts.Length > 1 ? int.Parse(Parts[1]) : 0);
                // Local wall-clock time turned into Unix seconds.
                long Start = new DateTimeOffset(DateTime.SpecifyKind(Time, DateTimeKind.Local)).ToUnixTimeSeconds();
                if (Start >= After && (Best == null || Start < Best.Start))
                {
                    Best = new BaseAttack { Start = Start, End = Start + GetAttackLength(), ConfigIndex = i, State = BaseAttackState.ATTACK_NOTPLAYED };
                }
            }
        }
        return Best;
    }

    /// <summary>
    /// Attacks begin at least the minimum gap after the last settled one.
    /// </summary>
    private long GetFirstUnsettledAttackTime(long Now)
    {
        if (Data.LastClaimedResultTime <= 0)
        {
            // The first time attacks are active nothing is owed from before.
            Data.LastClaimedResultTime = Now;
            GameData.Instance.savePlayerData();
        }
        // Example: last settled at 10000 with a 4-hour gap: attacks starting before 24400 are not
        // counted.
        return Data.LastClaimedResultTime + GetMinimumAttackGap();
    }

    private int CountEndedAttacks(long Now)
    {
        if (!AttacksActive())
        {
            return 0;
        }
        int Count = 0;
        BaseAttack Attack = GetNextScheduledAttack(GetFirstUnsettledAttackTime(Now));
        // Each step searches from one second after the previous start, so every attack counts
        // once; the loop stops at the first one not yet ended.
        while (Attack != null && Attack.End <= Now)
        {
            Count++;
            Attack = GetNextScheduledAttack(Attack.Start + 1);
        }
        return Count;
    }

    private long LastEndedAttackEnd(long Now)
    {
        // Walks the same chain as CountEndedAttacks; with none ended it returns
        // LastClaimedResultTime.
        long End = Data.LastClaimedResultTime;
        BaseAttack Attack = GetNextScheduledAttack(GetFirstUnsettledAttackTime(Now));
        while (Attack != null && Attack.End <= Now)
        {
            End = Attack.End;
            Attack = GetNextScheduledAttack(Attack.Start + 1);
        }
        return End;
    }

    /// <summary>
    /// The attack going on or the next one to come (kept in the saved data), null while attacks
    /// are not active.
    /// </summary>
    public BaseAttack GetBaseAttack()
    {
        if (!AttacksActive())
        {
            return null;
        }
        long Now = GetUtcNow();
        BaseAttack Attack = GetNextScheduledAttack(GetFirstUnsettledAttackTime(Now));
        // Ended attacks are skipped, leaving the one under way or the next to come.
        while (Attack != null && Attack.End <= Now)
        {
            Attack = GetNextScheduledAttack(Attack.Start + 1);
        }
        if (Attack == null)
        {
            return null;
        }
        // The saved attack is replaced only when its start differs, so its State survives repeated
        // calls; a new one starts as ATTACK_NOTPLAYED.
        if (Data.CurrentAttack == null || Data.CurrentAttack.Start != Attack.Start)
        {
            Data.CurrentAttack = Attack;
            GameData.Instance.savePlayerData();
        }
        return Data.CurrentAttack;
    }

    public bool IsBaseUnderAttack()
    {
        BaseAttack Attack = GetBaseAttack();
        // ATTACK_FINISHED keeps an attack that has begun from counting.
        return Attack != null && Attack.Start <= GetUtcNow() && Attack.State != BaseAttackState.ATTACK_FINISHED;
    }

    /// <summary>
    /// Attacks that ended without being settled.
    /// </summary>
    public int GetOutstandingAttackResultsCount()
    {
        // Falls once FinishAttackFromMenu or a finished defence moves LastClaimedResultTime
        // forward.
        return CountEndedAttacks(GetUtcNow());
    }

    /// <summary>
    /// The table row for the player's level: the one with the highest Level not above it, else
    /// the first row; default values for an empty table.
    /// </summary>
    private static T GetParamsForLevel<T>(T[] Table, Func<T, int> LevelOf)
    {
        if (Table == null || Table.Length == 0)
        {
            return default(T);
        }
        int PlayerLevel = GameData.Instance.getPlayerLevel();
        // Example: rows at levels 1, 5 and 10 with player level 7 give the level-5 row; when no
        // row's level is at or below the player's, the first row is used.
        T Result = Table[0];
        int BestLevel = int.MinValue;
        for (int i = 0; i < Table.Length; i++)
        {
            int Level = LevelOf(Table[i]);
            if (Level <= PlayerLevel && Level > BestLevel)
            {
                Result = Table[i];
                BestLevel = Level;
            }
        }
        return Result;
    }

    private static float RandomBetween(float Min, float Max)
    {
        return UnityEngine.Random.Range(Min, Max);
    }

    private BaseAttackReward RollReward(float Multiplier)
    {
        BaseAttackRewardTableElement Row = GetParamsForLevel(BaseBuildingConfig.Instance.RewardsTable, x => x.Level);
        BaseAttackReward Reward = new BaseAttackReward();
        Reward.IsActive = true;
        // Both amounts are drawn separately from the row for the player's level, scaled, then
        // truncated. Example: SC 100 to 200 rolled at 150 with multiplier 1.5 gives 225.
        Reward.SC = (int)(RandomBetween(Row.SCMin, Row.SCMax) * Multiplier);
        Reward.Resource = (int)(RandomBetween(Row.ResMin, Row.ResMax) * Multiplier);
        return Reward;
    }

    /// <summary>
    /// A working building picked at random, weighted by its config's damage frequency; -1 when
    /// none can be hit.
    /// </summary>
    private int PickBuildingToDamage()
    {
        List<int> Candidates = new List<int>();
        List<float> Weights = new List<float>();
        float Total = 0f;
        foreach (BaseSlot Slot in SlotList)
        {
            if (Slot.BuildingType == BaseBuildingType.BUILDING_NONE || Slot.Level < 1 || Slot.IsDisabled || Slot.State == BaseSlotState.STATE_DESTROYED)
            {
                continue;
            }
            // Negative frequencies count as 0.
            float Weight = Mathf.Max(0, GetBuildingConfig(Slot.BuildingType).DamageFrequencyForProbability);
            Candidates.Add(Slot.Id);
            Weights.Add(Weight);
            Total += Weight;
        }
        if (Candidates.Count == 0)
        {
            return -1;
        }
        // When every weight is 0, each candidate is equally likely.
        if (Total <= 0f)
        {
            return Candidates[UnityEngine.Random.Range(0, Candidates.Count)];
        }
        return Candidates[Utils.PickRandomIndex(Weights)];
    }

    /// <summary>
    /// One attack fought without the player: the attack's strength against the points of the
    /// working buildings, each drawn from the tables for the player's level. A win gives the
    /// reward, a loss disables one building.
    /// </summary>
    private BaseSingleAttackResult ResolveAutoAttack()
    {
        BaseBuildingConfig Config = BaseBuildingConfig.Instance;
        BaseAttackAndDefenceParam AttackParam = GetParamsForLevel(Config.AttackParamsTable, x => x.Level);
        BaseAttackAndDefenceParam DefenceParam = GetParamsForLevel(Config.DefenceParamsTable, x => x.Level);

        float DefencePoints = 0f;
        foreach (BaseSlot Slot in SlotList)
        {
            if (Slot.BuildingType == BaseBuildingType.BUILDING_NONE || Slot.Level < 1 || Slot.IsDisabled || Slot.State == BaseSlotState.STATE_DESTROYED)
            {
                continue;
            }
            List<int> Points = GetBuildingConfig(Slot.BuildingType).BuildingPoints;
            if (Points != null && Points.Count > 0)
            {
                // Points are 1-based against Level and capped at the last entry; disabled and
                // destroyed buildings add none.
                DefencePoints += Points[Mathf.Min(Slot.Level, Points.Count) - 1];
            }
        }

        // Attack strength is a plain random draw, while defence is the points times a random
        // factor.
        float AttackStrength = RandomBetween(AttackParam.MinRandom, AttackParam.MaxRandom);
        float DefenceStrength = DefencePoints * RandomBetween(DefenceParam.MinRandom, DefenceParam.MaxRandom);

        BaseSingleAttackResult Result = new BaseSingleAttackResult();
        Result.DamagedSlots = new List<int>();
        // A tie is a win. Example: 40 points × 0.8 = 32 beats an attack of 30.
        Result.IsWin = DefenceStrength >= AttackStrength;
        if (Result.IsWin)
        {
            Result.Reward = RollReward(1f);
        }
        else
        {
            int Damaged = PickBuildingToDamage();
            if (Damaged != -1)
            {
                BaseSlot Slot = SlotList[Damaged];
                // Disabled at once, so later attacks in the same batch meet less defence and
                // cannot pick this slot again.
                Slot.IsDisabled = true;
                StopGrinding(Slot, GetUtcNow());
                Result.DamagedSlots.Add(Damaged);
            }
        }
        return Result;
    }

    /// <summary>
    /// Fights the given number of attacks without the player and applies them: damaged
    /// buildings are disabled, rewards are paid.
    /// </summary>
    public BaseAttackResults GenerateAutoAttackResults(int NumberOfAttacks)
    {
        BaseAttackResults Results = new BaseAttackResults();
        Results.DamagedSlots = new List<int>();
        for (int i = 0; i < NumberOfAttacks; i++)
        {
            BaseSingleAttackResult Single = ResolveAutoAttack();
            if (Single.IsWin)
            {
                Results.Won++;
                Results.TotalSC += Single.Reward.SC;
                Results.TotalResource += Single.Reward.Resource;
            }
            else
            {
                Results.Lost++;
            }
            foreach (int SlotId in Single.DamagedSlots)
            {
                if (!Results.DamagedSlots.Contains(SlotId))
                {
                    Results.DamagedSlots.Add(SlotId);
                }
            }
        }

        // Rewards are paid once, as totals after every attack.
        if (Results.TotalSC > 0)
        {
            GameData.Instance.addCoins(Results.TotalSC, "BaseDefence", true);
        }
        if (Results.TotalResource > 0)
        {
            GameData.Instance.addCrystals(Results.TotalResource, "BaseDefence");
        }
        // Only slots with a spawned object are redrawn; SaveSlots keeps the disabled flags either
        // way.
        foreach (int SlotId in Results.DamagedSlots)
        {
            if (SlotList[SlotId].Object != null)
            {
                CreateSlotObject(SlotList[SlotId]);
            }
        }
        SaveSlots();
        return Results;
    }

    /// <summary>
    /// Settles the attacks shown in the menu's results, the one going on included.
    /// </summary>
    public void FinishAttackFromMenu()
    {
        // The next search starts a minimum gap from now, which settles every attack ended so far
        // and the one under way.
        Data.LastClaimedResultTime = GetUtcNow();
        Data.CurrentAttack = null;
        GameData.Instance.savePlayerData();
        UpdateMenuNotification();
    }

    /// <summary>
    /// The defence fought by the player: enemy capsules land at the spawn points and keep
    /// sending enemies until the kill objective (the attack's enemy count) is met.
    /// </summary>
    private void StartLiveAttack()
    {
        BaseBuildingConfig Config = BaseBuildingConfig.Instance;
        BaseAttack Attack = GetBaseAttack();
        // GetBaseAttack returns the saved CurrentAttack, so this State goes into the save.
        Attack.State = BaseAttackState.ATTACK_PLAYING;
        GameData.Instance.savePlayerData();

        liveAttackRunning = true;
        NextReviveForAdIfAvailable = true;
        capsuleEnemiesFailedToSpawn = 0;
        liveAttackReward = new BaseAttackReward();
        // Kills from here on count toward liveAttackEnemiesToKill.
        GameData.Instance.resetSessionKillCount();

        float Level = GameData.Instance.getPlayerLevel();
        // An override applies only when AttackConfigOverride matches AttackHours one to one and
        // its entry for this attack's ConfigIndex is enabled.
        bool Override = Config.AttackConfigOverride != null && Config.AttackConfigOverride.Length == Config.AttackHours.Length
            && Config.AttackConfigOverride[Attack.ConfigIndex].OverrideEnabled;
        BaseAttackEnemiesConfig Enemies = Override ? Config.AttackConfigOverride[Attack.ConfigIndex] : new BaseAttackEnemiesConfig();

        // Otherwise the level curves decide; the kill count and the capsule count are both at
        // least 1.
        liveAttackEnemiesToKill = Mathf.Max(1, (int)(Override ? Enemies.enemiesLimit : Config.enemiesLimitCurve.Evaluate(Level)));
        int Capsules = Mathf.Max(1, (int)(Override ? Enemies.capsulesDroppedAtOnce : Config.capsulesDroppedAtOnceCurve.Evaluate(Level)));
        Vector3[] SpawnPoints = Config.GetEnemySpawnPoints(!GetTutorialSeen());

        // With no spawn points no capsule is made.
        for (int i = 0; i < Capsules && SpawnPoints.Length > 0; i++)
        {
            GameObject Capsule = Instantiate(Resources.Load(Config.EnemyCapsulePrefabPath)) as GameObject;
            // Capsules beyond the spawn points reuse them in turn: 5 capsules on 3 points land at
            // 0, 1, 2, 0, 1.
            Capsule.transform.position = SpawnPoints[i % SpawnPoints.Length];
            BaseBuildingEnemySpawner Spawner = Capsule.GetComponent<BaseBuildingEnemySpawner>();
            if (Spawner == null)
            {
                Spawner = Capsule.AddComponent<BaseBuildingEnemySpawner>();
            }
            Spawner.numberOfWaves = -1;
            // With an override, its enemy limit is divided among the capsules.
            Spawner.enemiesLimitCurve = Override ? FlatCurve(Enemies.enemiesLimit / Capsules) : Config.enemiesLimitCurve;
            Spawner.smallEnemiesPerWaveCurve = Override ? FlatCurve(Enemies.smallEnemiesPerWave) : Config.smallEnemiesPerWaveCurve;
            Spawner.largeEnemiesPerWaveCurve = Override ? FlatCurve(Enemies.largeEnemiesPerWave) : Config.largeEnemiesPerWaveCurve;
            Spawner.smallEnemiesPerGroupCurve = Override ? FlatCurve(Enemies.smallEnemiesPerGroup) : Config.smallEnemiesPerGroupCurve;
            Spawner.waveIntervalCurve = Override ? FlatCurve(Enemies.waveInterval) : Config.waveIntervalCurve;
            Spawner.healthMultiplier = Config.enemyHealthMultiplier.Evaluate(Level);
            Spawner.setActive(true);
            enemyCapsules.Add(Capsule);
        }

        SetBuildingsHandlersActive(true);
        if (BaseBuildingMissionController.Instance != null)
        {
            BaseBuildingMissionController.Instance.StartBaseMission(liveAttackEnemiesToKill);
        }
    }

    private static AnimationCurve FlatCurve(float Value)
    {
        // The same value from 0 to 1000, so evaluating it at any level in that range gives Value.
        return new AnimationCurve(new Keyframe(0f, Value), new Keyframe(1000f, Value));
    }

    public void AddCapsuleEnemiesFailedToSpawn(int Amount)
    {
        capsuleEnemiesFailedToSpawn += Amount;
    }

    public int GetNumberOfEnemiesLeftToKill()
    {
        // Example: 20 to kill, 12 kills and 3 failed spawns leave 5; never below 0.
        return Mathf.Max(0, liveAttackEnemiesToKill - GameData.Instance.getSessionKillCount() - capsuleEnemiesFailedToSpawn);
    }

    public BaseAttackReward GetLiveAttackReward()
    {
        return liveAttackReward;
    }

    /// <summary>
    /// Ends the defence: won when the mission's kill objective is done (the reward is the table's
    /// times the active defence multiplier, and the damaged buildings are repaired), otherwise lost
    /// (one building is disabled). The attack is settled.
    /// </summary>
    public void FinishAttack()
    {
        // Does nothing unless a live defence runs, so ExitToMenu can call it at any time.
        if (!liveAttackRunning)
        {
            return;
        }
        liveAttackRunning = false;

        // Each capsule's spawner is switched off before it is destroyed; capsules already gone are
        // skipped.
        foreach (GameObject Capsule in enemyCapsules)
        {
            if (Capsule != null)
            {
                Capsule.GetComponent<BaseBuildingEnemySpawner>().setActive(false);
                Destroy(Capsule);
            }
        }
        enemyCapsules.Clear();

        // Without a BaseBuildingMissionController the defence counts as lost.
        bool Won = BaseBuildingMissionController.Instance != null && BaseBuildingMissionController.Instance.AreAllMandatoryObjectivesCompleted();
        if (Won)
        {
            // A win repairs every destroyed or disabled building, not only the ones hit in this
            // defence.
            liveAttackReward = RollReward(BaseBuildingConfig.Instance.ActiveDefenceRewardMultiplier);
            RepairBuildings();
            FreezePlayer(true);
        }
        else
        {
            liveAttackReward = new BaseAttackReward();
            int Damaged = PickBuildingToDamage();
            if (Damaged != -1)
            {
                SlotList[Damaged].IsDisabled = true;
                StopGrinding(SlotList[Damaged], GetUtcNow());
                CreateSlotObject(SlotList[Damaged]);
            }
        }

        // Settled as in FinishAttackFromMenu, so Update does not start this attack again.
        Data.LastClaimedResultTime = GetUtcNow();
        Data.CurrentAttack = null;
        SaveSlots();
        UpdateMenuNotification();
    }

    /// <summary>
    /// The player fell in the last wave: the base scene is loaded again and the attack, still
    /// going on, starts over.
    /// </summary>
    public void RestartBaseWhilePlayingAttack()
    {
        // The attack stays unsettled and goes back to ATTACK_NOTPLAYED, so Update in the reloaded
        // scene starts it again.
        if (Data.CurrentAttack != null)
        {
            Data.CurrentAttack.State = BaseAttackState.ATTACK_NOTPLAYED;
        }
        liveAttackRunning = false;
        GameData.Instance.savePlayerData();
        Time.timeScale = 1;
        TransitionManager.Instance.transitionTo("BaseBuilding");
    }

    private void FreezePlayer(bool Freeze)
    {
        // Found by the Player tag; with no player nothing changes.
        GameObject Player = GameObject.FindGameObjectWithTag("Player");
        if (Player == null)
        {
            return;
        }
        PlayerController Controller = Player.GetComponent<PlayerController>();
        if (Freeze)
        {
            Controller.disablePlayer();
        }
        else
        {
            Controller.enablePlayer();
        }
    }

    public void UnFreezePlayer()
    {
        FreezePlayer(false);
    }

    #endregion

    #region Panels

    public void SetBuildingListPanelIsActive(bool Active)
    {
        buildingListPanelIsActive = Active;
    }

    public bool GetBuildingListPanelIsActive()
    {
        return buildingListPanelIsActive;
    }

    public void HideBuildingListByClickingOutside()
    {
        BuildingListPanel.HideBuildingList();
        selectedSlotIndex = -1;
        TypewriterUpdate();
    }

    /// <summary>
    /// Counts the panels shown at the moment; taps on the base are ignored while any is.
    /// </summary>
    public void SetOnUiPanelIsShownAction(bool Shown)
    {
        // Example: two shows and three hides leave 0, not -1.
        numberOfUiPanelIsShownAtTheMoment = Mathf.Max(0, numberOfUiPanelIsShownAtTheMoment + (Shown ? 1 : -1));
    }

    public void ResetNumberOfUiPanelIsShownAtTheMoment()
    {
        numberOfUiPanelIsShownAtTheMoment = 0;
    }

    private void ShowPanel(BaseBuildingPanel Panel, Action OnBack)
    {
        // Each show raises the panel count, sets OnBack on the back button and pushes the window;
        // HidePanel undoes all three.
        Panel.gameObject.SetActive(true);
        SetOnUiPanelIsShownAction(true);
        AndroidBackButtonManager.Instance.SetAndroidBackButton(OnBack);
        GameData.Instance.pushWindowOnStack(Panel.gameObject);
    }

    private void HidePanel(BaseBuildingPanel Panel)
    {
        // A panel already hidden is skipped, so a second hide does not lower the count held for
        // another panel.
        if (Panel == null || !Panel.gameObject.activeSelf)
        {
            return;
        }
        Panel.gameObject.SetActive(false);
        SetOnUiPanelIsShownAction(false);
        AndroidBackButtonManager.Instance.ClearAndroidBackButton();
        GameData.Instance.popLastWindowFromStack();
        selectedSlotIndex = -1;
        TypewriterUpdate();
    }

    /// <summary>
    /// The panel of the selected building: what its next level gives, costs and takes, and
    /// whether the player may build it.
    /// </summary>
    private void ShowUpgradePanel(BaseSlot Slot)
    {
        BuildingConfig Config = GetBuildingConfig(Slot.BuildingType);
        int Level = Slot.Level;
        BaseBuildingPanel Panel = UpgradePanel;

        Panel.HideAllTextureRendered();
        Panel.SetBuildingType(Slot.BuildingType);
        Panel.SetFirstBuild(false);
        Panel.SetUpgradeBuildingInformation(Config, Level);
        if (BaseBuildingRenderedTextures.Instance != null)
        {
            Panel.SetBuildingIcon(BaseBuildingRenderedTextures.Instance.GetBuildingIconTexture(Slot.BuildingType, Level));
        }
        Panel.ShowBuildingIcon(true, Slot.BuildingType, Level);

        // SetInstantGemsAmount and SetBuildTime hide these for good, so they are shown again first.
        Panel.InstantUpgradeButton.gameObject.SetActive(true);
        Panel.InstantUpgradeButtonTextHeader.gameObject.SetActive(true);
        Panel.BuildingTime.gameObject.SetActive(true);

        // Only complete buildings below the maximum level can be upgraded; otherwise prices, time
        // and gems show 0.
        bool CanUpgrade = Level < Config.MaximumBuildLevel && Slot.State == BaseSlotState.STATE_COMPLETE;
        Panel.BuildUpgradeButton.gameObject.SetActive(CanUpgrade);
        if (CanUpgrade)
        {
            BuildingPriceConfig Price = GetPrice(Config, Level);
            Panel.SetCrystalsAmount(Price.CrystalAmount);
            Panel.SetCoinsAmount(Price.CoinAmount);
            // Time entry Level is the time to reach Level + 1; a missing entry shows 1 hour,
            // matching what GetBuildSeconds charges.
            TimeUnit Unit = Config.BuildTimesAsArray != null && Level < Config.BuildTimesAsArray.Length ? Config.BuildTimesAsArray[Level].TimeUnit : TimeUnit.TIMEUNIT_HOUR;
            int Amount = Config.BuildTimesAsArray != null && Level < Config.BuildTimesAsArray.Length ? Config.BuildTimesAsArray[Level].TimeUnitsAmount : 1;
            // With time gates off the time shows as 0.
            Panel.SetBuildTime(Unit, timeGatesEnabled ? Amount : 0);
            Panel.SetInstantGemsAmount(GetInstantUpgradePrice(Config, Level));

            // Availability: 0 buildable, -1 short of coins or crystals, otherwise the player level
            // needed. The level rule is checked first and hides a shortfall.
            int Availability = CheckBuildingUpgradeByPlayerLevelAvailability(Config, Level + 1);
            if (Availability == 0 && !CheckBuildingUpgradeByCoinsAndResourcesAvailability(Config, Level))
            {
                Availability = -1;
            }
            Panel.SetBuildingAvailability(Availability);
        }
        else
        {
            Panel.SetCrystalsAmount(0);
            Panel.SetCoinsAmount(0);
            Panel.SetBuildTime(TimeUnit.TIMEUNIT_HOUR, 0);
            Panel.SetInstantGemsAmount(0);
        }

        ShowPanel(Panel, HideUpgradePanel);
    }

    private void HideUpgradePanel()
    {
        HidePanel(UpgradePanel);
    }

    /// <summary>
    /// The construction going on, with its time left and the gems that finish it now.
    /// </summary>
    public void ShowUpgradeInProgressPanel()
    {
        if (SlotBeingBuiltIndex == -1)
        {
            return;
        }
        BaseSlot Slot = SlotList[SlotBeingBuiltIndex];
        BuildingConfig Config = GetBuildingConfig(Slot.BuildingType);
        BaseBuildingPanel Panel = UpgradeInProgressPanel;

        Panel.InstantUpgradeButton.gameObject.SetActive(true);
        Panel.InstantUpgradeButtonTextHeader.gameObject.SetActive(true);
        Panel.BuildingTime.gameObject.SetActive(true);

        Panel.SetBuildingType(Slot.BuildingType);
        Panel.SetName(Localizer.text(Config.Name));
        Panel.SetDescription(Localizer.text(Config.Description));
        Panel.SetUpgradeToLevel(Slot.Level + 1);
        if (BaseBuildingRenderedTextures.Instance != null)
        {
            Panel.SetBuildingIcon(BaseBuildingRenderedTextures.Instance.GetBuildingIconTexture(Slot.BuildingType, Slot.Level + 1));
        }
        Panel.SetCrystalsAmount(0);
        Panel.SetCoinsAmount(0);

        // The time left, rounded up, in the largest unit that fits.
        long Left = Math.Max(0, Slot.BuildTimeEnd - GetUtcNow());
        // Example: 3601 seconds left shows 2 hours, 61 seconds 2 minutes, and 59 seconds as 59
        // seconds.
        if (Left >= 60 * 60)
        {
            Panel.SetBuildTime(TimeUnit.TIMEUNIT_HOUR, (int)((Left + 3599) / 3600));
        }
        else if (Left >= 60)
        {
            Panel.SetBuildTime(TimeUnit.TIMEUNIT_MINUTE, (int)((Left + 59) / 60));
        }
        else
        {
            Panel.SetBuildTime(TimeUnit.TIMEUNIT_SECOND, (int)Left);
        }
        Panel.BuildUpgradeButton.gameObject.SetActive(false);
        Panel.SetInstantGemsAmount(GetInstantFinishPrice(Slot));

        ShowPanel(Panel, HideUpgradeInProgressPanel);
    }

    private void HideUpgradeInProgressPanel()
    {
        HidePanel(UpgradeInProgressPanel);
    }

    private void ShowNotEnoughPopup(BaseBuildingType BuildingType, int CurrentLevel, Action AfterPurchase)
    {
        BuildingPriceConfig Price = GetPrice(GetBuildingConfig(BuildingType), CurrentLevel);
        int MissingCrystals = Mathf.Max(0, Price.CrystalAmount - GameData.Instance.getCrystals());
        int MissingCoins = Mathf.Max(0, Price.CoinAmount - GameData.Instance.getCoins());
        // Only the shortfall is priced, at the crystal and coin rates with no time part. With the
        // defaults, 60 missing crystals cost 12 gems. The amounts are fixed when the popup opens.
        int Gems = GemsFor(0, MissingCrystals, MissingCoins);

        Popup.ShowPopup(Localizer.text("BASE_NOT_ENOUGH_RESOURCES"), string.Format(Localizer.text("BASE_BUY_MISSING_RESOURCES"), Gems), "BASE_NOT_ENOUGH_RESOURCES_POPUP",
            Localizer.text("BUY_BUTTON"), string.Empty, string.Empty, string.Empty, false, false, false,
            () => BuyMissingResources(MissingCrystals, MissingCoins, Gems, AfterPurchase), null, null);
    }

    /// <summary>
    /// Buys the missing crystals and coins with gems, then carries on with the purchase; with too
    /// few gems the gems shop opens instead.
    /// </summary>
    private void BuyMissingResources(int Crystals, int Coins, int Gems, Action AfterPurchase)
    {
        if (GameData.Instance.getGems() < Gems)
        {
            ShowGemsShop(2);
            return;
        }
        GameData.Instance.spendGems(Gems);
        if (Crystals > 0)
        {
            GameData.Instance.addCrystals(Crystals, "BaseAutoBuy");
        }
        if (Coins > 0)
        {
            GameData.Instance.addCoins(Coins, "BaseAutoBuy", false);
        }
        GemsAmountDecreesedFX();
        GemsAmountTextUpdate();
        ResourceAmountTextUpdate();
        CoinAmountTextUpdate();
        // The callers pass the original build or upgrade press here, so it runs again once the
        // resources are in.
        AfterPurchase();
    }

    public void ShowNotEnoughResourcesPopup(int CrystalsAmount, BaseBuildingType BuildingType)
    {
        ShowNotEnoughPopup(BuildingType, 0, () => BuildingListPanel.AutoBuyBuildingClick(BuildingType));
    }

    public void ShowNotEnoughResourcesForUpgradePopup(int CrystalsAmount, BaseBuildingType BuildingType)
    {
        // Priced from the selected slot's level, so a slot must be selected when this is called.
        ShowNotEnoughPopup(BuildingType, SlotList[selectedSlotIndex].Level, () => UpgradePanel.AutoUpgradePress());
    }

    public void ShowExitToMenuPopup()
    {
        Popup.ShowPopup(Localizer.text("EXIT"), Localizer.text("BASE_EXIT_TO_MENU"), "BASE_EXIT_POPUP",
            Localizer.text("YES"), string.Empty, string.Empty, string.Empty, false, false, false,
            ExitToMenu, null, null);
    }

    /// <summary>
    /// Leaving during a defence loses it.
    /// </summary>
    private void ExitToMenu()
    {
        FinishAttack();
        AndroidBackButtonManager.Instance.ClearAndroidBackButton();
        // Time runs again whether or not something paused it.
        Time.timeScale = 1;
        GameData.Instance.SetMainCampainActive();
        TransitionManager.Instance.transitionTo("MainMenu");
    }

    public void SetGemsShopBackgroundFullBlack()
    {
        gemsShopBackgroundFullBlack = true;
    }

    public bool GetGemsShopBackgroundFullBlack()
    {
        return gemsShopBackgroundFullBlack;
    }

    /// <summary>
    /// Opens the gems shop at a section (1 crystals, 2 gems); a defence is paused meanwhile.
    /// </summary>
    public void ShowGemsShop(int Section)
    {
        GemsShopPanel.SetActive(true);
        GemsShopPanel.GetComponentInChildren<BaseShpPanelSnapHandler>().SnapTo(Section);
        // Time stops only during a live defence that is not already paused, and pausedForShop
        // records that this call stopped it.
        if (liveAttackRunning && Time.timeScale > 0)
        {
            pausedForShop = true;
            Time.timeScale = 0;
        }
    }

    public void UnPauseGameAfterPurchaseinBase()
    {
        GemsShopPanel.SetActive(false);
        gemsShopBackgroundFullBlack = false;
        // Time resumes only when ShowGemsShop stopped it.
        if (pausedForShop)
        {
            pausedForShop = false;
            Time.timeScale = 1;
        }
    }

    #endregion

    #region Currencies

    public void CoinAmountTextUpdate()
    {
        if (CoinsAmountText != null)
        {
            CoinsAmountText.text = GameData.Instance.getCoins().ToString();
        }
    }

    public void GemsAmountTextUpdate()
    {
        if (GemsAmountText != null)
        {
            GemsAmountText.text = GameData.Instance.getGems().ToString();
        }
    }

    public void ResourceAmountTextUpdate()
    {
        if (CrystalsAmountHandler != null)
        {
            CrystalsAmountHandler.SetAmount(GameData.Instance.getCrystals(), true);
        }
    }

    public void PlayerLevelTextUpdate()
    {
        if (PlayerLevelText != null)
        {
            PlayerLevelText.text = GameData.Instance.getPlayerLevel().ToString();
        }
    }

    public void RestoreCurrenciesPanel()
    {
        if (CurrenciesPanel != null)
        {
            CurrenciesPanel.SetActive(true);
        }
        CoinAmountTextUpdate();
        GemsAmountTextUpdate();
        ResourceAmountTextUpdate();
        PlayerLevelTextUpdate();
    }

    public void CrystalsAmountDecreesedFX()
    {
        if (CrystalsEffectsHandler != null)
        {
            CrystalsEffectsHandler.CurrencyAmountDecreased();
        }
    }

    public void CrystalsAmountIncreasedFX()
    {
        if (CrystalsEffectsHandler != null)
        {
            CrystalsEffectsHandler.CurrencyAmountIncreased();
        }
    }

    public void GemsAmountDecreesedFX()
    {
        if (GemsEffectsHandler != null)
        {
            GemsEffectsHandler.CurrencyAmountDecreased();
        }
    }

    #endregion

    #region Menu notification

    /// <summary>
    /// The count on the menu's base button: a finished building, the attack going on and the
    /// attacks waiting for their results.
    /// </summary>
    public void UpdateMenuNotification()
    {
        // Without a count text nothing is computed, including the attack checks below.
        if (MenuNotificationCount == null)
        {
            return;
        }
        int Count = 0;
        if (Data.BuildingCompletedSlotIdForNotification >= 0)
        {
            Count++;
        }
        // Through GetBaseAttack this can also save a new CurrentAttack.
        if (IsBaseUnderAttack())
        {
            Count++;
        }
        // Example: a finished building, an attack under way and two missed attacks show 4.
        Count += GetOutstandingAttackResultsCount();

        MenuNotificationCount.text = Count.ToString();
        // The count's parent is hidden at 0 or while the base is switched off.
        MenuNotificationCount.transform.parent.gameObject.SetActive(Count > 0 && baseEnabled);
    }

    /// <summary>
    /// Shows the hint by the menu's base button; ShowCount shows the notification count with it.
    /// </summary>
    public void SetMenuNotificationHint(string HintText, bool ShowCount)
    {
        if (MenuNotificationHintHandler != null)
        {
            MenuNotificationHintHandler.SetText(HintText);
        }
        // Shown even when the text handler is missing; MenuSpaceBaseNotificationHint must be
        // assigned.
        MenuSpaceBaseNotificationHint.SetActive(true);
        // With ShowCount the count's parent is shown even at 0 and with the base off, overriding
        // UpdateMenuNotification's choice.
        if (ShowCount && MenuNotificationCount != null)
        {
            UpdateMenuNotification();
            MenuNotificationCount.transform.parent.gameObject.SetActive(true);
        }
    }

    #endregion
}
