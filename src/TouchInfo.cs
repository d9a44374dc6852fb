/*
 * Holds one touch's position, id and phase. The constructor always sets updated to true.
 */
using UnityEngine;

public struct TouchInfo
{
	public Vector3 position;
	public int id;
	public TouchPhase phase;

	public bool updated;
	
	public TouchInfo(Vector3 position, int id, TouchPhase phase)
	{
		this.position = position;
		this.id = id;
		this.phase = phase;
		this.updated = true;
	}
}
