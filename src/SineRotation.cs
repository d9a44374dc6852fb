/*
 * Swings the local rotation around its starting Euler angles by MaxRotationOffset times a sine of
 * game time. Each full cycle lasts SinePeroid seconds.
 */
using System;
using UnityEngine;

public class SineRotation : MonoBehaviour
{
    public Vector3 MaxRotationOffset;

    public float SinePeroid;

    private Vector3 initialRotation;

    private float actualPeroid;

    protected virtual void Start()
    {
        initialRotation = base.transform.localRotation.eulerAngles;
        actualPeroid = (float)Math.PI * 2f / SinePeroid;
    }

    protected virtual void Update()
    {
        base.transform.localRotation = Quaternion.Euler(initialRotation + MaxRotationOffset * Mathf.Sin(Time.time * actualPeroid));
    }
}
