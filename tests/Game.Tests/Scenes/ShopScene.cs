// The shop's part of the menu scene: Unity would load these objects from the scene file, which is not
// written, so the tests create them here with their inspector fields set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static MenuScene;
using static MissionScene.Configs;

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

    // A private [SerializeField] set as the scene file would set it.
    public static void SetField(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    // A gem pack tile: the tile and its Purchaser on one object; the purchaser's completion calls the tile.
    public static ShopGemsTileHandler GemsTile(Purchaser.ProductList package, ShopItem item, out Text priceText)
    {
        Text price = null;
        var tile = Ui<ShopGemsTileHandler>("GemsTile_" + package, null, t =>
        {
            var purchaser = t.GetComponent<Purchaser>();
            purchaser.Package = package;
            SetField(purchaser, "priceText", price = Widget<Text>(purchaser, "Price"));
            t.ShopItem = item;
            purchaser.onPurchaseComplete.AddListener(product => t.PurchaseComplete());
        }, extra: typeof(Purchaser));
        priceText = price;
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
        offers.CoinsItems = new List<ShopItem> { Item("COINS_M", coins: 2000, valueInCents: 199), Item("COINS_L", coins: 5000, valueInCents: 499) };
        offers.GemsItems = new List<ShopItem> { Item("GEMS_S", gems: 100, valueInCents: 199), Item("GEMS_M", gems: 250, valueInCents: 499) };
        offers.ChestsItems = new List<ShopItem> { Item("CRYSTALS_S", crystals: 50, valueInCents: 199), Item("CRYSTALS_M", crystals: 100, valueInCents: 499) };
        go.SetActive(true);
        return offers;
    }

    static ShopOffer Offer(string name, params ShopItem[] items)
    {
        return new ShopOffer { Name = name, ShopItems = new List<ShopItem>(items) };
    }

    // An offer tile with its three items and its purchaser, whose completion the tile hears (completed), as wired in the scene.
    static T OfferTile<T>(Action<T, Purchaser> completed) where T : Component
    {
        return Ui<T>(typeof(T).Name, null, t =>
        {
            SetField(t, "ItemHandlers", Enumerable.Range(0, 3).Select(i => Ui<ShopSpecialOfferItemHandler>("Item" + i, t.transform)).ToArray());
            SetField(t, "ActivePurchaser", t.GetComponent<Purchaser>());
            completed(t, t.GetComponent<Purchaser>());
        }, extra: typeof(Purchaser));
    }

    public static ShopSpecialOfferTileHandler SpecialOfferTile()
    {
        return OfferTile<ShopSpecialOfferTileHandler>((t, p) => p.onPurchaseComplete.AddListener(product => t.SpecialOfferPurchaseCompleted()));
    }

    public static ShopCustomOfferTileHandler CustomOfferTile()
    {
        return OfferTile<ShopCustomOfferTileHandler>((t, p) => p.onPurchaseComplete.AddListener(product => t.CustomOfferPurchaseCompleted()));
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
        panels.MenuPanels = new List<MenuPanel> { home, deeplink.shopPanel, deeplink.gearPanel, deeplink.weaponsPanel };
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
        return Ui<ShopRewardedVideoTileHandler>(gems ? "FreeGemsTile" : "FreeCoinsTile", null, t => { t.IsFreeGems = gems; t.ShopItem = item; });
    }

    public static ShopOfferwallTileHandler OfferwallTile(ShopItem item, Transform parent = null)
    {
        return Ui<ShopOfferwallTileHandler>("OfferwallTile", parent, t => t.ShopItem = item);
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
                s.GetSkillUpgrades().Add(new SkillUpgrade { UpgradeType = damage, Values = new List<float> { 1f, 2f, 3f } });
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

    // The skill cards tile: three cards sold for coins, rerolled for 10 gems.
    public static ShopCardsTileHandler CardsTile()
    {
        MissionScene.Configs.Prefab("Effects/Particles/VFX_UI_Fireworks2", typeof(ParticleSystem));
        // The skill card prefab (a template the shop's cards copy).
        GameObject cardPrefab = Ui<SkillCardHandler>("SkillCard", null).gameObject;
        return Ui<ShopCardsTileHandler>("CardsTile", null, tile =>
        {
            tile.CommonCardBaseCost = 50;
            tile.RareCardBaseCost = 100;
            tile.EpicCardBaseCost = 500;
            tile.GalacticCardBaseCost = 2000;
            tile.RerollCost = 10;
            tile.ShopCardHandlers = Enumerable.Range(0, 3).Select(i => Ui<ShopCardHandler>("ShopCard" + i, tile.transform, card =>
            {
                card.CommonCardFrequency = 60f;
                card.RareCardFrequency = 30f;
                card.EpicCardFrequency = 9f;
                card.GalacticCardFrequency = 1f;
                card.SkillCardPrefab = cardPrefab;
            })).ToArray();
        });
    }

    public static ShopCoinsForGemsTileHandler CoinsForGemsTile(ShopItem item)
    {
        return Ui<ShopCoinsForGemsTileHandler>("CoinsForGemsTile", null, t => t.ShopItem = item);
    }
}
