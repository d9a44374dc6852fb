using UnityEngine;

/// <summary>
/// Keeps this object at the position of TargetTransform (rotation is left alone). It stays where
/// it is once the target is gone.
/// </summary>
public class FollowObjectPosition : MonoBehaviour
{
    public Transform TargetTransform;

    void LateUpdate()
    {
        if (TargetTransform != null)
        {
            transform.position = TargetTransform.position;
        }
    }
}
