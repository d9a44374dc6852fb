/*
 * Pulses a sprite between ColorA and ColorB using the absolute sine of time, giving two pulses per
 * sine period.
 */
using UnityEngine;

public class SpriteColorPulse : MonoBehaviour {
    public Color ColorA;
    public Color ColorB;
    public float alpha;
    public float alphaSpeed;
    public float alphaOffset;

    private SpriteRenderer sprite;

    protected virtual void Awake()
    {
        sprite = GetComponent<SpriteRenderer>();
    }

    protected virtual void Update ()
    {
        // Color.Lerp clamps to [0, 1], so an alpha above 1 holds at ColorB for part of each pulse.
        var colL = Mathf.Abs((Mathf.Sin(Time.time * alphaSpeed + alphaOffset) * alpha));
        sprite.color = Color.Lerp(ColorA, ColorB, colL);
	}
}
