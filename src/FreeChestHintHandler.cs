/*
 * Every frame, shows NotificationHint when either of the two assigned notification handlers
 * reports an active notification, and hides it otherwise.
 */
using UnityEngine;

public class FreeChestHintHandler : MonoBehaviour
{
    public NotificationHandler FreeChestHandler1;
    public NotificationHandler FreeChestHandler2;
    public GameObject NotificationHint;

    protected virtual void Update()
    {
        bool anyReadyForUse = FreeChestHandler1.IsNotificationActive() || FreeChestHandler2.IsNotificationActive();
        NotificationHint.SetActive(anyReadyForUse);
    }
}
