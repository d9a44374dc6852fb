/*
 * Oscillates the local position around its starting point by MaxPositionOffset times a sine of
 * game time.
 */
using System;
using UnityEngine;

public class SineMovement : MonoBehaviour
{
    public Vector3 MaxPositionOffset;

    public float SinePeroid;

    private Vector3 initialPosition;

    private float actualPeroid;

    protected virtual void Start()
    {
        initialPosition = base.transform.localPosition;
        // Turns the period in seconds into an angular rate. For example, a SinePeroid of 2 gives
        // π, one full cycle every 2 seconds.
        actualPeroid = (float)Math.PI * 2f / SinePeroid;
    }

    protected virtual void Update()
    {
        base.transform.localPosition = initialPosition + MaxPositionOffset * Mathf.Sin(Time.time * actualPeroid);
    }
}
