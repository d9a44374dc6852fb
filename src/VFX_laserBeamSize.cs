using UnityEngine;

/// <summary>
/// Orbital strike beam: its width on the ground plane follows the radius it is given, while its
/// height stays as built.
/// </summary>
public class VFX_laserBeamSize : MonoBehaviour
{
    /// <summary>
    /// radius: beam radius in world units (the beam model is one unit wide). chargeStartTime: when
    /// in the strike interval the charge began; the beam does not need it, since the caller passes
    /// the radius for the current moment.
    /// </summary>
    public void setRadiusOfEffect(float radius, float chargeStartTime)
    {
        Vector3 scale = transform.localScale;
        scale.x = radius * 2f;
        scale.z = radius * 2f;
        transform.localScale = scale;
    }
}
