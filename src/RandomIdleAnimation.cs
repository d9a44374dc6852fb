using UnityEngine;

// usage: add to any object with an animator, then call ChangeIdleAnimation().

public class RandomIdleAnimation : MonoBehaviour
{
	[Range(0,1)]
	[Header ("Trigger - ChangeAnimation")]
	public float changePercent;
	Animator animator;

	void Start () {
		animator = GetComponent<Animator> ();
	}

	public void ChangeIdleAnimation() {
		// Random.value lies in [0,1], so 0 never fires and 1 always fires; 0.3 fires about three
		// calls in ten.
		if(Random.value <= changePercent)
		{
			animator.SetTrigger ("ChangeAnimation");
		}
	}
}
