/*
 * Extension helpers that walk a transform hierarchy depth first: one gives an object and all its
 * descendants the same layer, the other returns the first descendant found with a given name, or
 * null.
 */
using UnityEngine;

public static class GameObjectExtension {
    public static void SetLayerRecursively(this GameObject obj, int layer) {
        obj.layer = layer;
        foreach (Transform child in obj.transform) {
            SetLayerRecursively(child.gameObject, layer);
        }
    }

    public static Transform FindDeepChild(this Transform aParent, string aName)
    {
        // Direct children are checked before any recursion, so a match one level down beats deeper
        // ones.
        var result = aParent.Find(aName);
        if (result != null)
            return result;
        foreach(Transform child in aParent)
        {
            result = child.FindDeepChild(aName);
            if (result != null)
                return result;
        }
        return null;
    }
}
