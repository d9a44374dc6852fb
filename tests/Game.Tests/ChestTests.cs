/*
 * Each test sets up a returning player with a chosen number of gems, opens the shop, then buys or
 * opens chests and checks the cards shown, coins, gems and saved tokens. ShownCards reads each
 * card's token count from its amount text, and OpenAndContinue opens one chest and moves past its
 * results. The queued-chest tests assign ChestsConfigs a list of two chest configs and activate
 * the opening panel directly, so each OpenAndContinue handles the next chest in the list. The
 * first test restarts the engine to show its gains came from the save.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.StandIn;
using Xunit;

// A chest bought in the shop (or a free one) opens into skill cards, whose tokens and the chest's
// coins are the player's and saved.
public class ChestTests : GameTest
{
    static MenuScene OpenShop(int gems)
    {
        MenuScene.StartGame();
        MenuScene.ReturningPlayer(2);
        // Gems are added before the menu loads, so the currency display starts from that amount.
        GameData.Instance.addGems(gems, "test", false);
        var menu = MenuScene.Load();
        MenuScene.Tap(menu.ShopButton);
        Engine.Run(10);
        return menu;
    }

    // The cards the opened chest shows, with the number of tokens on each.
    static Dictionary<string, int> ShownCards(MenuScene menu)
    {
        // The regex takes the digits between a '>' and a '<', so a text such as x<b>3</b> gives 3;
        // with no match the group is empty and int.Parse throws. ToDictionary also throws if two
        // cards show the same skill.
        return menu.ChestOpening.CardsGrid.GetComponentsInChildren<SkillCardHandler>()
            .ToDictionary(card => card.Skill.Id, card => int.Parse(Regex.Match(card.AmountText.text, @">(\d+)<").Groups[1].Value));
    }

    static void OpenAndContinue(MenuScene menu)
    {
        MenuScene.Tap(menu.ChestOpening.TapToOpen);
        // The wait lets the cards be dealt before Continue is expected to show.
        MenuScene.Wait(5);
        Assert.True(menu.ChestOpening.ContinueButton.activeSelf);
        MenuScene.Tap(menu.ChestOpening.ContinueButton);
        Engine.Run(5);
    }

    [Fact]
    public void ChestBoughtWithGemsOpensIntoCardsTokensAndCoinsThatAreSaved()
    {
        var menu = OpenShop(50);
        Assert.Equal("50", menu.Gems.CurrencyText.text);
        MenuScene.Tap(menu.ShopPanel.transform.Find("ShopScroll/Content/ChestTile").gameObject);
        Assert.Equal("50", menu.ChestDetails.GemsCostText.text);
        // The chest costs 50 gems and carries 100 bonus coins, which the opening later pays.
        Assert.Equal("Bonus: <size=55>100</size> coins", menu.ChestDetails.CoinsAmountText.text);

        MenuScene.Tap(menu.ChestDetails.transform.Find("Buy").gameObject);
        Assert.Equal(0, GameData.Instance.getGems());
        Assert.False(menu.ChestDetails.gameObject.activeSelf);
        Assert.True(menu.ChestOpening.TapToOpen.activeSelf);

        MenuScene.Tap(menu.ChestOpening.TapToOpen);
        MenuScene.Wait(5);
        Dictionary<string, int> cards = ShownCards(menu);
        // Two distinct skills with 5 tokens between them.
        Assert.Equal(2, cards.Count);
        Assert.Equal(5, cards.Values.Sum());
        Assert.Equal("x 100", menu.ChestOpening.CurrencyText.text);
        MenuScene.Tap(menu.ChestOpening.ContinueButton);
        Engine.Run(5);
        Assert.False(menu.ChestOpening.gameObject.activeSelf);
        Assert.Equal(100, GameData.Instance.getCoins());
        // The currency labels update a few frames after the balances do.
        MenuScene.Wait(3);
        Assert.Equal("0", menu.Gems.CurrencyText.text);
        Assert.Equal("100", menu.Coins.CurrencyText.text);
        Assert.Empty(Engine.Exceptions);

        // Reset and StartGame reload from the save, so coins, gems and each card's tokens must
        // have been saved.
        Engine.Reset();
        MenuScene.StartGame();
        Assert.Equal(100, GameData.Instance.getCoins());
        Assert.Equal(0, GameData.Instance.getGems());
        foreach (var card in cards)
        {
            Assert.Equal(card.Value, GameData.Instance.getTokenCount(card.Key));
        }
    }

    [Fact]
    public void ChestNotBoughtWithoutEnoughGems()
    {
        var menu = OpenShop(40);
        bool told = false;
        // The flag records whether GameData raised NotEnoughGems during the buy.
        GameData.Instance.NotEnoughGems += () => told = true;
        MenuScene.Tap(menu.ShopPanel.transform.Find("ShopScroll/Content/ChestTile").gameObject);
        MenuScene.Tap(menu.ChestDetails.transform.Find("Buy").gameObject);
        Assert.True(told);
        // 40 gems are below the 50 price: nothing is spent and no opening starts.
        Assert.Equal(40, GameData.Instance.getGems());
        Assert.False(menu.ChestOpening.gameObject.activeSelf);

        // The back key closes the details.
        MenuScene.PressBack();
        Assert.False(menu.ChestDetails.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FreeChestOpensOnceThenWaitsForItsCooldown()
    {
        var menu = OpenShop(0);
        var slot = menu.FreeChests.Slots[0];
        Assert.True(slot.ReadyObject.activeSelf);

        MenuScene.Tap(slot.OpenButton);
        Assert.True(menu.ChestOpening.gameObject.activeSelf);
        OpenAndContinue(menu);
        // The free chest pays 40 coins and costs no gems.
        Assert.Equal(40, GameData.Instance.getCoins());
        Assert.Equal(0, GameData.Instance.getGems());
        Assert.False(slot.ReadyObject.activeSelf);
        // The cooldown shows 04:00:00, or 03:59 and seconds if a second has ticked.
        Assert.Matches(@"^0(4:00:00|3:59:\d\d)$", slot.TimerText.text);

        // During the cooldown a tap opens no chest.
        MenuScene.Tap(slot.OpenButton);
        Assert.False(menu.ChestOpening.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    // Chests opened one after another (a bundle, several level-up rewards) each give their own coins.
    [Fact]
    public void QueuedChestsEachGiveTheirOwnCoins()
    {
        var menu = OpenShop(0);
        // The wooden chest pays 100 and the free one 40, so coins go from 100 to 140.
        menu.ChestOpening.ChestsConfigs = new List<TokenCurrencyChest> { menu.WoodenChest, menu.FreeChest };
        menu.ChestOpening.gameObject.SetActive(true);

        OpenAndContinue(menu);
        Assert.Equal(100, GameData.Instance.getCoins());
        // The panel stays open while a chest is queued and closes after the last.
        Assert.True(menu.ChestOpening.gameObject.activeSelf);

        OpenAndContinue(menu);
        Assert.Equal(140, GameData.Instance.getCoins());
        Assert.False(menu.ChestOpening.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    // A rare-only chest opened after a wooden one draws with its own weights.
    [Fact]
    public void QueuedChestsEachDrawWithTheirOwnRarityWeights()
    {
        var menu = OpenShop(0);
        menu.FreeChest.CommonTokenFrequency = 0;
        // Common weight 0 and rare weight 100 mean every card of this chest must be rare.
        menu.FreeChest.RareTokenFrequency = 100;
        menu.ChestOpening.ChestsConfigs = new List<TokenCurrencyChest> { menu.WoodenChest, menu.FreeChest };
        menu.ChestOpening.gameObject.SetActive(true);

        OpenAndContinue(menu);
        // OpenAndContinue passed the wooden chest; these steps open the second without continuing,
        // so its cards are still in the grid.
        MenuScene.Tap(menu.ChestOpening.TapToOpen);
        MenuScene.Wait(5);
        Assert.All(menu.ChestOpening.CardsGrid.GetComponentsInChildren<SkillCardHandler>(), card => Assert.Equal(PriceListIds.LIST_PRICE_RARE, card.Skill.UpgradePrices));
        Assert.Empty(Engine.Exceptions);
    }

    // Two weapon-only chests in a row, the first capped at one token a card: each card of the second
    // shows the tokens that chest gave, though the same skill stood in the same slot before.
    [Fact]
    public void EachCardShowsTheTokensItsOwnChestGave()
    {
        var menu = OpenShop(0);
        menu.FreeChest.BannedCategories.AddRange(new[] { GameData.Instance.getSkills().PassiveSkill, GameData.Instance.getSkills().ActiveSkill });
        menu.ChestOpening.ChestsConfigs = new List<TokenCurrencyChest> { menu.FreeChest, menu.FreeChest };
        menu.ChestOpening.ForcedTokensCount = 1;
        menu.ChestOpening.gameObject.SetActive(true);

        OpenAndContinue(menu);
        MenuScene.Tap(menu.ChestOpening.TapToOpen);
        MenuScene.Wait(5);
        Dictionary<string, int> cards = ShownCards(menu);
        Assert.Equal(2, cards.Count);
        foreach (var card in cards)
        {
            // Each saved count minus the first chest's single token must equal the shown count, so
            // a card shows only the second chest's tokens; this relies on both chests giving the
            // same two skills.
            Assert.Equal(GameData.Instance.getTokenCount(card.Key) - 1, card.Value);
        }
        Assert.Empty(Engine.Exceptions);
    }
}
