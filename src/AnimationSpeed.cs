/*
 * On Awake, sets the playback speed of every state in this object's Animation component to Speed.
 */
using UnityEngine;

public class AnimationSpeed : MonoBehaviour
{
    public float Speed = 0.1f;

    protected virtual void Awake()
    {
        Animation animation = GetComponent<Animation>();

        foreach (AnimationState state in animation)
        {
            state.speed = Speed;
        }
    }
}
