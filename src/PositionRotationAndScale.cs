/*
 * Serializable transform triple; Rotation is a Vector3, not a Quaternion.
 */
using UnityEngine;

[System.Serializable]
public struct PositionRotationAndScale
{
	public Vector3 Position;
	public Vector3 Rotation;
	public Vector3 Scale;
}
