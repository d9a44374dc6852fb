/*
 * Builds a walkability grid over the level and runs A* searches on it, as a single-instance
 * component. Awake sizes the grid from the session map size, and init must run once the terrain
 * exists, before any findPath call. init sphere-casts each cell, links every node to its 8
 * neighbours, then merges 2x2 blocks into single nodes. findPath stores its search state on the
 * shared PathNode objects, so each call overwrites the last one's costs and links. optimizePath
 * can then thin the result with raycasts, and the paint helpers render the grid into a minimap
 * texture.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Pathfinder : MonoBehaviour
{
	/// <summary>
	/// Returns the Pathfinder on the stored GameObject, or null before any Awake has run.
	/// </summary>
	public static Pathfinder Instance
	{
		get
		{
			if (_instance)
			{
				return _instance.GetComponent<Pathfinder>();
			}

			return null;
		}
	}

	[Tooltip("Piece size must be divisible by node size")]
	public float nodeSize;

	[Tooltip("This must be the same value as the one we provide to LevelGenerator")]
	public float pieceSize;

	[Tooltip("Limit the iterations, we'll return an incomplete path when we run out of iterations")]
	public int maxIterations;
	public bool DEBUG_DrawNodes;

	private Texture2D _mapTexture;

	[Tooltip("How many pixels are we drawing per tile for the minimap.")]
	public int mapPixelSize;

	public Image mapImage;
	private PathNode[,] _nodes;
	private int _terrainLayer;
	private List<PathNode> _openNodes;
	private List<PathNode> _closedNodes;

	Color _inColor = new Color(0.7f, 0.7f, 0.7f, 0.7f);
	Color _edgeColor = new Color(0.6f, 0.6f, 0.6f, 0.7f);

	void Awake()
	{
		// Both sizes are floats, so the modulo checks for an exact multiple; for example, 10 % 2
		// passes.
		if (pieceSize % nodeSize != 0)
		{
			Debug.LogError("Invalid Pathfinder node size!");
		}

		// A second Pathfinder destroys its whole GameObject, so the first one keeps the grid.
		if (!_instance)
		{
			_instance = gameObject;
			_terrainLayer = LayerMask.NameToLayer("TerrainPlane");
			Vector2 mapSize = GameData.Instance.getSessionMapSize();
			// A map of 4x3 pieces with pieceSize 10 and nodeSize 2 gives a 20x15 node array.
			_nodes = new PathNode[(int)(mapSize.x * (pieceSize / nodeSize)), (int)(mapSize.y * (int)(pieceSize / nodeSize))];
			_openNodes = new List<PathNode>();
			_closedNodes = new List<PathNode>();
		}
		else
		{
			Destroy(gameObject);
		}
	}



	/// <summary>
	/// Actually paint the minimap. Basically, changes are made on the
	/// grid that are more visually pleasing, and then translated to 
	/// pixels.
	/// </summary>
	void paintMap()
	{
		for (int y = 0; y < _nodes.GetLength(1); y++)
		{
			for (int x = 0; x < _nodes.GetLength(0); x++)
			{
				if (_nodes[x, y] == null)
				{
					continue;
				}

				if (getAdjacentFreeCount(x, y) == 0)
				{
					setMapPixel(x, y, _inColor);
					continue;
				}

				setMapPixel(x, y, _edgeColor);
			}
		}
	}

	/// <summary>
	/// Counts cells in the (2*dist+1) square that are off-grid or empty, including the centre cell
	/// itself. With dist 1 that is 9 cells, and a cell on the grid's edge scores at least 3.
	/// </summary>
	public int getAdjacentFreeCount(int x, int y, int dist=1)
	{
		int count = 0;
		for (int xx = x - dist; xx <= x + dist; xx++)
		{
			for (int yy = y - dist; yy <= y + dist; yy++)
			{
				if (xx < 0 || yy < 0 || xx >= _nodes.GetLength(0) || yy >= _nodes.GetLength(1))
				{
					count++;
					continue;
				}

				if (_nodes[xx, yy] == null)
				{
					count++;
				}
			}
		}

		return count;
	}

	/// <summary>
	/// Counts the 8 surrounding pixels with alpha above 0.9. Pixels outside the texture are not
	/// counted.
	/// </summary>
	public int getAdjacentPixelCount(int x, int y)
	{
		int count = 0;
		for (int xx = x - 1; xx <= x + 1; xx++)
		{
			for (int yy = y - 1; yy <= y + 1; yy++)
			{
				if (xx == x && yy == y)
				{
					continue;
				}

				if (xx < 0 || yy < 0 || xx >= _mapTexture.width || yy >= _mapTexture.height)
				{
					continue;
				}

				if (_mapTexture.GetPixel(xx, yy).a > 0.9f)
				{
					count++;
				}
			}
		}

		return count;
	}

	/// <summary>
	/// Fills a mapPixelSize square block; with mapPixelSize 4, cell (2,1) covers pixels x 8..11 and
	/// y 4..7.
	/// </summary>
	void setMapPixel(int x, int y, Color color)
	{
		for (int xx = x * mapPixelSize; xx < (x * mapPixelSize) + mapPixelSize; xx++)
		{
			for (int yy = y * mapPixelSize; yy < (y * mapPixelSize) + mapPixelSize; yy++)
			{
				_mapTexture.SetPixel(xx, yy, color);
			}
		}
	}

	/// <summary>
	/// Works in place, so pixels later in the scan see earlier changes. An opaque pixel with at
	/// most 3 opaque neighbours becomes _inColor, and a clear one with at least 5 becomes
	/// _edgeColor. Both colours have alpha 0.7, below the 0.9 counted as opaque.
	/// </summary>
	void roundMap()
	{
		for (int x = 0; x < _mapTexture.width; x++)
		{
			for (int y = 0; y < _mapTexture.height; y++)
			{
				if (_mapTexture.GetPixel(x, y).a > 0.8f && getAdjacentPixelCount(x, y) <= 3)
				{
					_mapTexture.SetPixel(x, y, _inColor);
				}

				if (_mapTexture.GetPixel(x, y).a < 0.1f && getAdjacentPixelCount(x, y) >= 5)
				{
					_mapTexture.SetPixel(x, y, _edgeColor);
				}
			}
		}
	}

	public void init()
	{
		// The inverted mask lets the cast hit every layer except PathfinderIgnore.
		int layerMask = 1 << LayerMask.NameToLayer("PathfinderIgnore");
		layerMask = ~layerMask;

		//Create grid
		for (int x = 0; x < _nodes.GetLength(0); x++)
		{
			for (int y = 0; y < _nodes.GetLength(1); y++)
			{
				// The cast starts 10 units up, has radius nodeSize/2 and reaches 100 units down. A
				// node is made only when the first hit is TerrainPlane, so anything solid standing
				// on the terrain leaves the cell null.
				Ray ray = new Ray(new Vector3(x * nodeSize, 10, y * nodeSize), Vector3.down);
				RaycastHit hit;

				if (Physics.SphereCast(ray, nodeSize / 2f, out hit, 100, layerMask))
				{
					if (hit.collider.gameObject.layer == _terrainLayer)
					{
						_nodes[x, y] = new PathNode();
						_nodes[x, y].position = new Vector3(x * nodeSize, 0, y * nodeSize);
					}
				}
			}
		}

		//setneighbours
		for (int x = 0; x < _nodes.GetLength(0); x++)
		{
			for (int y = 0; y < _nodes.GetLength(1); y++)
			{
				if (_nodes[x,y] != null)
				{
					setNeighbours(x, y);
				}
			}
		}

		optimizeNodes();
	}

	/// <summary>
	/// This operation combines nodes that have the same neighbors
	/// in order to speed up the pathfinding process.
	/// </summary>
	void optimizeNodes()
	{
		int combinations = 0;
		for (int x = 0; x < _nodes.GetLength(0); x++)
		{
			for (int y = 0; y < _nodes.GetLength(1); y++)
			{
				if (isCombinable(x, y) && isCombinable(x + 1, y) && isCombinable(x, y + 1) && isCombinable(x + 1, y + 1))
				{
					List<PathNode> nodes = new List<PathNode>();
					nodes.Add(_nodes[x, y]);
					nodes.Add(_nodes[x + 1, y]);
					nodes.Add(_nodes[x, y + 1]);
					nodes.Add(_nodes[x + 1, y + 1]);
					PathNode combinedNode = combineNodes(nodes);
					_nodes[x, y] = combinedNode;
					_nodes[x + 1, y] = combinedNode;
					_nodes[x, y + 1] = combinedNode;
					_nodes[x + 1, y + 1] = combinedNode;
					combinations++;
				}
			}
		}
	}

	/// <summary>
	/// The result sits at the average position; nodes at (0,0), (2,0), (0,2) and (2,2) give
	/// (1,0,1). Its neighbours are the union of the four nodes' outside neighbours.
	/// </summary>
	PathNode combineNodes(List<PathNode> nodes)
	{
		List<PathNode> neighbours = new List<PathNode>();
		Vector3 newPosition = Vector3.zero;
		for (int i = 0; i < nodes.Count; i++)
		{
			newPosition += nodes[i].position;
			for (int j = 0; j < nodes[i].neighbours.Length; j++)
			{
				// Links between the four merged nodes are dropped, and shared outside neighbours
				// are kept once. Outside nodes are repointed at the combined node below.
				if (nodes.IndexOf(nodes[i].neighbours[j]) < 0 && neighbours.IndexOf(nodes[i].neighbours[j]) < 0)
				{
					neighbours.Add(nodes[i].neighbours[j]);
				}
			}
		}

		newPosition /= (float)nodes.Count;

		PathNode combinedNode = new PathNode();
		combinedNode.neighbours = neighbours.ToArray();
		combinedNode.position = newPosition;
		combinedNode.isCombined = true;

		for (int i = 0; i < neighbours.Count; i++)
		{
			List<PathNode> updated = new List<PathNode>();
			for (int j = 0; j < neighbours[i].neighbours.Length; j++)
			{
				// Every link from an outside node to any of the four merged nodes becomes one link
				// to the combined node.
				PathNode target = nodes.IndexOf(neighbours[i].neighbours[j]) >= 0 ? combinedNode : neighbours[i].neighbours[j];
				if (updated.IndexOf(target) < 0)
				{
					updated.Add(target);
				}
			}
			neighbours[i].neighbours = updated.ToArray();
		}

		return combinedNode;
	}

	/// <summary>
	/// The caller must pass in-range indices. The check fails when the node is missing or already
	/// merged, or when any cell of its 3x3 block is off-grid or empty.
	/// </summary>
	bool isCombinable(int x, int y)
	{
		//Check if node exists
		if (_nodes[x, y] == null || _nodes[x, y].isCombined)
		{
			return false;
		}

		//Check if all neighbouring nodes exist
		for (int xx = x - 1; xx <= x + 1; xx++)
		{
			for (int yy = y - 1; yy <= y + 1; yy++)
			{
				if (xx < 0 || yy < 0 || xx >= _nodes.GetLength(0) || yy >= _nodes.GetLength(1))
				{
					return false;
				}

				if (_nodes[xx, yy] == null)
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Neighbours are 8-connected, so diagonal cells count too.
	/// </summary>
	void setNeighbours(int x, int y)
	{
		List<PathNode> neighbours = new List<PathNode>();

		for (int xx = x - 1; xx <= x + 1; xx++)
		{
			for (int yy = y - 1; yy <= y + 1; yy++)
			{
				if (xx < 0 || yy < 0 || xx >= _nodes.GetLength(0) || yy >= _nodes.GetLength(1))
				{
					continue;
				}

				if (xx == x && yy == y)
				{
					continue;
				}

				if (_nodes[xx, yy] != null)
				{
					neighbours.Add(_nodes[xx, yy]);
				}
			}
		}

		_nodes[x, y].neighbours = neighbours.ToArray();
	}

	/// <summary>
	/// Indices come from truncating position/nodeSize; x 5.3 with nodeSize 2 maps to column 2. A
	/// null cell is snapped to the closest node by squared distance, widening the search square by
	/// one cell per step for up to 5 steps. Each square spans posX-distance up to posX+distance-1.
	/// </summary>
	PathNode getNodeAt(Vector3 position)
	{
		int posX = (int)(position.x / nodeSize);
		int posZ = (int)(position.z / nodeSize);

		if (posX < 0 || posZ < 0 || posX >= _nodes.GetLength(0) || posZ >= _nodes.GetLength(1))
		{
			return null;
		}

		PathNode returnValue = _nodes[posX, posZ];

		//Snap to grid
		int distance = 0;
		while (returnValue == null && distance < 5)
		{
			distance++;
			float nearestDistance = float.MaxValue;
			
			for (int x = posX - distance; x < posX + distance; x++)
			{
				for (int y = posZ - distance; y < posZ + distance; y++)
				{
						
					if (x < 0 || y < 0 || x >= _nodes.GetLength(0) || y >= _nodes.GetLength(1))
					{
						continue;
					}
					
					
					if (_nodes[x,y] != null)
					{
						if ((position - _nodes[x,y].position).sqrMagnitude  < nearestDistance)
						{
							nearestDistance = (position - _nodes[x,y].position).sqrMagnitude;
							returnValue = _nodes[x,y];
						}
					}
				}
			}
		}

		return returnValue;
	}

	public void drawPath(List<Vector3> path)
	{
		if (path != null && path.Count > 1)
		{
			for (int i = 1; i < path.Count; i++)
			{
				Debug.DrawLine(path[i - 1], path[i], Color.white, 1);
			}
		}
	}

	/// <summary>
	/// Returns null when start maps to no node or when the open list runs dry. The heuristic uses
	/// the straight-line distance to the raw end point. A null endNode never matches, so the search
	/// then stops at maxIterations and returns a path to the current cheapest node.
	/// </summary>
	public List<Vector3> findPath(Vector3 start, Vector3 end)
	{
		_openNodes.Clear();
		_closedNodes.Clear();

		PathNode startNode = getNodeAt(start);

		if (startNode == null)
		{
			return null;
		}

		startNode.previousNode = null;
		startNode.pathCost = 0;
		_openNodes.Add(startNode);

		PathNode endNode = getNodeAt(end);

		int numLoops = 0;
		while (_openNodes.Count > 0)
		{
			numLoops++;
			PathNode current = getCheapest();
			if (current == endNode || numLoops >= maxIterations)
			{
				List<Vector3> path = getPathFrom(current);
				return path;
			}

			_openNodes.Remove(current);
			_closedNodes.Add(current);

			for (int i = 0; i < current.neighbours.Length; i++)
			{
				PathNode neighbour = current.neighbours[i];
				float pathCost = current.pathCost + (current.position - neighbour.position).magnitude;
				// When a cheaper route reaches a node that is still open, the node is removed here
				// so that the next check re-adds it with the new cost and parent. Closed nodes are
				// never reopened.
				if (_openNodes.IndexOf(neighbour) >= 0 && pathCost < neighbour.pathCost)
				{
					_openNodes.Remove(neighbour);
				}

				if (_openNodes.IndexOf(neighbour) < 0 && _closedNodes.IndexOf(neighbour) < 0)
				{
					neighbour.pathCost = pathCost;
					neighbour.estimatedCost = pathCost + (neighbour.position - end).magnitude;
					neighbour.previousNode = current;
					_openNodes.Add(neighbour);
				}
			}
		}
		return null;
	}

	/// <summary>
	/// This is a linear scan, and on a tie the first of the equal nodes in the list wins.
	/// </summary>
	PathNode getCheapest()
	{
		float estimatedCost = float.MaxValue;
		PathNode cheapest = null;
		for (int i = 0; i < _openNodes.Count; i++)
		{
			if (_openNodes[i].estimatedCost < estimatedCost)
			{
				estimatedCost = _openNodes[i].estimatedCost;
				cheapest = _openNodes[i];
			}
		}

		return cheapest;
	}

	/// <summary>
	/// Walks back through previousNode links and reverses the list into start-to-end order. The
	/// start node's own position is left out, and the walk stops after 101 positions.
	/// </summary>
	List<Vector3> getPathFrom(PathNode node)
	{
		List<Vector3> path = new List<Vector3>();

		PathNode current = node;

		while (current.previousNode != null)
		{
			path.Add(current.position);
			current = current.previousNode;

			//Failsafe
			if (path.Count > 100)
			{
				break;
			}
		}

		path.Reverse();
		return path;
	}

	/// <summary>
	/// Needs a non-empty path. Starting from the last point j, it looks for the earliest point i
	/// with a clear ray and keeps path[j]. It then makes that point the new j, and the increment
	/// restarts i at 1. The loop ends when i reaches j, and path[0] is always appended.
	/// </summary>
	public List<Vector3> optimizePath(List<Vector3> path)
	{
		List<Vector3> smoothedPath = new List<Vector3>();
		int i = 0;
		for (int j = path.Count - 1, failsafe = 0; j > 0 && (i < j && failsafe < 1000); failsafe++, i++)
		{
			Ray ray = new Ray(path[j] + Vector3.up * 0.5f, path[i] - path[j] + Vector3.up * 0.5f);
			Debug.DrawRay(ray.origin, ray.direction * (path[i] - path[j]).magnitude, Color.cyan, 1f);
			if (!Physics.Raycast(ray, (path[i] - path[j]).magnitude))
			{
				smoothedPath.Add(path[j]);
				j = i;
				i = 0;
			}
		}

		smoothedPath.Add(path[0]);
		smoothedPath.Reverse();

		return smoothedPath;
	}

	/// <summary>
	/// Each link is drawn to its midpoint for 0.05 seconds. A merged node fills four cells, so its
	/// links are drawn up to four times.
	/// </summary>
	void Update()
	{
		if (DEBUG_DrawNodes)
		{
			foreach (PathNode node in _nodes)
			{
				if (node != null)
				{
					foreach (PathNode neighbour in node.neighbours)
					{
						Debug.DrawLine(node.position, node.position + (neighbour.position - node.position) * 0.5f, Color.magenta, 0.05f);
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds one text row per y, with x for an existing node and o for an empty cell.
	/// </summary>
	void printNodes()
	{
		string print = string.Empty;

		for (int y = 0; y < _nodes.GetLength(1); y++)
		{
			for (int x = 0; x < _nodes.GetLength(0); x++)
			{
				if (_nodes[x,y] != null)
				{
					print += "x";
				}
				else
				{
					print += "o";
				}
			}
			print += "\n";
		}
	}

	static GameObject _instance = null;
}
