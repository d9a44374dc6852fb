// The MainMenu scene's screens, as its scene file would hold them: Unity loads these objects with their
// inspector fields set from the scene file, which is not written, so the tests create them here. Also the
// configs the first scene holds (GameData's skills; the price, skill, weapon and sound lists) and the chest
// assets the menu names, in their plainest working form.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static MissionScene.Configs;

public class MenuScene
{
    /// <summary>
    /// Handles to the built menu for tests to drive and inspect; Build fills each one, and Load
    /// creates Galaxy just before.
    /// </summary>
    public MenuStateManager State;
    public MenuPanelsManager Panels;
    public MenuNavigationBar NavigationBar;
    public MenuPanel MainPanel, SkillsPanel, GearPanel, WeaponsPanel, ShopPanel;
    public NavigationButton PlayButton, SkillsButton, GearButton, WeaponsButton, ShopButton;
    public Button PlayBigButton;
    public PopupHandler Popup;
    public GameObject RateUsPopup;
    public TopBarHandler TopBar;
    public CurrencyDisplayHandler Coins, Gems;
    public PassiveSkillsPanelHandler Skills;
    public EquipmentPanelHandler Gear;
    public WeaponsPanelHandler Weapons;
    public LevelUpRewardPanel LevelUpReward;
    public ChestDetailsPanelHandler ChestDetails;
    public ChestOpeningPanelHandler ChestOpening;
    public FreeChestsHandler FreeChests;
    public TutorialManager Tutorial;
    public TutorialAbilityUpgrade TutorialAbilityUpgrade;
    public TutorialGearUpgrade TutorialGearUpgrade;
    public TutorialDailyReward TutorialDailyReward;
    public TokenCurrencyChest WoodenChest, FreeChest, LevelUpChest;
    public GalaxyScene Galaxy;

    /// <summary>
    /// canvas parents every screen; prefabs is an inactive root, so templates under it stay
    /// inactive in the hierarchy.
    /// </summary>
    Transform canvas, prefabs;
    /// <summary>
    /// Templates created once in Build and handed by reference to the chest panel, the upgrade
    /// popups and the skills panels' previews.
    /// </summary>
    GameObject skillCard, flyingXp, skills3D;

    // ---- running the menu ----

    // The first scene starts the game and reaches the main menu (the menu's objects come with Load).
    public static void StartGame()
    {
        // FirstScene.Create sets up the first scene, then Configs fills GameData's skills and the
        // config objects; the run is given 600 frames to reach MainMenu, or the test fails.
        FirstScene.Create();
        Configs.Create(GameData.Instance);
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 600));
        GalaxyScene.SetConfigs();
    }

    // A player back after the tutorial, with the given missions won.
    public static void ReturningPlayer(int wonMissions)
    {
        GameData.Instance.completeTutorial();
        GameData.Instance.setCompletedLevels(wonMissions);
    }

    // The MainMenu scene's objects (the galaxy map on the main panel, the menu's screens) as they load,
    // and the first second of the menu.
    public static MenuScene Load()
    {
        // Galaxy comes first because Build's state manager stores Galaxy.Ui; the 30 frames follow
        // Build so the menu's components have started.
        var scene = new MenuScene();
        scene.Galaxy = GalaxyScene.Create();
        scene.Build();
        Engine.Run(30);
        return scene;
    }

    // A tap on a button, through the event system (only an active, interactable button reacts).
    public static void Tap(GameObject button)
    {
        // OnPointerClick is called directly with a left-button event, so no raycast or screen
        // position is involved.
        button.GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
    }

    public static void Tap(Component button) { Tap(button.gameObject); }

    public static void PressBack()
    {
        // One frame after the key press lets Update code that reads Input see Escape.
        Input.StandInPressKey(KeyCode.Escape);
        Engine.Run(1);
    }

    /// <summary>
    /// Frames rounded up, plus one: with a FrameTime of 0.5 s, Wait(1.2f) runs ceil(2.4) + 1 = 4
    /// frames.
    /// </summary>
    public static void Wait(float seconds) { Engine.Run(Mathf.CeilToInt(seconds / Engine.FrameTime) + 1); }

    // ---- the scene ----

    void Build()
    {
        // The prefabs root is deactivated before any template is put under it.
        prefabs = Go("Prefabs", null).transform;
        prefabs.gameObject.SetActive(false);
        canvas = Go("MainCanvas", null, typeof(Canvas), typeof(GraphicRaycaster)).transform;

        // The LoginHint image is created and stored on the top bar first, with a Text child; Wire
        // then fills only the top bar's widget fields still empty.
        TopBar = Ui<TopBarHandler>("TopBar", canvas, t => Widget<Text>(t.loginToFacebookHint = Widget<Image>(t, "LoginHint"), "Text"));
        Coins = Ui<CurrencyDisplayHandler>("Coins", TopBar.transform);
        Gems = Ui<CurrencyDisplayHandler>("Gems", TopBar.transform, g => g.isGems = true);
        // The popup's close button has an empty action of its own; the popup starts inactive.
        Popup = Ui<PopupHandler>("Popup", canvas, p => p.CloseButton = ButtonObject(p, "CloseButton", () => { }), active: false);

        skillCard = Ui<SkillCardHandler>("SkillCard", prefabs).gameObject;
        flyingXp = Go("FlyingXp", prefabs, typeof(ResourceFlyToTargetInMenuHandler));
        skills3D = Ui<Skills3DPreview>("Skills3DPreview", prefabs, p => p.pioneer = Go("Pioneer", Go("PioneerRoot", p.transform).transform, typeof(Animator)).GetComponent<Animator>()).gameObject;

        PioneerSkills all = GameData.Instance.getSkills();
        // WoodenChest costs 50 gems and gives 100 coins at level 1; the free and level-up chests
        // cost no gems.
        WoodenChest = Chest("WoodenChest", 50, 100, 70, 25, 5);
        FreeChest = Chest("FreeChest", 0, 40, 80, 20, 0);
        LevelUpChest = Chest("LevelUpChest", 0, 150, 60, 30, 10);

        // Built before LevelUpReward, the shop and the free chests, which all take this panel by
        // reference.
        ChestOpening = ChestOpeningPanel(canvas, skillCard);
        LevelUpReward = Ui<LevelUpRewardPanel>("LevelUpReward", canvas, l =>
        {
            l.RewardChest = LevelUpChest;
            l.ChestOpeningPanel = ChestOpening;
            ButtonObject(l, "Claim", l.ClaimClicked);
        }, active: false);

        // The skills, gear and weapons panels each build an upgrade popup that stores
        // LevelUpReward, so that panel is created above them.
        MainPanel = Panel("MainPanel");
        PlayBigButton = ButtonObject(MainPanel, "PlayBig", () => { }).GetComponent<Button>();
        // Each call also hands back its MenuPanel through out, which the navigation buttons and
        // panel manager need.
        Skills = SkillsPanelOf<PassiveSkillsPanelHandler>("SkillsPanel", out SkillsPanel, all.PassiveIncreasedHealth, all.PassiveDamageAbsorbtion);
        Gear = SkillsPanelOf<EquipmentPanelHandler>("GearPanel", out GearPanel, all.HealthPack, all.Grenade, all.Turret, all.Charge);
        Weapons = SkillsPanelOf<WeaponsPanelHandler>("WeaponsPanel", out WeaponsPanel, all.AssaultRifle, all.Shotgun);
        ShopPanel = Panel("ShopPanel");
        // BuildShop sets ChestDetails and FreeChests, which the navigation bar, the tutorials and
        // the state manager read below.
        BuildShop();

        var navigation = Go("NavigationBar", canvas);
        // The bar object is inactive while its buttons and fields are set, and is activated near
        // the end of Build.
        navigation.SetActive(false);
        NavigationBar = navigation.AddComponent<MenuNavigationBar>();
        PlayButton = Nav("Play", MainPanel);
        SkillsButton = Nav("Skills", SkillsPanel);
        GearButton = Nav("Gear", GearPanel);
        WeaponsButton = Nav("Weapons", WeaponsPanel);
        ShopButton = Nav("Shop", ShopPanel);
        NavigationBar.NavigationButtons = new List<NavigationButton> { PlayButton, SkillsButton, GearButton, WeaponsButton, ShopButton };
        NavigationBar.Ribbon = Widget<RectTransform>(NavigationBar, "Ribbon");
        NavigationBar.RibbonImage = Widget<RectTransform>(NavigationBar, "RibbonImage");
        NavigationBar.FreeChestsHandler = FreeChests;
        // Badges only for the three skills panels, each checking that panel's displayed skills.
        NavigationBar.NotificationHandlers = new List<SkillsNotificationHandler> { Badge(SkillsButton, Skills), Badge(GearButton, Gear), Badge(WeaponsButton, Weapons) };

        Tutorial = Ui<TutorialManager>("TutorialOverlay", canvas, t => t.TutorialHandHandler = Ui<TutorialHandHandler>("TutorialHand", t.transform, active: false));
        Tutorial.BackgroundFade.gameObject.SetActive(false);
        Tutorial.TutorialHint.gameObject.SetActive(false);
        // BuildTutorials reads the skills and gear panels' popups, the navigation buttons, the
        // free chests and the chest panel, all built above.
        BuildTutorials();

        var menu = Go("MenuStateManager", null);
        // The manager object is inactive while MenuPanelsManager, CheckInternetConnection and
        // MenuStateManager are added and set, so none of them start with empty fields.
        menu.SetActive(false);
        Panels = menu.AddComponent<MenuPanelsManager>();
        Panels.MenuPanels = new List<MenuPanel> { MainPanel, SkillsPanel, GearPanel, WeaponsPanel, ShopPanel };
        Panels.InitialMenuPanel = MainPanel;
        menu.AddComponent<CheckInternetConnection>().noConnectionPopup = Popup;
        // This overload puts MenuStateManager on the existing manager object rather than on a new
        // child.
        State = Ui<MenuStateManager>(menu, s =>
        {
            s.PopupScreen = Popup;
            s.mainPanel = MainPanel;
            s.navigationBar = NavigationBar;
            s.playButton = PlayButton;
            s.TutorialAbilityUpgrade = TutorialAbilityUpgrade;
            s.TutorialUpgradeGear = TutorialGearUpgrade;
            s.TutorialDailyReward = TutorialDailyReward;
            s.FreeChestsHandler = FreeChests;
            s.galaxyUIHandler = Galaxy.Ui;
            // The rate-us popup is its own container and starts inactive; State keeps its
            // GameObject.
            s.RateUsPopup = Ui<RateUsPopupHandler>("RateUsPopup", canvas, r => r.PopupContainer = r.gameObject, active: false).gameObject;
        });
        RateUsPopup = State.RateUsPopup;
        // The bar is activated before the manager object, so it is already active when the
        // manager's components start.
        navigation.SetActive(true);
        menu.SetActive(true);
    }

    // The chest opening panel (the horde's results have one too).
    internal static ChestOpeningPanelHandler ChestOpeningPanel(Transform canvas, GameObject skillCard)
    {
        // Used by both the menu and the horde results; CardsGrid and Chests start active, the
        // Currency object under the grid inactive, and the grid's GridLayoutGroup also serves as
        // TokensGridLayoutGroup.
        return Ui<ChestOpeningPanelHandler>("ChestOpening", canvas, c =>
        {
            c.SkillCardPrefab = skillCard;
            c.CardsGrid = Child(c, "CardsGrid", true);
            c.TokensGridLayoutGroup = c.CardsGrid.AddComponent<GridLayoutGroup>();
            c.CurrencyObject = Child(c.CardsGrid, "Currency", false);
            // TapToOpen and Continue are the GameObjects ButtonObject returns, which the daily
            // reward tutorial reads.
            c.TapToOpen = ButtonObject(c, "TapToOpen", c.TapToOpenClicked);
            c.ContinueButton = ButtonObject(c, "Continue", c.OnContinueClicked);
            c.ChestsParent = Child(c, "Chests", true);
        }, active: false);
    }

    MenuPanel Panel(string name)
    {
        var go = Go(name, canvas, typeof(CanvasGroup));
        go.SetActive(false);
        return go.AddComponent<MenuPanel>();
    }

    NavigationButton Nav(string name, MenuPanel panel)
    {
        // The Button is added on the same object as NavigationButton before the component is
        // wired; a click switches the manager's panel, then highlights this button.
        var button = Ui<NavigationButton>(name, NavigationBar.transform, extra: typeof(Button));
        button.transform.localPosition = NextPlace();
        button.GetComponent<Button>().onClick.AddListener(() =>
        {
            Panels.ChangeActivePanel(panel);
            NavigationBar.ChangeActiveButton(button);
        });
        return button;
    }

    SkillsNotificationHandler Badge(NavigationButton button, SkillsPanelHandler panel)
    {
        // ToList copies the panel's skills at build time; later changes to DisplayedSkills are not
        // seen by the badge.
        return Ui<SkillsNotificationHandler>("Badge", button.transform, b => b.skillsToCheck = panel.DisplayedSkills.ToList());
    }

    // A skills, gear or weapons panel: its list of skill buttons, the stats rows, the upgrade button and
    // popup, the 3D preview and, for gear and weapons, the equip button.
    T SkillsPanelOf<T>(string name, out MenuPanel panel, params Skill[] skills) where T : SkillsPanelHandler
    {
        // menuPanel copies the out parameter because a lambda cannot capture an out parameter.
        MenuPanel menuPanel = panel = Panel(name);
        return Ui<T>(menuPanel.gameObject, p =>
        {
            p.DisplayedSkills = skills.ToList();
            p.SkillsDescriptionHandler = Ui<SkillsDescriptionHandler>("Description", p.transform);
            var scroll = Go("Scroll", p.transform, typeof(ScrollRect));
            var content = Go("Content", scroll.transform, typeof(HorizontalLayoutGroup));
            scroll.GetComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
            // The skill button template sits in the scroll content; ClickCalls makes each
            // Instantiate copy call Select on its own object.
            p.ButtonTemplate = Ui<SkillButtonHandler>("SkillButton", content.transform, extra: typeof(Button));
            p.ButtonTemplate.gameObject.AddComponent<ClickCalls>().Method = "Select";
            // Three stats rows on the panel, and three more inside its upgrade popup.
            p.SkillUpgradeStats = Enumerable.Range(0, 3).Select(i => Ui<SkillUpgradeStatsHandler>("Stats" + i, p.transform)).ToList();
            // The upgrade button is DisableableButtons[0], the element both upgrade tutorials
            // point at.
            var upgradeButton = DisableableButton(p, "UpgradeButton", p.UpgradeButtonClicked);
            p.DisableableButtons = new List<DisableableButton> { upgradeButton };
            // The locked-skill panel starts inactive and holds an Unlock button that calls
            // UnlockSkillClicked.
            ButtonObject(p.LockedSkillPanel = Child(p, "LockedSkillPanel", false), "Unlock", p.UnlockSkillClicked);
            p.SkillUpgradePopup = UpgradePopup(p.transform);
            // The preview manager is given the inactive Skills3DPreview template and its own
            // transform as SkillsParent.
            p.Skills3dManager = Ui<Skills3DPreviewManager>("Preview", p.transform, m => { m.Skills3DPrefab = skills3D; m.SkillsParent = m.transform; });
            p.ObjectInputRotator = Ui<ObjectInputRotator>("Rotator", p.transform);
            // Only gear panels get an equip button and a slot picker with three slot buttons,
            // created on the canvas and inactive.
            if (p is EquipmentPanelHandler gear)
            {
                gear.EquipButton = DisableableButton(p, "EquipButton", gear.EquipButtonClicked);
                gear.PopupSelectEquipSlot = Ui<PopupSelectEquipSlot>("SelectSlot", canvas, s =>
                    s.EquipSlotButtons = Enumerable.Range(0, 3).Select(i => Ui<EquipSlotButton>("Slot" + i, s.transform, extra: typeof(Button))).ToList(), active: false);
            }
            if (p is WeaponsPanelHandler weapons)
            {
                weapons.EquipButton = DisableableButton(p, "EquipButton", weapons.EquipButtonClicked);
            }
        });
    }

    // The upgrade popup of a panel: it flies the XP it gives to the top bar and opens the level-up panel.
    SkillUpgradePopup UpgradePopup(Transform panel)
    {
        // Needs skillCard, LevelUpReward, flyingXp and TopBar, so it can only be called after
        // Build has created them.
        return Ui<SkillUpgradePopup>("UpgradePopup", panel, p =>
        {
            p.SkillCardPrefab = skillCard;
            p.LevelUpRewardPanel = LevelUpReward;
            p.SkillUpgradeStats = Enumerable.Range(0, 3).Select(i => Ui<SkillUpgradeStatsHandler>("Stats" + i, p.transform)).ToList();
            p.UpgradeButton = DisableableButton(p, "UpgradeButton", p.UpgradeSkillClicked);
            // CloseButton and Background are found by name in BuildTutorials, so renaming either
            // breaks the tutorials.
            ButtonObject(p, "CloseButton", p.ClosePopup);
            ButtonObject(p, "Background", p.ClosePopup).AddComponent<ScaleAnimOnEnable>();
            p.gameObject.AddComponent<LinkTopBarVisibility>();
            // The XP flies from the popup's upgrade button to the top bar, using the FlyingXp
            // template.
            var xp = p.gameObject.AddComponent<XpToTopbarTransportHandler>();
            xp.FlyingXpsPrefab = flyingXp;
            xp.XpTransportTargetPosition = TopBar.transform;
            xp.XpTransportSourcePosition = p.UpgradeButton.transform;
        }, active: false);
    }

    // The shop's chest tile with its details panel, and the free chests tile.
    void BuildShop()
    {
        // ScrollToObjectHandler on the shop scroll is what the daily reward tutorial finds with
        // GetComponentInChildren.
        var scroll = Go("ShopScroll", ShopPanel.transform, typeof(ScrollRect));
        scroll.GetComponent<ScrollRect>().content = Go("Content", scroll.transform).GetComponent<RectTransform>();
        scroll.AddComponent<ScrollToObjectHandler>();
        // The details panel sells WoodenChest and opens through the shared chest panel; the shop's
        // chest tile only activates it.
        ChestDetails = Ui<ChestDetailsPanelHandler>("ChestDetails", canvas, d =>
        {
            d.ChestConfig = WoodenChest;
            d.ChestOpeningPanel = ChestOpening;
            ButtonObject(d, "Buy", d.BuyButtonClicked);
        }, active: false);
        ButtonObject(scroll.GetComponent<ScrollRect>().content, "ChestTile", () => ChestDetails.gameObject.SetActive(true));
        FreeChests = Ui<FreeChestsHandler>("FreeChests", scroll.GetComponent<ScrollRect>().content, f =>
        {
            f.ChestOpeningPanel = ChestOpening;
            // Two free chest slots, each with an open button that does nothing itself, a timer
            // text, an inactive ready object and FreeChest as its chest; slot 0's button is the
            // one the daily reward tutorial points at.
            f.Slots = Enumerable.Range(0, 2).Select(i => new FreeChestsHandler.FreeChestSlot
            {
                OpenButton = ButtonObject(f, "FreeChest" + i, () => { }).GetComponent<Button>(),
                TimerText = Widget<Text>(f, "Timer" + i),
                ReadyObject = Child(f, "Ready" + i, false),
                Chest = FreeChest,
            }).ToList();
        });
    }

    void BuildTutorials()
    {
        PioneerSkills all = GameData.Instance.getSkills();
        // Both upgrade tutorials are wired alike: section button, panel, its first disableable
        // button, the popup's confirm, close and background buttons, then the Play section and big
        // Play button.
        TutorialAbilityUpgrade = Ui<TutorialAbilityUpgrade>("TutorialAbilityUpgrade", canvas, t =>
        {
            t.SkillsSectionButton = SkillsButton.gameObject;
            t.SkillsPanelHandler = Skills;
            t.AbilityUpgradeButton = Skills.DisableableButtons[0].gameObject;
            t.UpgradeConfirmButton = Skills.SkillUpgradePopup.UpgradeButton.gameObject;
            t.ClosePopupButton = Skills.SkillUpgradePopup.transform.Find("CloseButton").gameObject;
            t.PopupBgButton = Skills.SkillUpgradePopup.transform.Find("Background").gameObject;
            t.PlaySectionButton = PlayButton.gameObject;
            t.PlayBigButton = PlayBigButton.gameObject;
            t.UpgradedSkill = all.PassiveIncreasedHealth;
        }, active: false);
        TutorialGearUpgrade = Ui<TutorialGearUpgrade>("TutorialGearUpgrade", canvas, t =>
        {
            t.GearSectionButton = GearButton.gameObject;
            t.GearPanelHandler = Gear;
            t.GearUpgradeButton = Gear.DisableableButtons[0].gameObject;
            t.UpgradeConfirmButton = Gear.SkillUpgradePopup.UpgradeButton.gameObject;
            t.ClosePopupButton = Gear.SkillUpgradePopup.transform.Find("CloseButton").gameObject;
            t.PopupBgButton = Gear.SkillUpgradePopup.transform.Find("Background").gameObject;
            t.PlaySectionButton = PlayButton.gameObject;
            t.PlayBigButton = PlayBigButton.gameObject;
            t.UpgradedSkill = all.HealthPack;
        }, active: false);
        TutorialDailyReward = Ui<TutorialDailyReward>("TutorialDailyReward", canvas, t =>
        {
            t.StoreNavigationButton = ShopButton.gameObject;
            t.FreeChestButton = FreeChests.Slots[0].OpenButton.gameObject;
            t.TapToOpenButton = ChestOpening.TapToOpen;
            t.PlayNavigationButton = PlayButton.gameObject;
            t.ContinueButton = ChestOpening.ContinueButton;
            t.ClosePopupFadeButton = ChestOpening.FadeButton;
            t.PopupHandler = Popup;
            t.ScrollHandler = ShopPanel.GetComponentInChildren<ScrollToObjectHandler>(true);
            t.FreeChestsTile = FreeChests.GetComponent<RectTransform>();
            // Found among the loaded objects; FindObjectOfType returns null if none exists.
            t.UltraBossAnimationController = UnityEngine.Object.FindObjectOfType<UltraBossGaalxyController>();
        }, active: false);
    }

    // Two reward tiers: from player level 1, and a bigger one from level 4.
    TokenCurrencyChest Chest(string name, int gemsCost, int coins, float common, float rare, float epic)
    {
        // ChestName is the upper-cased asset name, e.g. "WoodenChest" becomes "WOODENCHEST"; no
        // category is banned.
        return Asset<TokenCurrencyChest>(name, c =>
        {
            c.ChestName = name.ToUpper();
            c.GemsCost = gemsCost;
            c.CommonTokenFrequency = common;
            c.RareTokenFrequency = rare;
            c.EpicTokenFrequency = epic;
            c.BannedCategories = new List<SkillCategory>();
            // The level 4 tier shows one more card, doubles the coins and raises tokens from 5 to
            // 8: WoodenChest gives 100 coins from level 1 and 200 from level 4.
            c.RewardsScalling = new List<ChestRewardScalling>
            {
                new ChestRewardScalling { PioneerLevel = 1, DisplayedCardsAmount = 2, CoinsAmount = coins, TotalTokenAmount = 5 },
                new ChestRewardScalling { PioneerLevel = 4, DisplayedCardsAmount = 3, CoinsAmount = 2 * coins, TotalTokenAmount = 8 },
            };
        });
    }

    // ---- building blocks ----

    static readonly Type[] Widgets = { typeof(Text), typeof(Image), typeof(RawImage), typeof(Button), typeof(InputField), typeof(CanvasGroup), typeof(RectTransform), typeof(Transform), typeof(ScrollRect), typeof(GridLayoutGroup), typeof(ParticleSystem), typeof(DisableableButton), typeof(SelectionCircle) };

    // Buttons sit apart on the screen, so the tutorial hand's place tells which one it points at.
    static int placed;
    /// <summary>
    /// placed is static and only NextPlace changes it, so x positions keep rising across every
    /// button built in the process: 10, 20, 30 and on.
    /// </summary>
    static Vector3 NextPlace() { return new Vector3(++placed * 10f, 0f, 0f); }

    internal static GameObject Go(string name, Transform parent, params Type[] components)
    {
        // Every object gets a RectTransform, which Widget and the horde reward bar's cast rely on.
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    internal static GameObject Child(Component parent, string name, bool active) { return Child(parent.gameObject, name, active); }

    internal static GameObject Child(GameObject parent, string name, bool active)
    {
        var go = Go(name, parent.transform);
        go.SetActive(active);
        return go;
    }

    // A component on a new object: set runs first (the fields the scene file sets by hand), then every
    // widget field still empty (texts, images, buttons, child objects) gets a child of its own; child
    // objects start inactive, as windows and badges do. The object is activated last.
    internal static T Ui<T>(string name, Transform parent, Action<T> set = null, bool active = true, Type extra = null) where T : Component
    {
        // The object is deactivated before extra, the component, set and Wire, so the component's
        // Awake and OnEnable only run on activation with every field in place; active: false
        // defers them until the tested code opens it.
        var go = Go(name, parent);
        go.SetActive(false);
        if (extra != null) go.AddComponent(extra);
        T component = Ui(go, set);
        go.SetActive(active);
        return component;
    }

    internal static T Ui<T>(GameObject go, Action<T> set) where T : Component
    {
        // Reuses a T already on the object, otherwise adds one; the GameObject overload is how
        // MenuStateManager and the skills panels go on existing objects.
        T component = go.GetComponent<T>() ?? go.AddComponent<T>();
        // set runs before Wire, so fields set by hand are kept.
        set?.Invoke(component);
        Wire(component);
        return component;
    }

    static void Wire(Component component)
    {
        // Walks from the component's type up through its base types, stopping at the first type in
        // the assembly that defines MonoBehaviour, so only fields the game's own types declare are
        // filled.
        for (Type type = component.GetType(); type.Assembly != typeof(MonoBehaviour).Assembly; type = type.BaseType)
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Only fields Unity would serialize: public ones, or non-public ones marked
                // SerializeField.
                if (!field.IsPublic && !field.IsDefined(typeof(SerializeField))) continue;
                if ((field.GetValue(component) as UnityEngine.Object) != null) continue;
                // A GameObject field gets an inactive child named after the field; a widget-type
                // field gets a child carrying that component; any other field is left as it is.
                if (field.FieldType == typeof(GameObject)) field.SetValue(component, Child(component, field.Name, false));
                else if (Widgets.Contains(field.FieldType)) field.SetValue(component, Widget(component, field.Name, field.FieldType));
            }
    }

    internal static T Widget<T>(Component parent, string name) where T : Component { return (T)Widget(parent, name, typeof(T)); }

    static Component Widget(Component parent, string name, Type type)
    {
        var go = Go(name, parent.transform);
        // Transform and RectTransform fields get the new child's own RectTransform, with nothing
        // added.
        if (type == typeof(RectTransform) || type == typeof(Transform)) return go.transform;
        // A Button gets a Label child with a Text, as ButtonObject gives its buttons; a
        // SelectionCircle gets an Image first.
        if (type == typeof(Button)) Go("Label", go.transform, typeof(Text));
        if (type == typeof(SelectionCircle)) go.AddComponent<Image>();
        Component component = go.AddComponent(type);
        Wire(component);
        return component;
    }

    // A button wired in the scene to call action.
    internal static GameObject ButtonObject(Component parent, string name, UnityEngine.Events.UnityAction action) { return ButtonObject(parent.gameObject, name, action); }

    internal static GameObject ButtonObject(GameObject parent, string name, UnityEngine.Events.UnityAction action)
    {
        var go = Go(name, parent.transform, typeof(Button));
        go.transform.localPosition = NextPlace();
        Go("Label", go.transform, typeof(Text));
        // AddListener adds a runtime listener, not a persistent one; ClickCalls supplies the
        // per-copy call for the skill button template.
        go.GetComponent<Button>().onClick.AddListener(action);
        return go;
    }

    static DisableableButton DisableableButton(Component parent, string name, UnityEngine.Events.UnityAction action)
    {
        // Wire fills DisableableButton's empty widget fields first; button is assigned afterwards
        // so it refers to the Button on this object.
        var button = ButtonObject(parent, name, action).AddComponent<DisableableButton>();
        Wire(button);
        button.button = button.GetComponent<Button>();
        return button;
    }

    // ---- the first scene's configs ----

    // GameData's skills and the persistent config lists of the first scene: two price lists' worth of
    // rarities, the gear and weapons the menu shows, and one sound for every id.
    public static class Configs
    {

        public static void Create(GameData data)
        {
            // Skills are assigned first because the skill and weapon configs below take their
            // Skill objects from data.pioneerSkills.
            data.pioneerSkills = Skills();
            var configs = new GameObject("Configs");
            // The configs object is inactive while PriceListConfig, SkillConfig and WeaponConfig
            // are added and filled, then activated once at the end.
            configs.SetActive(false);
            // Four price lists of three levels: e.g. a common card's levels cost 100, 200 and 400
            // coins and 1, 3 and 6 tokens.
            configs.AddComponent<PriceListConfig>().specs = new[]
            {
                Prices(PriceListIds.LIST_PRICE_COMMON, "Common", new[] { 100, 200, 400 }, new[] { 1, 3, 6 }),
                Prices(PriceListIds.LIST_PRICE_RARE, "Rare", new[] { 300, 600, 1200 }, new[] { 1, 2, 4 }),
                Prices(PriceListIds.LIST_PRICE_EPIC, "Epic", new[] { 500, 1000, 2000 }, new[] { 1, 2, 3 }),
                Prices(PriceListIds.LIST_PRICE_GALACTIC, "Galactic", new[] { 1000, 2000, 4000 }, new[] { 1, 1, 2 }),
            };
            PioneerSkills s = data.pioneerSkills;
            configs.AddComponent<SkillConfig>().specs = new[]
            {
                Gear(SkillIds.PLAYER_SKILL_HEALTH_PACK, s.HealthPack), Gear(SkillIds.PLAYER_SKILL_GRENADE, s.Grenade),
                Gear(SkillIds.PLAYER_SKILL_TURRET_BASIC, s.Turret), Gear(SkillIds.PLAYER_SKILL_CHARGE, s.Charge),
                Gear(SkillIds.PLAYER_SKILL_NONE, Asset<Skill>("EmptySlot", e => e.Category = s.ActiveSkill)),
            };
            configs.AddComponent<WeaponConfig>().specs = new[]
            {
                new WeaponSpecs { id = WeaponIds.WEAPON_PLAYER_DEFAULT, name = "Assault rifle", WeaponUpgradeSkills = new[] { s.AssaultRifle } },
                new WeaponSpecs { id = WeaponIds.WEAPON_PLAYER_SHOTGUN, name = "Shotgun", WeaponUpgradeSkills = new[] { s.Shotgun } },
            };
            Prefab("Effects/Particles/VFX_UI_Fireworks", typeof(ParticleSystem));
            AddSounds(configs);
            configs.SetActive(true);
        }

        // The coins and tokens each card level costs; its upgrades give 40, 50, 60 % of a level's XP.
        static PriceListSpecs Prices(PriceListIds id, string name, int[] coins, int[] tokens)
        {
            // Every list shares the same XP percentages and colours; only ids, names, coin and
            // token arrays differ.
            return new PriceListSpecs
            {
                id = id, name = name, upgradePrices = coins, requiredTokens = tokens, xpGainPercentage = new[] { 40, 50, 60 },
                darkColor = Color.gray, mediumColor = Color.white, lightColor = Color.white,
            };
        }

        static SkillSpecs Gear(SkillIds id, Skill skill)
        {
            // name comes from the skill asset's name, and no use sound is set.
            return new SkillSpecs { id = id, name = skill.name, skill = skill, useSound = SoundIds.SOUND_NONE };
        }

        // The skills the menu shows, three levels each; Charge is locked below player level 5.
        static PioneerSkills Skills()
        {
            // awake: false holds Awake back until every skill below is assigned.
            var skills = Asset<PioneerSkills>("PioneerSkills", p =>
            {
                // Every public field of type SkillUpgradeType gets an asset named after it; Make
                // below reads ArmourIncreaseUpgrade, HealIncreaseUpgrade, DamageIncreaseUpgrade
                // and WeaponDamage from these.
                foreach (FieldInfo f in typeof(PioneerSkills).GetFields().Where(f => f.FieldType == typeof(SkillUpgradeType)))
                    f.SetValue(p, Asset<SkillUpgradeType>(f.Name, t => t.ValueDisplayFormat = "{0}"));
                p.ActiveSkill = Asset<SkillCategory>("ActiveSkill", c => c.ResourcePrefix = "Gear_");
                p.PassiveSkill = Asset<SkillCategory>("PassiveSkill", c => c.ResourcePrefix = "Skill_");
                p.WeaponSkill = Asset<SkillCategory>("WeaponSkill", c => c.ResourcePrefix = "Weapon_");
            }, awake: false);
            // Each skill has one upgrade with the three values 10, 15 and 20; LevelRequirement and
            // BuyCost default to 0.
            Skill Make(string name, SkillCategory category, PriceListIds prices, string specsId, SkillUpgradeType upgrade, int levelRequirement = 0, int buyCost = 0)
            {
                return Asset<Skill>(name, s =>
                {
                    s.Category = category;
                    s.UpgradePrices = prices;
                    s.AssociatedSpecsId = specsId;
                    s.LevelRequirement = levelRequirement;
                    s.BuyCost = buyCost;
                    s.GetSkillUpgrades().Add(new SkillUpgrade { UpgradeType = upgrade, Values = new List<float> { 10f, 15f, 20f } });
                });
            }
            // The two passive skills have an empty specs id; the others name their SkillIds or
            // WeaponIds entry as text.
            skills.PassiveIncreasedHealth = Make("PassiveIncreasedHealth", skills.PassiveSkill, PriceListIds.LIST_PRICE_COMMON, "", skills.ArmourIncreaseUpgrade);
            skills.PassiveDamageAbsorbtion = Make("PassiveDamageAbsorbtion", skills.PassiveSkill, PriceListIds.LIST_PRICE_RARE, "", skills.ArmourIncreaseUpgrade);
            skills.HealthPack = Make("HealthPack", skills.ActiveSkill, PriceListIds.LIST_PRICE_COMMON, "PLAYER_SKILL_HEALTH_PACK", skills.HealIncreaseUpgrade);
            skills.Grenade = Make("Grenade", skills.ActiveSkill, PriceListIds.LIST_PRICE_RARE, "PLAYER_SKILL_GRENADE", skills.DamageIncreaseUpgrade);
            skills.Turret = Make("Turret", skills.ActiveSkill, PriceListIds.LIST_PRICE_RARE, "PLAYER_SKILL_TURRET_BASIC", skills.DamageIncreaseUpgrade);
            skills.Charge = Make("Charge", skills.ActiveSkill, PriceListIds.LIST_PRICE_EPIC, "PLAYER_SKILL_CHARGE", skills.DamageIncreaseUpgrade, levelRequirement: 5, buyCost: 500);
            skills.AssaultRifle = Make("AssaultRifle", skills.WeaponSkill, PriceListIds.LIST_PRICE_COMMON, "WEAPON_PLAYER_DEFAULT", skills.WeaponDamage);
            skills.Shotgun = Make("Shotgun", skills.WeaponSkill, PriceListIds.LIST_PRICE_RARE, "WEAPON_PLAYER_SHOTGUN", skills.WeaponDamage);
            // Awake runs only now, with every skill in place.
            Awake(skills);
            return skills;
        }
    }
}

// The scene file's onClick entry on a button that is copied by Instantiate: each copy calls the method on
// its own object (Unity remaps such persistent listeners to the copy).
public class ClickCalls : MonoBehaviour
{
    /// <summary>
    /// Name of the method SendMessage calls on every component of this object that defines it.
    /// </summary>
    public string Method;

    /// <summary>
    /// The listener is added in Awake, so each copy made by Instantiate adds its own when it wakes,
    /// bound to its own object instead of the template.
    /// </summary>
    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(() => SendMessage(Method));
    }
}
