// Engine stand-in: UnityEngine.LayerMask with Unity's builtin layers and the game's user layers.
// User layer indices are fixed here (Unity's project settings are not available). src/ compares
// against raw numbers: 8 = "TerrainPlane" (a mine arms on landing on it) and 12 = "ColliderPlayerOnly"
// (a falling mine above it turns its collider off); the other user layers follow from 9 up.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public partial struct LayerMask
    {
        static readonly string[] s_Names = BuildNames();
        static string[] BuildNames()
        {
            string[] n = new string[32];
            for (int i = 0; i < 32; i++) n[i] = "";
            n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
            n[8] = "TerrainPlane"; n[9] = "Player"; n[10] = "Enemy"; n[11] = "InvisibleCollider";
            n[12] = "ColliderPlayerOnly"; n[13] = "PathfinderIgnore";
            return n;
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return Array.IndexOf(s_Names, layerName);
        }
    }
}
