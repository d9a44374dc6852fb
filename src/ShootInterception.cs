/*
 * Computes where to aim a constant-speed shot at a target moving in a straight line, by finding
 * the earliest time the shot and the target meet.
 */
using UnityEngine;

public class ShootInterception
{
	public static Vector3 FirstOrderIntercept(Vector3 shooterPosition, Vector3 shooterVelocity, float shotSpeed, Vector3 targetPosition, Vector3 targetVelocity)
	{
		Vector3 relativePosition = targetPosition - shooterPosition;
		Vector3 relativeVelocity = targetVelocity - shooterVelocity;
		float interceptTime = FirstOrderInterceptTime(shotSpeed, relativePosition, relativeVelocity);
		return targetPosition + interceptTime * relativeVelocity;
	}

	public static float FirstOrderInterceptTime(float shotSpeed, Vector3 targetRelativePosition, Vector3 targetRelativeVelocity)
	{
		float sqrMagnitude = targetRelativeVelocity.sqrMagnitude;
		// A target that is nearly stationary relative to the shooter returns time 0, so the aim
		// point is its current position.
		if (sqrMagnitude < 0.001f)
		{
			return 0f;
		}

		// Solves |p + v·t| = s·t, which gives (v·v − s²)t² + 2(v·p)t + p·p = 0. When the shot
		// speed matches the relative target speed, the quadratic becomes linear.
		float a = sqrMagnitude - shotSpeed * shotSpeed;
		if (Mathf.Abs(a) < 0.001f)
		{
			float linearTime = (0f - targetRelativePosition.sqrMagnitude) / (2f * Vector3.Dot(targetRelativeVelocity, targetRelativePosition));
			return Mathf.Max(linearTime, 0f);
		}

		float b = 2f * Vector3.Dot(targetRelativeVelocity, targetRelativePosition);
		float c = targetRelativePosition.sqrMagnitude;
		float discriminant = b * b - 4f * a * c;
		if (discriminant > 0f)
		{
			float t1 = (0f - b + Mathf.Sqrt(discriminant)) / (2f * a);
			float t2 = (0f - b - Mathf.Sqrt(discriminant)) / (2f * a);
			if (t1 > 0f)
			{
				if (t2 > 0f)
				{
					return Mathf.Min(t1, t2);
				}
				return t1;
			}

			return Mathf.Max(t2, 0f);
		}

		// With no real root the shot can never catch the target, and time 0 aims straight at it.
		if (discriminant < 0f)
		{
			return 0f;
		}

		float singleRootTime = (0f - b) / (2f * a);
		return Mathf.Max(singleRootTime, 0f);
	}
}
