/*
 * Eases a multiplier toward TargetAlphaMultiplier at Speed per second and, during a fade, moves
 * Fade toward 0 or 1 at 1/time per second. Every frame it writes each child Graphic's alpha as its
 * alpha at Awake times Fade (clamped to 0..1) times that multiplier. Unscaled time keeps it
 * running while the time scale is 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the alpha of every UI graphic under this object: each shows its own alpha times Fade
/// times a multiplier that eases toward TargetAlphaMultiplier.
/// </summary>
public class AlphaAnimator : MonoBehaviour
{
    [Tooltip("Alpha multiplier the graphics ease towards")]
    public float TargetAlphaMultiplier = 1f;
    [Tooltip("Fade factor, 0 (invisible) to 1")]
    public float Fade = 1f;
    [Tooltip("How fast the multiplier follows its target, per second")]
    public float Speed = 4f;

    private float alphaMultiplier = 1f;
    private float fadeTarget = 1f;
    private float fadeSpeed;
    private Graphic[] graphics;
    private readonly Dictionary<Graphic, float> baseAlphas = new Dictionary<Graphic, float>();

    void Awake()
    {
        graphics = GetComponentsInChildren<Graphic>(true);
        for (int i = 0; i < graphics.Length; i++)
        {
            // Alphas are captured once, so graphics added later are not driven, and an alpha set
            // on a graphic later is overwritten from this value.
            baseAlphas[graphics[i]] = graphics[i].color.a;
        }
        alphaMultiplier = TargetAlphaMultiplier;
    }

    public void FadeIn(float time)
    {
        StartFade(1f, time);
    }

    public void FadeOut(float time)
    {
        StartFade(0f, time);
    }

    void StartFade(float target, float time)
    {
        fadeTarget = target;
        // A zero time fades at once.
        fadeSpeed = time > 0f ? 1f / time : float.MaxValue;
        if (time <= 0f)
        {
            Fade = target;
        }
    }

    void Update()
    {
        float dt = Time.unscaledDeltaTime;
        alphaMultiplier = Mathf.MoveTowards(alphaMultiplier, TargetAlphaMultiplier, Speed * dt);
        if (fadeSpeed > 0f)
        {
            Fade = Mathf.MoveTowards(Fade, fadeTarget, fadeSpeed * dt);
            // MoveTowards lands exactly on its target, so this ends the fade. Example: time 0.5
            // gives 2 per second, and one 0.1 s frame from 0 reaches 0.2.
            if (Fade == fadeTarget)
            {
                fadeSpeed = 0f;
            }
        }

        for (int i = 0; i < graphics.Length; i++)
        {
            if (graphics[i] == null)
            {
                continue;
            }
            var color = graphics[i].color;
            color.a = baseAlphas[graphics[i]] * Mathf.Clamp01(Fade) * alphaMultiplier;
            graphics[i].color = color;
        }
    }
}
