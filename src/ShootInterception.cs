using UnityEngine;

public class ShootInterception
{
	/// <summary>
	/// Returns the target's predicted point, using velocities relative to the shooter and a
	/// straight shot at shotSpeed.
	/// </summary>
	public static Vector3 FirstOrderIntercept(Vector3 shooterPosition, Vector3 shooterVelocity, float shotSpeed, Vector3 targetPosition, Vector3 targetVelocity)
	{
		Vector3 vector = targetPosition - shooterPosition;
		Vector3 vector2 = targetVelocity - shooterVelocity;
		float num = FirstOrderInterceptTime(shotSpeed, vector, vector2);
		return targetPosition + num * vector2;
	}

	/// <summary>
	/// Solves (V·V − s²)t² + 2(V·P)t + P·P = 0 and returns the smallest positive t, or 0 when there
	/// is none.
	/// </summary>
	public static float FirstOrderInterceptTime(float shotSpeed, Vector3 targetRelativePosition, Vector3 targetRelativeVelocity)
	{
		float sqrMagnitude = targetRelativeVelocity.sqrMagnitude;
		// A target that is almost still relative to the shooter is aimed at directly.
		if (sqrMagnitude < 0.001f)
		{
			return 0f;
		}

		float num = sqrMagnitude - shotSpeed * shotSpeed;
		// Equal speeds make the equation linear; t is positive only while the target is closing.
		if (Mathf.Abs(num) < 0.001f)
		{
			float num2 = (0f - targetRelativePosition.sqrMagnitude) / (2f * Vector3.Dot(targetRelativeVelocity, targetRelativePosition));
			return Mathf.Max(num2, 0f);
		}

		float num3 = 2f * Vector3.Dot(targetRelativeVelocity, targetRelativePosition);
		float sqrMagnitude2 = targetRelativePosition.sqrMagnitude;
		float num4 = num3 * num3 - 4f * num * sqrMagnitude2;
		if (num4 > 0f)
		{
			float num5 = (0f - num3 + Mathf.Sqrt(num4)) / (2f * num);
			float num6 = (0f - num3 - Mathf.Sqrt(num4)) / (2f * num);
			if (num5 > 0f)
			{
				if (num6 > 0f)
				{
					return Mathf.Min(num5, num6);
				}
				return num5;
			}

			return Mathf.Max(num6, 0f);
		}

		// A negative discriminant means the shot can never catch the target.
		if (num4 < 0f)
		{
			return 0f;
		}

		float num7 = (0f - num3) / (2f * num);
		return Mathf.Max(num7, 0f);
	}
}
