/*
 * Marks the special-offer notification as active when the offer has changed since it was last
 * seen, or when 86400 units have passed since SpecialOfferTimestamp. A changed offer counts as
 * seen once the notification has stayed fully inside the scroll viewport for three seconds. At
 * that point the offer timestamp is copied into the notification timestamp and player data is
 * saved.
 */
using UnityEngine;

public class SpecialOfferNotificationHandler : NotificationHandler
{
    public RectTransform Viewport;
    public RectTransform ScrollContent;

    float displayTimeRemaining = 3.0f;

    public override bool IsNotificationActive()
    {
        long timestamp = Utils.getSystemTimestamp();

        long difference = timestamp - GameData.Instance.SpecialOfferTimestamp;
        // For example, a difference of 90000 gives -3600, which is 0 or less, so the notification
        // is active.
        long differenceSec = 86400L - difference;
        return ((differenceSec <= 0) ||
            (GameData.Instance.SpecialOfferTimestamp != GameData.Instance.SpecialOfferNotificationTimestamp));
    }

    protected override void Update()
    {
        base.Update();

        // Inactivate notification when player checked special package.
        if (GameData.Instance.SpecialOfferTimestamp != GameData.Instance.SpecialOfferNotificationTimestamp)
        {
            // The countdown runs only in frames where the notification lies strictly between the
            // viewport's left and right edges.
            if (displayTimeRemaining > 0.0f)
            {
                float offset = ScrollContent.localPosition.x;
                float notiPos = transform.localPosition.x;

                if (offset + notiPos > 0.0f)
                {
                    if (offset + notiPos - Viewport.rect.width < 0.0f)
                    {
                        displayTimeRemaining -= Time.deltaTime;
                    }
                }
            }
            else
            {
                // The timer is reset for the next offer. Equal timestamps stop this branch until
                // the offer changes.
                displayTimeRemaining = 3.0f;
                GameData.Instance.SpecialOfferNotificationTimestamp = GameData.Instance.SpecialOfferTimestamp;
                GameData.Instance.savePlayerData();
            }
        }
    }
}
