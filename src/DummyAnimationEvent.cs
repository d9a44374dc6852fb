/*
 * Gives animation events named AnimationEvent a receiver that does nothing.
 */
using UnityEngine;

public class DummyAnimationEvent : MonoBehaviour
{
	public void AnimationEvent(string param)
    {
    }
}
