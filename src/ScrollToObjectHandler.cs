/*
 * Tweens a horizontal ScrollRect so a target item lands near the viewport's centre. It converts
 * the item's anchored x into a normalized scroll position and eases there over half a second.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollToObjectHandler : MonoBehaviour
{
    public Vector2 Offset;

    private ScrollRect scrollRect;

    protected virtual void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
    }

    public void ScrollHorizontally(RectTransform rectTransform)
    {
        // anchoredPosition is relative to the anchor (default: middle)
        float objectWorldPos = rectTransform.anchoredPosition.x + (Offset.x * 0.5f);
        float scrollContentMask = (scrollRect.GetComponent<RectTransform>()).rect.width;
        float scrollContentWidth = (scrollRect.content.GetComponent<RectTransform>()).sizeDelta.x;

        // Example: a 400-wide viewport, 1000-wide content and an item at x 700 with zero offset
        // give (700−200)/(1000−400) ≈ 0.83.
        objectWorldPos -= scrollContentMask * 0.5f;

        // Content narrower than the viewport cannot scroll, so the call does nothing.
        if (scrollContentWidth < scrollContentMask) return;

        scrollContentWidth -= scrollContentMask;

        float posX = objectWorldPos / scrollContentWidth;
        // Clamping keeps items near either end from asking for a position outside 0..1.
        posX = Mathf.Clamp01(posX);

        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", scrollRect.horizontalNormalizedPosition,
                                               "to", posX,
                                               "time", 0.5f,
                                               "easeType", iTween.EaseType.easeOutBack,
                                               "onupdate", "updateAnim"));
    }

    /// <summary>
    /// The ValueTo tween calls this by name each update.
    /// </summary>
    protected void updateAnim(float value) {
        scrollRect.horizontalNormalizedPosition = value;
    }
}
