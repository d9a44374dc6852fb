using System.Linq;
using UnityEngine.StandIn;
using Xunit;

// Events and user attributes go out through the game's SWRVE wrapper; remote values are read with
// the defaults the game passes.
public class AnalyticsTests : GameTest
{
    [Fact]
    public void EventsAndAttributesAreSentAndRemoteValuesFallBackToDefaults()
    {
        ReachMenu();
        var sdk = SwrveComponent.Instance.SDK;

        SWRVE.SendEvent("shop.clickFreeCoins", new SWRVE.EventBuilder().AddParam("amount", 5));
        var sent = sdk.SentEvents.Last(e => e.Name == "shop.clickFreeCoins");
        Assert.Equal("5", sent.Payload["amount"]);

        GameData.Instance.addCoins(40, "test", false);
        SWRVE.SendUserAttributes();
        Assert.Equal(GameData.Instance.getCoins().ToString(), sdk.UserAttributes["currentSC"]);

        Assert.Equal("HORDE", SWRVE.GetResourceAttribute("LiveEventHordeRunning", "EventType", "none"));
        Assert.Equal(new[] { 1, 2 }, SWRVE.GetResourceAttributeArray("Gameplay", "NoSuchArray", new[] { 1, 2 }));
    }
}
