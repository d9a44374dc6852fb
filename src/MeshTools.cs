/*
 * Welds vertices of the mesh passed to AutoWeld that lie close together. It takes the vertex
 * bounds and drops each vertex into a grid cell of size bucketStep, comparing it only with kept
 * vertices of the same cell. It then remaps the triangles to the kept vertices and rebuilds the
 * mesh with recalculated normals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class MeshTools : MonoBehaviour
{
    public Mesh mesh;
    public float threshold;
    public float bucketStep;


    public void Start()
    {

    }

    /// <summary>
    /// Works on the mesh argument, not the mesh field. The mesh is cleared, so attributes other
    /// than positions and triangles are not carried over.
    /// </summary>
    public void AutoWeld(Mesh mesh)
    {
        Vector3[] oldVertices = mesh.vertices;
        Vector3[] newVertices = new Vector3[oldVertices.Length];
        int[] old2new = new int[oldVertices.Length];

        Int32 newVertLength = 0;
        Vector3 min, max;

        Int32 i;

        min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        for (i = 0; i < oldVertices.Length; i++)
        {
            if (oldVertices[i].x < min.x)
            {
                min.x = oldVertices[i].x;
            }
            if (oldVertices[i].y < min.y)
            {
                min.y = oldVertices[i].y;
            }
            if (oldVertices[i].z < min.z)
            {
                min.z = oldVertices[i].z;
            }
            if (oldVertices[i].x > max.x)
            {
                max.x = oldVertices[i].x;
            }
            if (oldVertices[i].y > max.y)
            {
                max.y = oldVertices[i].y;
            }
            if (oldVertices[i].z > max.z)
            {
                max.z = oldVertices[i].z;
            }
        }
        Dictionary<Vector3Int, List<int>> Hash = new Dictionary<Vector3Int, List<int>>();
        for (i = 0; i < oldVertices.Length; i++)
        {

            // Cells are measured from the minimum corner: with bucketStep 0.1 and min.x of -1, x =
            // -0.75 gives floor(0.25 / 0.1) = 2. Vertices on opposite sides of a cell edge are
            // never compared.
            var bx = (int)Mathf.Floor((oldVertices[i].x - min.x) / bucketStep);
            var by = (int)Mathf.Floor((oldVertices[i].y - min.y) / bucketStep);
            var bz = (int)Mathf.Floor((oldVertices[i].z - min.z) / bucketStep);
            var key = new Vector3Int(bx, by, bz);
            List<int> bucket;
            if (!Hash.TryGetValue(key, out bucket))
            {
                bucket = new List<int>();
                Hash[key] = bucket;
            }
            bool found = false;
            for (var j = 0; j < bucket.Count; j++)
            {
                Vector3 d = newVertices[bucket[j]] - oldVertices[i];
                // threshold is compared with a squared distance, so 0.01 welds vertices closer
                // than 0.1. The first kept vertex in the cell wins.
                if (Vector3.SqrMagnitude(d) < threshold)
                {
                    old2new[i] = bucket[j];
                    found = true;
                    break;
                }
            }
            if (found)
            {
                continue;
            }
            newVertices[newVertLength] = oldVertices[i];
            bucket.Add(newVertLength);
            old2new[i] = newVertLength;
            newVertLength++;
        }

        int[] oldTris = mesh.triangles;
        int[] newTris = new int[oldTris.Length];

        for (i = 0; i < oldTris.Length; i++)
        {
            // old2new holds a kept index for every old vertex, so each triangle keeps its corners
            // in the same order.
            newTris[i] = old2new[oldTris[i]];
        }

        Vector3[] finalVertices = new Vector3[newVertLength];
        for (i = 0; i < newVertLength; i++)
        {
            finalVertices[i] = newVertices[i];
        }

        mesh.Clear();
        mesh.vertices = finalVertices;
        mesh.triangles = newTris;
        mesh.RecalculateNormals();

    }
}
