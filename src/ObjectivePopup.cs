/*
 * On wake, reparents itself under the object tagged UICanvas at a fixed spot, plays its sound
 * unless that is SOUND_NONE, and destroys its own GameObject four seconds later.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ObjectivePopup : MonoBehaviour {
	
	public Text objectiveName;
	public Text textHead;

	public SoundIds soundToPlay = SoundIds.SOUND_OBJECTIVE_COMPLETED;

	public virtual void Awake() {
		transform.parent = GameObject.FindGameObjectWithTag("UICanvas").transform;
		transform.localScale = new Vector3(1f, 1f, 1f);
		// The position is local to the canvas, so this sits 250 units below the canvas pivot.
		transform.localPosition = new Vector3(0f, -250f, 0f);

		if (soundToPlay != SoundIds.SOUND_NONE) {
			AudioManager.Instance.playSound(soundToPlay);
		}
		
		StartCoroutine(DestroyPopup());
	}
	
	private IEnumerator DestroyPopup() {
		yield return new WaitForSeconds(4f);
		Destroy(gameObject);
	}
}
