/*
 * Holds the tuning values for one decoration piece, such as its scale range, collider threshold,
 * selection weight and child layout. At start it turns off the colliders on the piece and its
 * children when the piece is scaled below minColliderScale.
 */
using UnityEngine;

public class DecoPiece : MonoBehaviour {
    public float minScale;
    public float maxScale;
    [Tooltip("If scale is set smaller than this, collider is disabled if there is one")]
    public float minColliderScale;
    [Tooltip("The effect of this value depends on the weights of other deco pieces")]
    public float weight;
    [Tooltip("If you add child objects with colliders, this piece should also have a collider. Otherwise we might spawn collectibles in unreachable locations.")]
    public DecoPiece[] childObjects;
    public int maxChildren;
    public int maxChildDepth;
    public float childDistance;

    void Start () {
        // Disable pure visual decorations that would block player movement
        float highestPoint = 0;
        Collider[] colliders = GetComponentsInChildren<Collider>();
        // Only the x axis of the local scale is compared, so a non-uniformly scaled piece is
        // judged by x alone. A scale exactly equal to minColliderScale keeps its colliders.
        if (transform.localScale.x < minColliderScale && colliders != null)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = false;

                if (colliders[i].bounds.max.y > highestPoint)
                {
                    highestPoint = colliders[i].bounds.max.y;
                }
            }
        }
    }
}
