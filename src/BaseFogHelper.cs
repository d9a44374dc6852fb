/*
 * Each frame, moves this object to the camera's world position, then overrides its local z with
 * offsetZ.
 */
using UnityEngine;

public class BaseFogHelper : MonoBehaviour {

	public Transform camera;
	public float offsetZ;

	void Update () {
		transform.position = new Vector3(camera.position.x, camera.position.y, camera.position.z);
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, offsetZ);
	}
}
