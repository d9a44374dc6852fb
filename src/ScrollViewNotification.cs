/*
 * Keeps a notification badge inside a scroll view's content reachable. While its natural spot is
 * scrolled past the right or left edge, it is pinned 70 units inside that edge. The matching arrow
 * grows while the other shrinks. Awake moves the badge under the content and records its starting
 * position. LateUpdate, which runs after scrolling, places it again each frame.
 */
using UnityEngine;

public class ScrollViewNotification : MonoBehaviour
{
    public RectTransform ScrollViewContent;
    public GameObject LeftArrow;
    public GameObject RightArrow;

    private RectTransform rectTransform;
    private Vector3 initialPosition;
    private float scrollVisibleAreaWidth;
    /// <summary>
    /// Starts at 0, meaning in view; the arrows retween only when the side changes.
    /// </summary>
    private int previousDirection;
    private int currentDirection;

    private float offset = 70f;
    private float verticalPosition = -55;

    protected virtual void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        rectTransform.SetParent(ScrollViewContent);

        initialPosition = (rectTransform.localPosition);

        // Both arrows start collapsed vertically.
        LeftArrow.transform.localScale = new Vector3(1f, 0f, 1f);
        RightArrow.transform.localScale = new Vector3(1f, 0f, 1f);

        scrollVisibleAreaWidth = ((ScrollViewContent.parent).GetComponent<RectTransform>()).rect.width;
    }

    protected virtual void LateUpdate()
    {
        Vector3 targetPos;
        // The badge's x as seen in the viewport, e.g. content at −300 with an initial x of 500
        // gives 200.
        float finalPos = ScrollViewContent.localPosition.x + initialPosition.x;

        if (finalPos > (scrollVisibleAreaWidth) + offset)
        {
            targetPos = new Vector3((scrollVisibleAreaWidth) - offset, verticalPosition, initialPosition.z);
            // Subtracting the content position turns the viewport-space pin back into the
            // content-space position the badge needs.
            targetPos -= ScrollViewContent.localPosition;

            currentDirection = 1;
        }
        else if (finalPos < 0 - offset)
        {
            targetPos = new Vector3(offset, verticalPosition, initialPosition.z);
            targetPos -= ScrollViewContent.localPosition;

            currentDirection = -1;
        }
        else
        {
            targetPos = initialPosition;

            currentDirection = 0;
        }

        rectTransform.localPosition = targetPos;

        if (previousDirection != currentDirection) {
            if (currentDirection == -1)
            {

                animateArrow(0f, RightArrow);
                animateArrow(1f, LeftArrow);
            }
            else if (currentDirection == 1)
            {
                animateArrow(1f, RightArrow);
                animateArrow(0f, LeftArrow);
            }
            else
            {
                animateArrow(0f, RightArrow);
                animateArrow(0f, LeftArrow);
            }

            previousDirection = currentDirection;
        }
    }

    void animateArrow(float scale, GameObject target){
        iTween.Stop(target);
        // The target scale also serves as the duration, so an arrow grows over 1 s and collapses
        // instantly.
        iTween.ScaleTo(target, new Vector3(1f, scale, 1f), scale);
    }

    void animateNotification()
    {
        iTween.Stop(this.gameObject);
        rectTransform.localScale = new Vector3(1f, 1f, 1f);
        iTween.PunchScale(this.gameObject, new Vector3(1f, 1f, 0f), 1f);
    }
}
