/*
 * Gives a center point and a distance for zooming onto the object.
 */
using UnityEngine;

public interface IZoomable
{
	Vector3 ZoomCenter { get; }
	float ZoomDistance { get; }
}
