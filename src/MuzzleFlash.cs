/*
 * Each time the flash is enabled, it spins to a random heading.
 */
using UnityEngine;

public class MuzzleFlash : MonoBehaviour {

	void OnEnable(){
		transform.Rotate (0, Random.Range (0f, 360f ), 0);
	}
}
