/*
 * Tilts the object from the gyroscope's rotation rate. Each frame the scaled rate is turned into
 * Euler angles, mapped through a sine into a bounded tilt, and eased toward that tilt using
 * unscaled time, so a zero timeScale does not freeze it.
 */
using System;
using UnityEngine;

public class GyroRotation : MonoBehaviour
{
    public float XStrength = -3f;

    public float YStrength = -6f;

    private Vector3 actualEuler;

    private bool initialized;

    protected virtual void Start()
    {
        Input.gyro.enabled = true;
        Input.gyro.updateInterval = 0.016f;
    }

    protected virtual void Update()
    {
        Quaternion quaternion = GyroAttitude();
        float x = quaternion.eulerAngles.x / 180f;
        float y = quaternion.eulerAngles.y / 180f;
        // Dividing by 180 and multiplying by 2π gives sin of twice the angle, so 45° gives full
        // strength, for example XStrength -3.
        Vector3 vector = new Vector3(Mathf.Sin(x * (float)Math.PI * 2f) * XStrength, Mathf.Sin(y * (float)Math.PI * 2f) * YStrength, 0f);
        // On the first frame the object snaps to the target tilt instead of easing in from a zero
        // rotation.
        if (!initialized)
        {
            initialized = true;
            actualEuler = vector;
        }

        actualEuler = Vector3.Lerp(actualEuler, vector, Time.unscaledDeltaTime * 3f);
        base.transform.eulerAngles = actualEuler;
    }

    private static Quaternion GyroAttitude()
    {
        return Quaternion.Euler(Input.gyro.rotationRate * 20f);
    }
}
