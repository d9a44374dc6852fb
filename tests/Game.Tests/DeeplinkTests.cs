using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;
using Xunit;

// Deep links (from Swrve messages, the server or the console) grant currencies, open menu
// panels and sell bundles for coins and gems or through the store.
public class DeeplinkTests : GameTest
{
    [Fact]
    public void ADeepLinkGrantsCurrenciesAndOpensAPanel()
    {
        ShopScene.StartGame();
        var deeplink = ShopScene.Deeplink(out MenuPanelsManager panels);
        Engine.Run(2);

        deeplink.execute("addcoins 100; addgems 5;addcrystals 7;menushop");
        Engine.Run(2);

        Assert.Equal(new[] { 100, 5, 7 }, new[] { GameData.Instance.getCoins(), GameData.Instance.getGems(), GameData.Instance.getCrystals() });
        Assert.Same(deeplink.shopPanel, panels.currentActivePanel);
        Assert.True(deeplink.shopPanel.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BundlesArePaidInCoinsAndGemsOrThroughTheStore()
    {
        ShopScene.StartGame();
        var deeplink = ShopScene.Deeplink(out _);
        Engine.Run(2);
        GameData.Instance.addCoins(100, "test", false);
        GameData.Instance.addGems(5, "test", false);
        int urls = Application.OpenedUrls.Count;

        deeplink.execute("bundle;coinsprice 500;addcrystals 30");
        Engine.Run(2);
        Assert.Equal(0, GameData.Instance.getCrystals());

        deeplink.execute("bundle;iap " + ShopManager.ProductIdPrefix + "soffer_1;addgems 500");
        Engine.Run(3);
        Assert.Equal(5, GameData.Instance.getGems());

        // A bundle for coins after the unpaid one is charged in coins, not asked of the store again.
        deeplink.execute("bundle;coinsprice 60;gemsprice 2;addcrystals 30");
        Engine.Run(3);
        Assert.Equal(new[] { 40, 3, 30 }, new[] { GameData.Instance.getCoins(), GameData.Instance.getGems(), GameData.Instance.getCrystals() });

        StandInStore.ApproveNextPurchase();
        deeplink.execute("bundle;iap " + ShopManager.ProductIdPrefix + "soffer_1;addgems 500");
        Engine.Run(3);
        Assert.Equal(503, GameData.Instance.getGems());
        Assert.Equal(40, GameData.Instance.getCoins());
        Assert.Equal(urls, Application.OpenedUrls.Count);
        Assert.Empty(Engine.Exceptions);
    }
}
