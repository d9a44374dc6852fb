/*
 * Destroys its own game object as soon as the component awakens.
 */
using UnityEngine;

public class VGRATEnabler : MonoBehaviour
{
    protected virtual void Awake()
    {
        UnityEngine.Object.Destroy(base.gameObject);
    }
}
