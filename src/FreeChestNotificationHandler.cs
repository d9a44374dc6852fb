/*
 * Reports a notification when the free chest at FreeChestDataIndex in GameData's list exists and
 * has no remaining time left; otherwise reports none.
 */
using System.Collections.Generic;

public class FreeChestNotificationHandler : NotificationHandler
{
    public int FreeChestDataIndex;

    public override bool IsNotificationActive()
    {
        List<FreeChestData> fcdList = GameData.Instance.GetFreeChests();
        if (fcdList != null && fcdList.Count > FreeChestDataIndex)
        {
            return fcdList[FreeChestDataIndex].GetRemainingTime() <= 0;
        }
        return false;
    }
}
