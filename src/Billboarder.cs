using UnityEngine;

/// <summary>
/// Turns this object to face the same way as the camera, so flat sprites always face the viewer.
/// </summary>
public class Billboarder : MonoBehaviour
{
    public Camera CameraToUse;

    void LateUpdate()
    {
        Camera cam = CameraToUse != null ? CameraToUse : Camera.main;
        if (cam != null)
        {
            transform.rotation = cam.transform.rotation;
        }
    }
}
