/*
 * Drives the shop's tiles through the ShopScene builders and Engine frames, then checks GameData's
 * balances, token counts and the cards on show. Each test builds its tiles and runs a few frames
 * before it adds any currency. Store-priced products go through a Purchaser. BuyProduct is granted
 * only after StandInStore.ApproveNextPurchase; without it the purchase ends with nothing granted.
 * Engine.Reset followed by a fresh start checks what is kept across a restart.
 */
using System.Linq;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// The shop sells skill tokens for coins, rerolls its cards and exchanges gems for coins;
// gem packs and offers are priced by the store and granted only when the store answers paid.
public class ShopTests : GameTest
{
    /// <summary>
    /// Reads the skill id of each card in the tile's card order, so the results of two calls can be
    /// compared as arrays or as sets.
    /// </summary>
    static string[] ShownSkills(ShopCardsTileHandler tile)
    {
        return tile.ShopCardHandlers.Select(c => c.GetComponentInChildren<SkillCardHandler>().Skill.Id).ToArray();
    }

    /// <summary>
    /// Starts with 5000 coins and 30 gems. A card is bought at its shown price, a reroll costs 10
    /// gems (30 down to 20) and replaces every shown skill, and the last 20 gems are exchanged for
    /// 1000 coins.
    /// </summary>
    [Fact]
    public void TokensAreBoughtWithCoinsCardsRerolledWithGemsAndGemsExchangedForCoins()
    {
        ShopScene.StartGame();
        ShopScene.Skills();
        var cards = ShopScene.CardsTile();
        var exchange = ShopScene.CoinsForGemsTile(ShopScene.Item("COINS_FOR_GEMS", coins: 1000, gemsCost: 20));
        Engine.Run(3);
        GameData.Instance.addCoins(5000, "test", false);
        GameData.Instance.addGems(30, "test", false);

        ShopCardHandler card = cards.ShopCardHandlers[0];
        SkillCardHandler shown = card.GetComponentInChildren<SkillCardHandler>();
        Assert.Equal("0 / 20", shown.ProgressText.text);
        // The price comes from the card's own text, so the coin check follows whatever price the
        // shop shows; for example, a price of 300 leaves 4700 coins.
        int price = int.Parse(card.PriceText.text);
        card.BuyCardClicked();
        Assert.Equal(5000 - price, GameData.Instance.getCoins());
        // The progress text leaves its starting 0 / 20 once the bought token is counted.
        Assert.NotEqual("0 / 20", shown.ProgressText.text);
        Assert.True(GameData.Instance.getTokenCount(shown.Skill.Id) > 0);

        string[] before = ShownSkills(cards);
        cards.RerollButtonClicked();
        Engine.Run(5);
        Assert.Equal(20, GameData.Instance.getGems());
        // No skill shown before the reroll may appear after it, so an empty intersection is
        // required, not just a new order.
        Assert.Empty(ShownSkills(cards).Intersect(before));

        exchange.ExchangeCurrency();
        Assert.Equal(0, GameData.Instance.getGems());
        // Coins end at 5000 minus the card price plus 1000; with a price of 300 that is 5700.
        Assert.Equal(5000 - price + 1000, GameData.Instance.getCoins());
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// Starts with 0 coins and 9 gems, one short of the 10 gems a reroll took in the previous test
    /// and short of the exchange's 20.
    /// </summary>
    [Fact]
    public void WhatThePlayerCannotPayIsRefusedAndTheCardsOnShowSurviveARestart()
    {
        ShopScene.StartGame();
        ShopScene.Skills();
        var cards = ShopScene.CardsTile();
        var exchange = ShopScene.CoinsForGemsTile(ShopScene.Item("COINS_FOR_GEMS", coins: 1000, gemsCost: 20));
        Engine.Run(3);
        // Both refusal events add to one counter; three refusals are expected, one for each
        // refused action.
        int refusals = 0;
        GameData.Instance.NotEnoughCoins += () => refusals++;
        GameData.Instance.NotEnoughGems += () => refusals++;
        GameData.Instance.addGems(9, "test", false);
        string[] onShow = ShownSkills(cards);

        cards.ShopCardHandlers[0].BuyCardClicked();
        cards.RerollButtonClicked();
        exchange.ExchangeCurrency();
        Engine.Run(5);

        Assert.Equal(3, refusals);
        Assert.Equal(9, GameData.Instance.getGems());
        Assert.Equal(0, GameData.Instance.getCoins());
        Assert.All(onShow, id => Assert.Equal(0, GameData.Instance.getTokenCount(id)));
        // A refused reroll leaves the same cards, in the same order.
        Assert.Equal(onShow, ShownSkills(cards));

        // After the reset the tiles are built again from scratch; the same skills in the same
        // order show that the cards on show are kept across the restart.
        Engine.Reset();
        ShopScene.StartGame();
        ShopScene.Skills();
        cards = ShopScene.CardsTile();
        Engine.Run(3);
        Assert.Equal(onShow, ShownSkills(cards));
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// The first BuyProduct has no approval queued, so it ends unpaid: the fade shown while the
    /// store is asked goes away, and neither gems nor paying-user status are granted.
    /// </summary>
    [Fact]
    public void AGemPackIsAskedOfTheStoreAndGrantedOnlyWhenPaid()
    {
        ShopScene.StartGame();
        var tile = ShopScene.GemsTile(Purchaser.ProductList.SMALL_HC, ShopScene.Item("GEMS_S", gems: 80), out Text price);
        var purchaser = tile.GetComponent<Purchaser>();
        // Thirty frames let the store answer with the price before the price text is read.
        Engine.Run(30);
        Assert.Equal("$0.99", price.text);
        Assert.Equal("80", tile.CurrencyAmountText.text);

        purchaser.BuyProduct();
        Assert.True(FadeManager.Instance.Fade.activeSelf);
        Engine.Run(5);
        Assert.False(FadeManager.Instance.Fade.activeSelf);
        Assert.Equal(0, GameData.Instance.getGems());
        Assert.False(GameData.Instance.IsPayingUser());

        // With approval queued, the same call is granted: the tile's 80 gems, paying-user status
        // and small_hc among the verified purchase ids.
        StandInStore.ApproveNextPurchase();
        purchaser.BuyProduct();
        Engine.Run(5);
        Assert.Equal(80, GameData.Instance.getGems());
        Assert.True(GameData.Instance.IsPayingUser());
        Assert.Contains("small_hc", GameData.Instance.GetVerifiedPurchasesIds());
        Assert.False(FadeManager.Instance.Fade.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// The special tile starts on the first welcome offer and the custom tile on the third. Buying
    /// the special tile's offer moves it on to ext_off_1, and buying the custom one afterwards
    /// switches that tile to an offer built from remote config.
    /// </summary>
    [Fact]
    public void OffersArePricedAndShownAndABoughtOfferGrantsItsItemsAndMakesWayForTheNext()
    {
        ShopScene.StartGame();
        ShopScene.OffersManager();
        var special = ShopScene.SpecialOfferTile();
        var custom = ShopScene.CustomOfferTile();
        Engine.Run(30);
        Assert.Equal(ShopManager.ProductIdPrefix + "wel_off_1", special.GetComponent<Purchaser>().ProductID);
        Assert.Equal("Buy now for $0.99", special.BuyNowForText.text);
        Assert.Equal("83% off", special.TotalValueText.text);
        Assert.Equal("2000 ", special.ItemHandlers[0].CurrencyAmountText.text);
        Assert.Equal(ShopManager.ProductIdPrefix + "wel_off_3", custom.GetComponent<Purchaser>().ProductID);

        // ButtonBuyClicked comes before each BuyProduct; this first pair runs without approval, so
        // no coins arrive.
        special.ButtonBuyClicked();
        special.GetComponent<Purchaser>().BuyProduct();
        Engine.Run(5);
        Assert.Equal(0, GameData.Instance.getCoins());

        StandInStore.ApproveNextPurchase();
        special.ButtonBuyClicked();
        special.GetComponent<Purchaser>().BuyProduct();
        Engine.Run(5);
        // The first welcome offer grants 2000 coins, 100 gems and 50 crystals, in the array's
        // order.
        Assert.Equal(new[] { 2000, 100, 50 }, new[] { GameData.Instance.getCoins(), GameData.Instance.getGems(), GameData.Instance.getCrystals() });
        // Bought, the first welcome offer also passes over the second.
        Assert.Equal(ShopManager.ProductIdPrefix + "ext_off_1", special.GetComponent<Purchaser>().ProductID);

        StandInStore.ApproveNextPurchase();
        custom.ButtonBuyClicked();
        custom.GetComponent<Purchaser>().BuyProduct();
        Engine.Run(5);
        // 7000 is the earlier 2000 plus the third welcome offer's 5000 coins.
        Assert.Equal(7000, GameData.Instance.getCoins());
        // After the welcome offer, the custom offer is made of the items named by the remote config.
        Assert.Equal(ShopManager.ProductIdPrefix + "spe_off_s", custom.GetComponent<Purchaser>().ProductID);
        Assert.Equal("50% off", custom.TotalValueText.text);
        Assert.All(custom.ItemHandlers, item => Assert.Equal("Pile of coins", item.HeaderText.text));
        Assert.All(custom.ItemHandlers, item => Assert.Equal("5000 ", item.CurrencyAmountText.text));
        Assert.Empty(Engine.Exceptions);
    }
}
