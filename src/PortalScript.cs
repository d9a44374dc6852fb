using UnityEngine;

/// <summary>
/// The portal a boss leaves through. TurnOffPortal stops its particles, shrinks it away over one
/// second and then removes it.
/// </summary>
public class PortalScript : MonoBehaviour
{
    private const float TurnOffTime = 1f;

    public void TurnOffPortal()
    {
        ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].Stop();
        }

        iTween.ScaleTo(gameObject, Vector3.zero, TurnOffTime);
        Destroy(gameObject, TurnOffTime);
    }
}
