/*
 * Keeps its GameObject alive across scene loads once Start runs.
 */
using UnityEngine;

public class WorkInProgressText : MonoBehaviour {

	protected virtual void Start () {
		DontDestroyOnLoad(gameObject);
	}
}
