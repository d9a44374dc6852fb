/*
 * Draws a closed outline strip with a LineRenderer around a polygon given as 2D points. Each
 * corner is pushed along its bisector by Offset, an optional function can map the points into 3D,
 * and the line is built once in Start in local space.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ProceduralOutline : MonoBehaviour
{
    [Tooltip("Material used for the outline")]
    public Material Material;

    [Tooltip("Thickness of outline strip")]
    public float Thickness = 0.1f;

    [Tooltip("Offset of outline strip in vertex normal outside direction")]
    public float Offset = 0;

    [Tooltip("List of points, clockwise ordered. Last point will be connected to first.")]
    public List<Vector2> Points = new List<Vector2>();

    public Func<Vector3, Vector3> DistortionFunction;

    // Use this for initialization
    void Start()
    {
        if (Points.Count < 3)
        {
            //not enough points to make an outline, return
            return;
        }

        var line = GetComponent<LineRenderer>();
        if (line == null)
        {
            line = gameObject.AddComponent<LineRenderer>();
        }
        var actualPointsToPlaceOnOutline = new List<Vector2>();
        for (int i = 0; i < Points.Count; i++)
        {
            // The wrap-around indices treat the point list as a closed loop, so the first point's
            // previous point is the last one.
            var prev = Points[(i + Points.Count - 1) % Points.Count];
            var current = Points[i];
            var next = Points[(i + 1) % Points.Count];

            var directionIn = (current - prev).normalized;
            var directionOut = (next - current).normalized;

            // The sign of the z component of the cross product tells which way the path turns at
            // this corner.
            var orientation = Vector3.Cross(directionIn, directionOut).z;

            // For clockwise points this offset points outward. Corner (0,1) between (0,0) and
            // (1,1) gives (-0.71,0.71), so an Offset of 0.5 moves it to about (-0.35,1.35). On
            // collinear points the difference is zero and the point stays put.
            var offsetDir = (directionIn - directionOut).normalized * (orientation < 0 ? 1 : -1);

            actualPointsToPlaceOnOutline.Add(Points[i] + (offsetDir * Offset));
        }

        // Appending the first point closes the loop. Adding the second as well draws the first
        // segment twice, so the start point sits inside the line as a corner rather than at its
        // end.
        actualPointsToPlaceOnOutline.Add(actualPointsToPlaceOnOutline[0]);
        actualPointsToPlaceOnOutline.Add(actualPointsToPlaceOnOutline[1]);

        line.numPositions = actualPointsToPlaceOnOutline.Count;
        if (DistortionFunction == null)
        {
            line.SetPositions(actualPointsToPlaceOnOutline.Select(x => (Vector3)x).ToArray());
        }
        else
        {
            // Each Vector2 is widened to a Vector3 with z = 0 before it is passed to the
            // distortion function.
            line.SetPositions(actualPointsToPlaceOnOutline.Select(x => DistortionFunction(x)).ToArray());
        }
        line.material = Material;
        line.startWidth = Thickness;
        line.endWidth = Thickness;
        line.useWorldSpace = false;
    }
}
