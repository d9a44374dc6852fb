/*
 * Each frame moves the object along _direction, swung left and right about the Y axis. With
 * Amplitude 60 and Interval 0.5, the heading swings ±60° twice per second.
 */
using UnityEngine;

public class SineMovementHandler : LinearMovementHandler
{
	[Header ("Sine Movement Variables")]

	[Tooltip ("This varaiable means how much in degress your forward vector will be rotated in plus and negative")]
	public float Amplitude = 60.0f;
	[Tooltip ("Amplitude in seconds")]
	public float Interval = 0.5f;
	void Update () {
		// The angle is clamped to ±90 degrees, and Interval is the period of one full swing.
		Quaternion rotation = Quaternion.Euler (0, Mathf.Clamp(Mathf.Sin (Time.time * Mathf.PI* 2.0f/Interval)*Amplitude, -90, 90), 0);
		Vector3 pos = transform.position + rotation * _direction * Time.deltaTime * speed;
		transform.position = pos;
	}
}
