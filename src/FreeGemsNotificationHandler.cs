/// <summary>
/// Active once the system timestamp exceeds the last free-gems claim timestamp plus
/// ShopRewardedVideoTileHandler.FreeCurrencyInterval.
/// </summary>
public class FreeGemsNotificationHandler : NotificationHandler
{
    public override bool IsNotificationActive()
    {
        return Utils.getSystemTimestamp() > GameData.Instance.ShopFreeGemsClaimTimestamp + ShopRewardedVideoTileHandler.FreeCurrencyInterval;
    }
}
