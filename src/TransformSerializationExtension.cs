/*
 * Copies a transform into a StoreTransform and writes one back, in local or world space; a
 * snapshot saved in one space is meant to be loaded in the same space.
 */
using UnityEngine;

public static class TransformSerializationExtension {
    public static StoreTransform SaveLocal(this Transform aTransform) {
        return new StoreTransform(aTransform.localPosition, aTransform.localRotation, aTransform.localScale);
    }

    public static StoreTransform SaveWorld(this Transform aTransform) {
        // Scale stays local even in world mode, because a Transform's world scale (lossyScale) is
        // read-only and cannot be assigned.
        return new StoreTransform(aTransform.position, aTransform.rotation, aTransform.localScale);
    }

    public static void LoadLocal(this Transform aTransform, StoreTransform aData) {
        aTransform.localPosition = aData.position;
        aTransform.localRotation = aData.rotation;
        aTransform.localScale = aData.localScale;
    }

    public static void LoadWorld(this Transform aTransform, StoreTransform aData) {
        aTransform.position = aData.position;
        aTransform.rotation = aData.rotation;
        aTransform.localScale = aData.localScale;
    }
}
