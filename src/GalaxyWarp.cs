using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The warp played on the galaxy map when the player travels on to the next cinematic sector.
/// </summary>
public class GalaxyWarp : MonoBehaviour
{
    public static GalaxyWarp Active { get; private set; }

    [Tooltip("Object shown while the warp plays (optional)")]
    public GameObject WarpEffect;
    [Tooltip("Length of the warp in real seconds")]
    public float Duration = 2f;

    /// <summary>
    /// Called once when the warp has finished.
    /// </summary>
    public Action PostAnimationAction;

    void Awake()
    {
        // The most recently awoken warp is the one the galaxy map uses.
        Active = this;
    }

    public void AnimationBegin()
    {
        StartCoroutine(Animate());
    }

    IEnumerator Animate()
    {
        if (WarpEffect != null)
        {
            WarpEffect.SetActive(true);
        }

        yield return new WaitForSecondsRealtime(Duration);

        if (WarpEffect != null)
        {
            WarpEffect.SetActive(false);
        }

        Action action = PostAnimationAction;
        PostAnimationAction = null;
        if (action != null)
        {
            action();
        }
    }
}
