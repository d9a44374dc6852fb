/*
 * Slides two letterbox stripes between zero height and StripeHeight. Close and Open each stop any
 * slide still running and start a new one from the top stripe's current height, so a reversal
 * midway carries on from there.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Letterbox stripes at the top and bottom of the screen: Close slides them in for a cinematic,
/// Open slides them out again.
/// </summary>
public class CinemaStripes : MonoBehaviour
{
    public RectTransform TopStripe;
    public RectTransform BottomStripe;
    [Tooltip("Height of each stripe when closed")]
    public float StripeHeight = 120f;
    [Tooltip("Slide time in real seconds")]
    public float Duration = 0.5f;

    public void Close()
    {
        StopAllCoroutines();
        StartCoroutine(Slide(StripeHeight));
    }

    public void Open()
    {
        StopAllCoroutines();
        StartCoroutine(Slide(0f));
    }

    IEnumerator Slide(float targetHeight)
    {
        float start = TopStripe != null ? TopStripe.sizeDelta.y : 0f;
        // Unscaled time lets the slide run while the time scale is zero; with Duration at 0 or
        // less the loop is skipped.
        for (float t = 0f; t < Duration; t += Time.unscaledDeltaTime)
        {
            SetHeight(Mathf.Lerp(start, targetHeight, t / Duration));
            yield return null;
        }
        // Snaps to the exact target, since the last step of the loop stops short of it.
        SetHeight(targetHeight);
    }

    void SetHeight(float height)
    {
        if (TopStripe != null)
        {
            TopStripe.sizeDelta = new Vector2(TopStripe.sizeDelta.x, height);
        }
        if (BottomStripe != null)
        {
            BottomStripe.sizeDelta = new Vector2(BottomStripe.sizeDelta.x, height);
        }
    }
}
