/*
 * Drives shop free-reward tiles, menu interstitials and results-screen coin multipliers through
 * the game's own scripts. Each test starts a scene helper, builds the components it needs, then
 * advances frames with Engine.Run or with Engine.RunUntil under a frame limit. Results are read
 * from GameData balances, the active state of tile objects and the events recorded in
 * SwrveComponent's SDK. A test that needs a second start calls Engine.Reset first, and static
 * state such as the session interstitial count is set between Reset and StartGame. Every test ends
 * by asserting that Engine.Exceptions is empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using Xunit;

// Daily free coins and gems in the shop, a rewarded video once per claim cycle, and interstitials
// in the menu within their caps.
public class AdsAndFreeRewardsTests : GameTest
{
    [Fact]
    public void FreeCoinsAreClaimedOnceADayAndARewardedVideoGrantsThemOnceMore()
    {
        ShopScene.StartGame();
        // The offerwall switched off remotely, so the offerwall tile counts down once its coins are taken.
        SwrveComponent.Instance.SDK.ResourceManager.UserResources["AdsOfferwall_Android"] = new Dictionary<string, string> { { "MenuActive", "false" } };
        // The first argument picks the currency: false gives the coins tile worth 100 and true the
        // gems tile worth 3, as the balances after the first claims show.
        var tile = ShopScene.FreeRewardTile(false, ShopScene.Item("FREE_COINS", coins: 100));
        var gemsTile = ShopScene.FreeRewardTile(true, ShopScene.Item("FREE_GEMS", gems: 3));
        var offerwall = ShopScene.OfferwallTile(ShopScene.Item("FREE_COINS", coins: 100));
        Engine.Run(5);
        Assert.True(tile.ClaimText.activeSelf);
        Assert.Equal("100", tile.CurrencyAmountText.text);

        // From an empty balance the first claim on each tile gives exactly its amount, 0 + 100
        // coins and 0 + 3 gems, and the coins tile then offers a video.
        tile.ClaimButtonClicked();
        gemsTile.ClaimButtonClicked();
        Engine.Run(2);
        Assert.Equal(100, GameData.Instance.getCoins());
        Assert.Equal(3, GameData.Instance.getGems());
        Assert.True(tile.WatchAdText.activeSelf);
        // The offerwall tile shares the free coins: it now counts down, with no "Claim" over the timer.
        Assert.True(offerwall.FreeCoinsTimerFade.activeSelf);
        Assert.False(offerwall.ClaimText.activeSelf);

        // The second click on the coins tile plays the rewarded video, granting 100 again (100 +
        // 100 = 200) and fading the tile behind a full 24-hour countdown.
        tile.ClaimButtonClicked();
        Engine.Run(2);
        Assert.Equal(200, GameData.Instance.getCoins());
        Assert.True(tile.TileFade.activeSelf);
        Assert.False(tile.WatchAdText.activeSelf);
        Assert.Equal("24:00:00", tile.NextFreeCurrencyTimerText.text);

        // Both free coin sources are spent for this cycle, so neither a third click nor the
        // offerwall's click moves the balance from 200.
        tile.ClaimButtonClicked();
        offerwall.ClaimButtonClicked();
        Engine.Run(2);
        Assert.Equal(200, GameData.Instance.getCoins());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void OnceItsFreeCoinsAreTakenTheOfferwallTileOpensTheOfferwall()
    {
        // The offerwall is not switched off here, so once its free coins are taken it shows "More"
        // instead of a countdown.
        ShopScene.StartGame();
        var offerwall = ShopScene.OfferwallTile(ShopScene.Item("FREE_COINS", coins: 100));
        Engine.Run(5);
        offerwall.ClaimButtonClicked();
        Engine.Run(2);
        Assert.True(offerwall.MoreText.activeSelf);
        Assert.False(offerwall.FreeCoinsTimerFade.activeSelf);

        // This second click opens the offerwall, seen as an ads.offerwallShow event, and grants
        // nothing: coins stay at the first 100.
        offerwall.ClaimButtonClicked();
        Assert.Contains(SwrveComponent.Instance.SDK.SentEvents, e => e.Name == "ads.offerwallShow");
        Assert.Equal(100, GameData.Instance.getCoins());
        Assert.Empty(Engine.Exceptions);
    }

    static int MenuInterstitialsShown()
    {
        // Counts menu placements only, so interstitials shown elsewhere do not enter the cap
        // checks.
        return SwrveComponent.Instance.SDK.SentEvents.Count(e => e.Name == "ads.interstitialShow" && e.Payload["where"] == "menu");
    }

    [Fact]
    public void TheMenuInterstitialShowsOnceToReturningPlayersUnderTheCap()
    {
        ShopScene.StartGame();
        ShopScene.Interstitials();
        // Phase one: the tutorial is finished and saved in this same session, and no menu
        // interstitial is expected.
        GameData.Instance.completeTutorial();
        GameData.Instance.savePlayerData();
        Engine.Run(40);
        Assert.Equal(0, MenuInterstitialsShown());

        Engine.Reset();
        // Phase two sets the session count to 5 after Reset and before the start; still no menu
        // interstitial is expected, so 5 is at or over the cap.
        AdvertisementManager.NumberOfInterstitialsShownThisSession = 5;
        ShopScene.StartGame();
        ShopScene.Interstitials();
        Engine.Run(40);
        Assert.Equal(0, MenuInterstitialsShown());

        Engine.Reset();
        // Phase three leaves the count alone and expects exactly one menu interstitial with the
        // count ending at 1, so the test relies on Reset leaving the count at 0 and on the saved
        // progress making the player a returning one.
        ShopScene.StartGame();
        ShopScene.Interstitials();
        Engine.Run(40);
        Assert.Equal(1, MenuInterstitialsShown());
        Assert.Equal(1, AdvertisementManager.NumberOfInterstitialsShownThisSession);
        Assert.Contains(SwrveComponent.Instance.SDK.SentEvents, e => e.Name == "ads.interstitialClosed");
        Assert.Empty(Engine.Exceptions);
    }

    // A player past the tutorial wins the second mission and its results offer the double-coins video.
    static ResultsScreenHandler WinLevelOneUpToTheDoubleCoinsVideo()
    {
        GameData.Instance.completeTutorial();
        GameData.Instance.setCompletedLevels(1);
        // Adds the ad manager that the triple-coins test later reads through
        // AdvertisementManager.Instance.
        new GameObject("AdvertisementManager").AddComponent<AdvertisementManager>();
        MissionScene.PlayLevel(1);
        ResultsScreenHandler results = MissionScene.Current.Results;
        // A single attack press starts the fight; up to 1500 frames may then pass before the
        // double-coins button shows, and the coins read right after are taken as the mission's.
        MissionScene.Current.AttackButton.OnPointerDown(new PointerEventData(null));
        Assert.True(Engine.RunUntil(() => results.DoubleCoinsButton.gameObject.activeInHierarchy, 1500));
        return results;
    }

    [Fact]
    public void ARewardedVideoOnTheResultsOfAWonMissionDoublesItsCoins()
    {
        MissionScene.StartGame();
        ResultsScreenHandler results = WinLevelOneUpToTheDoubleCoinsVideo();
        int missionCoins = GameData.Instance.getCoins();
        Assert.True(missionCoins > 0);

        // With, say, 60 mission coins, doubling ends at 120, labels the offer "x2", hides the
        // button and lets the total column count up to "+120".
        results.multiplyCoinsPressed(2);
        Engine.Run(2);

        Assert.Equal(2 * missionCoins, GameData.Instance.getCoins());
        Assert.Equal("x2", results.doubleCoinsInfo.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.False(results.DoubleCoinsButton.gameObject.activeSelf);
        Assert.True(Engine.RunUntil(() => results.resultCols[1].totalText.text == "+" + 2 * missionCoins, 120));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ATripleVideoAfterTheDoubleGrantsThreeTimesTheMissionsCoinsAsShown()
    {
        MissionScene.StartGame();
        // Switches on the triple-coins offer through the AdsRewardedVideos_Android resource before
        // the mission starts.
        SwrveComponent.Instance.SDK.ResourceManager.UserResources["AdsRewardedVideos_Android"] = new Dictionary<string, string> { { "TrippleCoinsEnabled", "true" } };
        ResultsScreenHandler results = WinLevelOneUpToTheDoubleCoinsVideo();
        int missionCoins = GameData.Instance.getCoins();

        results.multiplyCoinsPressed(2);
        Assert.True(Engine.RunUntil(() => GameData.Instance.getCoins() == 2 * missionCoins, 120));
        // The triple press waits until a rewarded video is ready again, as the first one was just
        // watched.
        Assert.True(Engine.RunUntil(() => AdvertisementManager.Instance.HasRewardedVideo(), 300));
        results.multiplyCoinsPressed(3);

        // The triple replaces the double rather than stacking on it: with 60 mission coins the
        // balance goes 60, 120, then 180, not 360.
        Assert.True(Engine.RunUntil(() => GameData.Instance.getCoins() != 2 * missionCoins, 120));
        Assert.Equal(3 * missionCoins, GameData.Instance.getCoins());
        Assert.True(Engine.RunUntil(() => results.resultCols[1].totalText.text == "+" + 3 * missionCoins, 120));
        Assert.Empty(Engine.Exceptions);
    }
}
