using UnityEngine;

class PathNode
{
	public PathNode[] neighbours;
	public Vector3 position;
	
	//Debugging items
	public bool isCombined;
	
	//Cost Function Variables
	public float estimatedCost;
	/// <summary>
	/// pathCost and estimatedCost hold the search's cost values, and previousNode links back along
	/// the path found.
	/// </summary>
	public float pathCost;
	public PathNode previousNode;
}
