/*
 * Shows or hides a zoom button and its Lock image through their AlphaAnimator components. Enabling
 * targets full alpha for the button and zero for the lock and turns on the Button; disabling does
 * the reverse. OnViewChange and OnViewFocused fade both images in or out over 0.1 s, and SetAlpha
 * sets their Fade directly. Missing animators are skipped, and Lock must be assigned.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Spine.Unity;

public class ZoomButton : MonoBehaviour
{
    public Button ButtonObject;
    public Image Lock;

    public void OnEnable()
    {
        AlphaAnimator alpha = GetComponent<AlphaAnimator>();
        if (alpha != null)
            alpha.TargetAlphaMultiplier = 1;

        alpha = Lock.GetComponent<AlphaAnimator>();
        if (alpha != null)
            alpha.TargetAlphaMultiplier = 0;

        ButtonObject.enabled = true;
    }

    public void OnDisable()
    {
        AlphaAnimator alpha = GetComponent<AlphaAnimator>();
        if (alpha != null)
            alpha.TargetAlphaMultiplier = 0;

        alpha = Lock.GetComponent<AlphaAnimator>();
        if (alpha != null)
            alpha.TargetAlphaMultiplier = 1;

        ButtonObject.enabled = false;
    }
    public void OnViewChange()
    {
        AlphaAnimator alpha = GetComponent<AlphaAnimator>();
        // Unlike OnEnable and OnDisable, the fade, focus and SetAlpha methods also skip disabled
        // animators.
        if (alpha != null && alpha.enabled)
            alpha.FadeIn(0.1f);

        alpha = Lock.GetComponent<AlphaAnimator>();
        if (alpha != null && alpha.enabled)
            alpha.FadeIn(0.1f);
    }

    public void OnViewFocused()
    {
        AlphaAnimator alpha = GetComponent<AlphaAnimator>();
        if (alpha != null && alpha.enabled)
            alpha.FadeOut(0.1f);

        alpha = Lock.GetComponent<AlphaAnimator>();
        if (alpha != null && alpha.enabled)
            alpha.FadeOut(0.1f);
    }

    /// <summary>
    /// The same value is applied to both the button's and the lock's animator.
    /// </summary>
    public void SetAlpha(float alpha)
    {
        AlphaAnimator tween = GetComponent<AlphaAnimator>();
        if (tween != null && tween.enabled)
            tween.Fade = alpha;

        tween = Lock.GetComponent<AlphaAnimator>();
        if (tween != null && tween.enabled)
            tween.Fade = alpha;
    }
}
