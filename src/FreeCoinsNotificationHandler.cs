/// <summary>
/// Active once the system timestamp exceeds the last free-coins claim timestamp plus 86400.
/// </summary>
public class FreeCoinsNotificationHandler : NotificationHandler
{
    public override bool IsNotificationActive()
    {
        return Utils.getSystemTimestamp() > GameData.Instance.ShopFreeCoinsClaimTimestamp + 86400L;
    }
}
