/*
 * Pins the object's world height to TargetYPosition every frame, leaving x and z unchanged.
 */
using UnityEngine;

public class KeepVerticalPosition : MonoBehaviour {
	public float TargetYPosition = 0.0f;

	protected virtual void Update () {
		if (Mathf.Abs (transform.position.y - TargetYPosition) > 0.0001f) {
			transform.position = new Vector3 (transform.position.x, TargetYPosition, transform.position.z);
		}
	}
}
