/*
 * Plays a random clip from AnimationClips on the attached Animation component every two to five
 * seconds for as long as the object is enabled.
 */
using UnityEngine;
using System.Collections;

public class RandomAnimationPlayer : MonoBehaviour
{
    public AnimationClip[] AnimationClips;

    Animation animationComponent;

	protected virtual void Start ()
    {
	    animationComponent = GetComponent<Animation>();
	}
	
    protected virtual void OnEnable()
    {
        // Unity stops coroutines when the object is disabled, so each enable starts a fresh loop.
        StartCoroutine(changeAnimationCyclically());
    }

    IEnumerator changeAnimationCyclically()
    {
        while (true)
        {
            // 2 to 5 seconds interval for next animation 
            float waitTime = Random.Range(2.0f, 5.0f);

            // Waiting first means Start has cached animationComponent before the first Play, even
            // though OnEnable runs before Start.
            yield return new WaitForSeconds(waitTime);

            changeAnimationToRandom();
        }
    }

    void changeAnimationToRandom()
    {
        // The integer Range excludes its maximum, so any clip index can be chosen.
        int randomIndex = Random.Range(0, AnimationClips.Length);
        UnityEngine.AnimationClip clip = AnimationClips[randomIndex];
        animationComponent.Play(clip.name);
    }
}
