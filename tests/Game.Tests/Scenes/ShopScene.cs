// The shop's part of the menu scene: Unity would load these objects from the scene file, which is not
// written, so the tests create them here with their inspector fields set.
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public static class ShopScene
{
    // The first scene, with the persistent shop managers, starts the game and reaches the main menu.
    public static void StartGame()
    {
        FirstScene.Create();
        CreateManagers();
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 600));
    }

    // The menu scene's interstitial triggers.
    public static void Interstitials()
    {
        new GameObject("FirstInterstitial").AddComponent<FirstInterstitial>();
        new GameObject("BackFromGameplayInterstitial").AddComponent<BackFromGameplayInterstitial>();
    }

    // The persistent shop managers: the fade overlay, the store and the ads.
    static void CreateManagers()
    {
        var fade = new GameObject("FadeManager").AddComponent<FadeManager>();
        fade.Fade = new GameObject("Fade");
        fade.Fade.transform.SetParent(fade.transform);
        fade.Fade.SetActive(false);
        new GameObject("ShopManager").AddComponent<ShopManager>();
        new GameObject("AdvertisementManager").AddComponent<AdvertisementManager>();
    }

    public static ShopItem Item(string name, int coins = 0, int gems = 0, int crystals = 0, int gemsCost = 0, int valueInCents = 0)
    {
        var item = ScriptableObject.CreateInstance<ShopItem>();
        item.name = name;
        item.Name = name;
        item.CoinsAmount = coins;
        item.GemsAmount = gems;
        item.CrystalsAmount = crystals;
        item.GemsCost = gemsCost;
        item.ValueInCents = valueInCents;
        return item;
    }

    public static Text Text(Component parent, string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform);
        return go.AddComponent<Text>();
    }

    public static GameObject Child(Component parent, string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform);
        return go;
    }

    // A private [SerializeField] set as the scene file would set it.
    public static void SetField(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    // A gem pack tile: the tile and its Purchaser on one object; the purchaser's completion calls the tile.
    public static ShopGemsTileHandler GemsTile(Purchaser.ProductList package, ShopItem item, out Text priceText)
    {
        var go = new GameObject("GemsTile_" + package, typeof(RectTransform));
        go.SetActive(false);
        var purchaser = go.AddComponent<Purchaser>();
        purchaser.Package = package;
        priceText = Text(purchaser, "Price");
        SetField(purchaser, "priceText", priceText);
        var tile = go.AddComponent<ShopGemsTileHandler>();
        tile.ShopItem = item;
        tile.CurrencyAmountText = Text(tile, "Amount");
        purchaser.onPurchaseComplete.AddListener(product => tile.PurchaseComplete());
        go.SetActive(true);
        return tile;
    }

    // The offers: the welcome and extra offers with their items, and the items that random special
    // offers are made of.
    public static ShopOffersManager OffersManager()
    {
        var go = new GameObject("ShopOffersManager");
        go.SetActive(false);
        var offers = go.AddComponent<ShopOffersManager>();
        offers.WelcomeOffer1 = Offer("WELCOME_OFFER", Item("COINS_M", coins: 2000, valueInCents: 199), Item("GEMS_S", gems: 100, valueInCents: 199), Item("CRYSTALS_S", crystals: 50, valueInCents: 199));
        offers.WelcomeOffer2 = Offer("WELCOME_OFFER", Item("COINS_L", coins: 5000, valueInCents: 499), Item("GEMS_M", gems: 250, valueInCents: 499), Item("CRYSTALS_M", crystals: 100, valueInCents: 499));
        offers.WelcomeOffer3 = Offer("WELCOME_OFFER", Item("COINS_L", coins: 5000, valueInCents: 499), Item("GEMS_M", gems: 250, valueInCents: 499), Item("CRYSTALS_M", crystals: 100, valueInCents: 499));
        offers.ExtraOffer1 = Offer("EXTRA_OFFER", Item("COINS_L", coins: 5000, valueInCents: 499), Item("GEMS_L", gems: 500, valueInCents: 999), Item("CRYSTALS_L", crystals: 200, valueInCents: 999));
        offers.ExtraOffer2 = Offer("EXTRA_OFFER", Item("COINS_XL", coins: 10000, valueInCents: 999), Item("GEMS_L", gems: 500, valueInCents: 999), Item("CRYSTALS_L", crystals: 200, valueInCents: 999));
        offers.CoinsItems = new System.Collections.Generic.List<ShopItem> { Item("COINS_M", coins: 2000, valueInCents: 199), Item("COINS_L", coins: 5000, valueInCents: 499) };
        offers.GemsItems = new System.Collections.Generic.List<ShopItem> { Item("GEMS_S", gems: 100, valueInCents: 199), Item("GEMS_M", gems: 250, valueInCents: 499) };
        offers.ChestsItems = new System.Collections.Generic.List<ShopItem> { Item("CRYSTALS_S", crystals: 50, valueInCents: 199), Item("CRYSTALS_M", crystals: 100, valueInCents: 499) };
        go.SetActive(true);
        return offers;
    }

    static ShopOffer Offer(string name, params ShopItem[] items)
    {
        return new ShopOffer { Name = name, ShopItems = new System.Collections.Generic.List<ShopItem>(items) };
    }

    static ShopSpecialOfferItemHandler OfferItem(Component parent, int index)
    {
        var go = Child(parent, "Item" + index);
        var item = go.AddComponent<ShopSpecialOfferItemHandler>();
        item.HeaderText = Text(item, "Header");
        item.CurrencyAmountText = Text(item, "Amount");
        item.CoinsIcon = Child(item, "CoinsIcon").AddComponent<Image>();
        item.GemsIcon = Child(item, "GemsIcon").AddComponent<Image>();
        item.MainIcon = Child(item, "MainIcon").AddComponent<Image>();
        item.RenderImage = Child(item, "RenderImage").AddComponent<RawImage>();
        return item;
    }

    // The special offer tile with its purchaser; the purchaser's completion calls the tile, as wired in the scene.
    public static ShopSpecialOfferTileHandler SpecialOfferTile()
    {
        var go = new GameObject("SpecialOfferTile", typeof(RectTransform));
        go.SetActive(false);
        var purchaser = go.AddComponent<Purchaser>();
        var tile = go.AddComponent<ShopSpecialOfferTileHandler>();
        tile.ItemHandlers = new[] { OfferItem(tile, 0), OfferItem(tile, 1), OfferItem(tile, 2) };
        tile.HeaderText = Text(tile, "Header");
        tile.TimeLeftText = Text(tile, "TimeLeft");
        tile.TotalValueText = Text(tile, "TotalValue");
        tile.BuyNowForText = Text(tile, "BuyNowFor");
        SetField(tile, "ActivePurchaser", purchaser);
        tile.WelcomeOfferUIObject = Child(tile, "WelcomeOfferUI");
        tile.WelcomeOffer3DObject = Child(tile, "WelcomeOffer3D");
        purchaser.onPurchaseComplete.AddListener(product => tile.SpecialOfferPurchaseCompleted());
        go.SetActive(true);
        return tile;
    }

    public static ShopCustomOfferTileHandler CustomOfferTile()
    {
        var go = new GameObject("CustomOfferTile", typeof(RectTransform));
        go.SetActive(false);
        var purchaser = go.AddComponent<Purchaser>();
        var tile = go.AddComponent<ShopCustomOfferTileHandler>();
        tile.ItemHandlers = new[] { OfferItem(tile, 0), OfferItem(tile, 1), OfferItem(tile, 2) };
        tile.HeaderText = Text(tile, "Header");
        tile.TimeLeftText = Text(tile, "TimeLeft");
        tile.TotalValueText = Text(tile, "TotalValue");
        tile.BuyNowForText = Text(tile, "BuyNowFor");
        SetField(tile, "ActivePurchaser", purchaser);
        tile.WelcomeOfferUIObject = Child(tile, "WelcomeOfferUI");
        tile.WelcomeOffer3DObject = Child(tile, "WelcomeOffer3D");
        purchaser.onPurchaseComplete.AddListener(product => tile.CustomOfferPurchaseCompleted());
        go.SetActive(true);
        return tile;
    }

    static MenuPanel Panel(string name)
    {
        var go = new GameObject(name, typeof(RectTransform), typeof(CanvasGroup));
        go.SetActive(false);
        return go.AddComponent<MenuPanel>();
    }

    // The menu's deep link runner with its panels and its own purchaser for bundles sold in the store.
    public static Deeplink Deeplink(out MenuPanelsManager panels)
    {
        panels = new GameObject("MenuPanelsManager").AddComponent<MenuPanelsManager>();
        var home = Panel("HomePanel");
        var deeplinkObject = new GameObject("Deeplink");
        deeplinkObject.SetActive(false);
        var deeplink = deeplinkObject.AddComponent<Deeplink>();
        deeplink.panelsManager = panels;
        deeplink.shopPanel = Panel("ShopPanel");
        deeplink.gearPanel = Panel("GearPanel");
        deeplink.weaponsPanel = Panel("WeaponsPanel");
        panels.MenuPanels = new System.Collections.Generic.List<MenuPanel> { home, deeplink.shopPanel, deeplink.gearPanel, deeplink.weaponsPanel };
        panels.InitialMenuPanel = home;
        var chestPanel = new GameObject("ChestOpeningPanel", typeof(RectTransform));
        chestPanel.SetActive(false);
        deeplink.chestOpeningPanel = chestPanel.AddComponent<ChestOpeningPanelHandler>();
        var purchaser = deeplinkObject.AddComponent<Purchaser>();
        purchaser.onPurchaseComplete.AddListener(deeplink.PurchaseComplete);
        deeplinkObject.SetActive(true);
        return deeplink;
    }

    // The daily free coins (or gems) tile, which offers a rewarded video once the free claim is taken.
    public static ShopRewardedVideoTileHandler FreeRewardTile(bool gems, ShopItem item)
    {
        var go = new GameObject(gems ? "FreeGemsTile" : "FreeCoinsTile", typeof(RectTransform));
        go.SetActive(false);
        var tile = go.AddComponent<ShopRewardedVideoTileHandler>();
        tile.IsFreeGems = gems;
        tile.ShopItem = item;
        tile.WatchAdText = Child(tile, "WatchAd");
        tile.ClaimText = Child(tile, "Claim");
        tile.TileFade = Child(tile, "Fade");
        tile.NextFreeCurrencyTimerText = Text(tile, "Timer");
        tile.CurrencyAmountText = Text(tile, "Amount");
        go.SetActive(true);
        return tile;
    }

    public static ShopOfferwallTileHandler OfferwallTile(ShopItem item)
    {
        var go = new GameObject("OfferwallTile", typeof(RectTransform));
        go.SetActive(false);
        var tile = go.AddComponent<ShopOfferwallTileHandler>();
        tile.ShopItem = item;
        tile.MoreText = Child(tile, "More");
        tile.ClaimText = Child(tile, "Claim");
        tile.FreeCoinsTimerFade = Child(tile, "TimerFade");
        tile.FreeCoinsTimerText = Text(tile, "Timer");
        tile.CurrencyAmountText = Text(tile, "Amount");
        go.SetActive(true);
        return tile;
    }

    // A config asset that the scene references: its fields are set before Awake and OnEnable, as Unity loads assets.
    static T Asset<T>(string name, System.Action<T> fill) where T : ScriptableObject
    {
        var asset = (T)System.Activator.CreateInstance(typeof(T));
        asset.name = name;
        fill(asset);
        foreach (string message in new[] { "Awake", "OnEnable" })
            for (System.Type t = typeof(T); t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (m != null) { m.Invoke(asset, null); break; }
            }
        return asset;
    }

    static PriceListSpecs Rarity(PriceListIds id, string name)
    {
        return new PriceListSpecs { id = id, name = name, upgradePrices = new[] { 100, 200 }, requiredTokens = new[] { 20, 40 }, xpGainPercentage = new int[0] };
    }

    // GameData's skills (eight, two of each rarity, three levels each) and the rarities' price lists:
    // 20 then 40 tokens, so 60 tokens take a skill to its top level.
    public static PioneerSkills Skills()
    {
        var prices = new GameObject("PriceListConfig").AddComponent<PriceListConfig>();
        prices.specs = new[] { Rarity(PriceListIds.LIST_PRICE_COMMON, "Common"), Rarity(PriceListIds.LIST_PRICE_RARE, "Rare"), Rarity(PriceListIds.LIST_PRICE_EPIC, "Epic"), Rarity(PriceListIds.LIST_PRICE_GALACTIC, "Galactic") };
        var category = Asset<SkillCategory>("ActiveSkill", c => c.ResourcePrefix = "Skill_");
        var damage = Asset<SkillUpgradeType>("DamageIncreaseUpgrade", t => { });
        Skill Make(string name, PriceListIds rarity)
        {
            return Asset<Skill>(name, s =>
            {
                s.Category = category;
                s.UpgradePrices = rarity;
                s.GetSkillUpgrades().Add(new SkillUpgrade { UpgradeType = damage, Values = new System.Collections.Generic.List<float> { 1f, 2f, 3f } });
            });
        }
        var skills = Asset<PioneerSkills>("PioneerSkills", p =>
        {
            p.ActiveSkill = category;
            p.Grenade = Make("Grenade", PriceListIds.LIST_PRICE_COMMON);
            p.HealthPack = Make("HealthPack", PriceListIds.LIST_PRICE_COMMON);
            p.Turret = Make("Turret", PriceListIds.LIST_PRICE_RARE);
            p.Minefield = Make("Minefield", PriceListIds.LIST_PRICE_RARE);
            p.OrbitalStrike = Make("OrbitalStrike", PriceListIds.LIST_PRICE_EPIC);
            p.Charge = Make("Charge", PriceListIds.LIST_PRICE_EPIC);
            p.Flamethrower = Make("Flamethrower", PriceListIds.LIST_PRICE_GALACTIC);
            p.TeslaGun = Make("TeslaGun", PriceListIds.LIST_PRICE_GALACTIC);
        });
        GameData.Instance.pioneerSkills = skills;
        return skills;
    }

    // The skill card prefab (a template the shop's cards copy).
    static GameObject SkillCard()
    {
        var go = new GameObject("SkillCard", typeof(RectTransform));
        var card = go.AddComponent<SkillCardHandler>();
        card.NameText = Text(card, "Name");
        card.RarityText = Text(card, "Rarity");
        card.LevelText = Text(card, "Level");
        card.ProgressText = Text(card, "Progress");
        card.AmountText = Text(card, "Amount");
        card.Icon = Child(card, "Icon").AddComponent<Image>();
        card.ProgressFill = Child(card, "ProgressFill").AddComponent<Image>();
        card.Glow = Child(card, "Glow").AddComponent<Image>();
        card.Border = Child(card, "Border").AddComponent<Image>();
        card.BorderHighlight1 = Child(card, "BorderHighlight1").AddComponent<Image>();
        card.BorderHighlight2 = Child(card, "BorderHighlight2").AddComponent<Image>();
        card.UpgradeArrow = Child(card, "UpgradeArrow");
        return go;
    }

    // The skill cards tile: three cards sold for coins, rerolled for 10 gems.
    public static ShopCardsTileHandler CardsTile()
    {
        var fireworks = GameObject.StandInPrefab("VFX_UI_Fireworks2");
        fireworks.AddComponent<ParticleSystem>();
        Resources.StandInAdd("Effects/Particles/VFX_UI_Fireworks2", fireworks);
        var cardPrefab = SkillCard();
        var go = new GameObject("CardsTile", typeof(RectTransform));
        go.SetActive(false);
        var tile = go.AddComponent<ShopCardsTileHandler>();
        tile.CommonCardBaseCost = 50;
        tile.RareCardBaseCost = 100;
        tile.EpicCardBaseCost = 500;
        tile.GalacticCardBaseCost = 2000;
        tile.RerollCost = 10;
        tile.RerollCostText = Text(tile, "RerollCost");
        tile.RerollTimeText = Text(tile, "RerollTime");
        tile.ShopCardHandlers = new ShopCardHandler[3];
        for (int i = 0; i < 3; i++)
        {
            var card = Child(tile, "ShopCard" + i).AddComponent<ShopCardHandler>();
            card.CommonCardFrequency = 60f;
            card.RareCardFrequency = 30f;
            card.EpicCardFrequency = 9f;
            card.GalacticCardFrequency = 1f;
            card.BuyCardButton = Child(card, "BuyButton");
            card.PriceText = Text(card, "Price");
            card.SkillCardPrefab = cardPrefab;
            tile.ShopCardHandlers[i] = card;
        }
        go.SetActive(true);
        return tile;
    }

    public static ShopCoinsForGemsTileHandler CoinsForGemsTile(ShopItem item)
    {
        var go = new GameObject("CoinsForGemsTile", typeof(RectTransform));
        go.SetActive(false);
        var tile = go.AddComponent<ShopCoinsForGemsTileHandler>();
        tile.ShopItem = item;
        tile.CoinsText = Text(tile, "Coins");
        tile.GemsText = Text(tile, "Gems");
        go.SetActive(true);
        return tile;
    }
}
