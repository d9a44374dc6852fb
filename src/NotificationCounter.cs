/*
 * Counts active notifications that a horizontally scrolled shop list has moved out of view, and
 * shows a badge for each side. Each frame, Update measures every active NotificationHandler
 * against the Viewport and counts those more than 25 units past either edge. It also remembers the
 * nearest one on each side. UpdateNotificationCounter tweens each badge in or out only when its
 * count changes, and CenteringOnNotification scrolls to the tile of a remembered notification.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationCounter : MonoBehaviour
{
    public RectTransform Viewport;
    public RectTransform ScrollContent;

    /// <summary>
    /// Indexed in step with ShopTiles: the index of a notification selects the tile with the same
    /// index.
    /// </summary>
    public NotificationHandler[] Notifications;
    public RectTransform[] ShopTiles;

    public GameObject LeftCounter, RightCounter;
    public Text LeftCounterText, RightCounterText;

    private int currentLeftIndex = 0;
    private int currentRightIndex = 0;

    /// <summary>
    /// These start at -1, so the first Update always counts as a change and runs the show/hide
    /// logic once.
    /// </summary>
    private int leftPrevCount = -1;
    private int rightPrevCount = -1;

    protected virtual void Awake()
    {
        for (int i = 0; i < Notifications.Length; i++)
        {
            // Reparenting puts each notification's local x in ScrollContent's space, which is why
            // Update can add it to the content offset.
            Notifications[i].transform.SetParent(ScrollContent);
        }

        LeftCounter.transform.localScale = Vector3.zero;
        RightCounter.transform.localScale = Vector3.zero;
    }

    protected virtual void Update()
    {
        float offset = ScrollContent.localPosition.x;
        int leftCount = 0, rightCount = 0;
        float threshold = 25.0f;

        float rightMinX = 0.0f;
        float leftMinX = 0.0f;

        // These are reset every frame, so a side with no off-screen notification falls back to
        // index 0.
        currentRightIndex = 0;
        currentLeftIndex = 0;

        for (int i = 0; i < Notifications.Length; i++)
        {
            if (!Notifications[i].IsNotificationActive())
            {
                continue;
            }

            float notiPos = Notifications[i].transform.localPosition.x;

            // offset + notiPos is the x relative to the viewport's left edge. For example, offset
            // -300 and notiPos 200 give -100, which is below -25, so it counts as left.
            if (offset + notiPos < -threshold)
            {
                // A value of 0 means nothing has been found yet. Real left values are always below
                // -25, and the largest of them is the closest to the viewport.
                if (leftMinX < (offset + notiPos) || leftMinX == 0)
                {
                    leftMinX = offset + notiPos;
                    currentLeftIndex = i;
                }

                ++leftCount;
            }
            else if (offset + notiPos - Viewport.rect.width > threshold)
            {
                // This is the distance past the right edge. For example, -300 + 800 - 400 = 100,
                // which is above 25. The smallest such distance is the nearest notification.
                if (rightMinX > (offset + notiPos - Viewport.rect.width) || rightMinX == 0)
                {
                    rightMinX = offset + notiPos - Viewport.rect.width;
                    currentRightIndex = i;
                }

                ++rightCount;
            }
        }

        UpdateNotificationCounter(leftCount, ref leftPrevCount, LeftCounterText, LeftCounter);
        UpdateNotificationCounter(rightCount, ref rightPrevCount, RightCounterText, RightCounter);
    }

    private void UpdateNotificationCounter(int currNotificationCount, ref int prevCount, Text counterText, GameObject counter)
    {
        if (prevCount != currNotificationCount)
        {
            // At zero the text keeps its last number, so the badge doesn't go blank while it
            // shrinks.
            if (currNotificationCount != 0)
            {
                counterText.text = currNotificationCount.ToString();
            }

            // If the new count is also 0, HideCounter's iTween.Stop cancels this scale-up straight
            // away.
            if (prevCount <= 0)
            {
                ShowCounter(counter);
            }

            if (currNotificationCount == 0)
            {
                HideCounter(counter);
            }

            prevCount = currNotificationCount;
        }
    }

    private void ShowCounter(GameObject counter)
    {
        iTween.Stop(counter);
        iTween.ScaleTo(counter, new System.Collections.Hashtable()
        {
            {"scale", new Vector3(1.0f, 1.0f, 1.0f)},
            {"time", 0.4f},
            {"islocal", true},
            {"easetype", iTween.EaseType.easeOutBack},
            {"delay", 0.02f}
        });
    }

    private void HideCounter(GameObject counter)
    {
        iTween.Stop(counter);
        iTween.ScaleTo(counter, new System.Collections.Hashtable()
        {
            {"scale", new Vector3(0.0f, 0.0f, 0.0f)},
            {"time", 0.4f},
            {"islocal", true},
            {"delay", 0.02f}
        });
    }

    public void CenteringOnNotification(bool isForwardDirection)
    {
        RectTransform tile = !isForwardDirection ? ShopTiles[currentRightIndex] : ShopTiles[currentLeftIndex];
        GameObject.Find ("ShopScrollView").GetComponent<ScrollToObjectHandler>().ScrollHorizontally(tile);
    }
}
