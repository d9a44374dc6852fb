/*
 * Holds a position, rotation and scale, which the transform save and load extensions fill and
 * apply.
 */
using UnityEngine;

public class StoreTransform {
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 localScale;

    public StoreTransform() { }

    public StoreTransform(Vector3 position, Quaternion rotation, Vector3 localScale) {
        this.position = position;
        this.rotation = rotation;
        this.localScale = localScale;
    }
}
