using UnityEngine;

public class AsteroidScript : MonoBehaviour
{
    /// <summary>
    /// Serialized for the inspector; Update does not read it, so the asteroid does not rotate.
    /// </summary>
    [SerializeField]
    private float speedOfRotation;

    // Update is called once per frame
    void Update()
    {
    }
}
