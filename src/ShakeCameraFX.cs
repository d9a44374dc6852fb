/*
 * Shakes the main camera through its CameraFollow with shakeTime and shakeAmount, either at start
 * or, if shakeOnDisable is set, on each disable. Without such a camera it does nothing.
 */
using UnityEngine;

public class ShakeCameraFX : MonoBehaviour
{
	public bool shakeOnDisable = false;
	public float shakeTime = 0.25f;
	public float shakeAmount = 2f;

	void Start ()
	{
		if(!shakeOnDisable)
		{
			doShake();
		}
	}

	void OnDisable()
	{
		if(shakeOnDisable)
		{
			doShake();
		}
	}

	private void doShake()
	{
		// Shake normal camera
		GameObject camera = GameObject.FindWithTag("MainCamera");
		if(camera && camera.GetComponent<CameraFollow>())
		{
			camera.GetComponent<CameraFollow>().shake(shakeTime, shakeAmount);
		}
	}
}
