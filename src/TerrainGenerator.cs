/*
 * Builds terrain from 2D height grids. It can double a grid's resolution by averaging, or embed a
 * grid in a larger square of random low heights. It can also create a Unity terrain with grass and
 * height-weighted splat textures, or build a two-level mesh from an integer map.
 */
using UnityEngine;
using System.Linq;

public class TerrainGenerator : MonoBehaviour {
	public Texture2D grassTexture;
	public Texture2D[] splatTextures;
	// Use this for initialization
	void Start () {
	}

	private float[,] smoothenTerrain(float[,] terrain){
		int x = terrain.GetLength(0);
		int y = terrain.Length/terrain.GetLength(0);
		// An n-point side becomes 2n-1: original samples land on even indices, edge midpoints on
		// odd ones, and cell centres get the mean of four corners; e.g. 3x3 becomes 5x5.
		float[,] result = new float[x * 2 - 1, y * 2 - 1];
		for (int xx = 0; xx < x; xx++) {
			for(int yy = 0; yy < y; yy++){
				result[xx * 2 , yy * 2] = terrain[xx,yy];
				if(xx != x - 1){
					result[xx * 2 +1, yy * 2] = (terrain[xx,yy] + terrain[xx+1,yy])/2;
				}
				if(yy != y - 1){
					result[xx * 2 , yy * 2 + 1] = (terrain[xx,yy] + terrain[xx,yy+1])/2;
				}
				if(xx != x - 1 && yy != y - 1){
					result [xx * 2 + 1, yy * 2 + 1] = (terrain[xx,yy] + terrain[xx+1,yy] + terrain[xx,yy+1] + terrain[xx+1,yy+1])/4;
				}
			}
		}
		return result;
	}

	private float[,] addTerrainPadding(float[,] terrain){
		// The output side is the smallest of these sizes that is larger than both dimensions; e.g.
		// a 200x150 grid gets 256.
		int[] padding = {128,256,512,1024};
		int x = terrain.GetLength(0);
		int y = terrain.Length/terrain.GetLength(0);
		int xx = -1;		// terrain + padding
		for (int i = 0; i < padding.Length; i++) {
			if(x < padding[i] && y < padding[i]){
				xx = padding[i];
				break;
			}
		}
		// The grid is centred; 200 rows in 256 start at 256/2-200/2 = 28 and end before 228.
		int indexHX = xx/2-x/2;		// Terrain Heap position
		int indexHY = xx/2-y/2;
		int indexLX = indexHX + x;
		int indexLY = indexHY + y;
		float[,] result = new float[xx,xx];
		for (int i = 0; i < xx; i++) {
			for(int j = 0; j < xx; j++){
				if(i >= indexHX && i < indexLX && j >= indexHY && j < indexLY){
					result[i,j] = terrain[i - indexHX,j - indexHY];
				}else{
					result[i,j] = UnityEngine.Random.value * 0.5f;
				}
			}
		}
		return result;
	}
	
	// Update is called once per frame
	void Update () {

	}

	private void generateTerrainObject(float[,] heightMap){
		int x = heightMap.GetLength(0);		// Detect x / y.
		int y = heightMap.Length/heightMap.GetLength(0);
		if (x != y) {
			Debug.LogWarning("Heightmap must be a power of two + 1!, x == y");
		}
		TerrainData data = new TerrainData ();
		// Each grid sample spans 0.75 world units horizontally, and heights reach at most 8 units.
		data.size = new Vector3 (x * 0.75f,8,y * 0.75f);	// Terrain size
		data.heightmapResolution = x + 1;		// Height map size
		data.SetHeights (0, 0, heightMap);		// Assign to terrain data
		
		DetailPrototype detailPrototype = new DetailPrototype();
		detailPrototype.prototypeTexture = grassTexture;
		detailPrototype.renderMode = DetailRenderMode.GrassBillboard;
		data.detailPrototypes = new DetailPrototype[]{detailPrototype};
		data.RefreshPrototypes ();

		// The splat step writes layers 0 to 3, so at least four textures are needed here.
		SplatPrototype[] terrainTextures = new SplatPrototype[splatTextures.Length];
		for (int i = 0; i < splatTextures.Length; i++) {
						terrainTextures [i] = new SplatPrototype ();
						terrainTextures [i].texture = splatTextures [i];
		}
		data.splatPrototypes = terrainTextures;


		GameObject terrain = Terrain.CreateTerrainGameObject (data);
		assignTerrainSplatMap (terrain.GetComponent<Terrain> ());
	}

	private void assignTerrainSplatMap(Terrain terrain){
		TerrainData terrainData = terrain.terrainData;
		float[,,] map = new float[terrainData.alphamapWidth, terrainData.alphamapHeight, terrainData.alphamapLayers];
		for (int y = 0; y < terrainData.alphamapHeight; y++) {
						for (int x = 0; x < terrainData.alphamapWidth; x++) {
								float yScale = (float)y / (float)terrainData.alphamapHeight;
								float xScale = (float)x / (float)terrainData.alphamapWidth;
				float height = terrainData.GetHeight (Mathf.RoundToInt (yScale * terrainData.heightmapHeight), Mathf.RoundToInt (xScale * terrainData.heightmapWidth)); 
				float[] splat = new float[terrainData.alphamapLayers]; 
				splat [0] = 0.5f;
				splat [1] = Mathf.Clamp01(terrainData.heightmapHeight - height); 
				// Layer 2 weighs more at low ground: full at height 0 and none at the terrain's
				// top.
				splat [2] = 1f - height / terrainData.size.y;
				splat [3] = 0;
				// Dividing by the sum makes each cell's weights total 1; layer 0's fixed 0.5 keeps
				// the sum above zero.
				float sum = splat.Sum ();
				for (int i = 0; i < terrainData.alphamapLayers; i++) {
										splat [i] /= sum; 
										map [x, y, i] = splat [i];
								}
						}       
				}
		terrainData.SetAlphamaps (0, 0, map);
	}

	private void generateTerrainMesh(int[,] map){
		
		Vector3[] points = new Vector3[map.Length];
		Vector3[] normals = new Vector3[map.Length];
		Vector2[] uvs = new Vector2[map.Length];
		int xSize = map.GetLength(0);
		int zSize = map.Length / map.GetLength(0);
		
		// Each of the (xSize-1)*(zSize-1) grid cells gets two triangles of three indices.
		int[] triangles = new int[(xSize - 1) * (zSize - 1) * 6];
		
		for (int x = 0; x < xSize; x++) {
			for (int z = 0; z < zSize; z++) {
				// Vertices are stored row by row along z, so point (x, z) is at index x*zSize+z.
				int position = x * zSize + z;
				// Vertices are 10 units apart, and any non-zero map value raises a vertex to
				// height 5, giving a two-level surface.
				Vector3 pos = new Vector3(x * 10, map[x,z] == 0 ? 0:5, z * 10);
				points[position] = pos;
				normals[position] = Vector3.up;
				uvs[position] = new Vector2(x * xSize * 0.1f, z * zSize * 0.1f);
			}
		}
		int index = 0;
		for (int x = 0; x < xSize-1; x++) {
			for (int z = 1; z < zSize; z++) {
				// For the cell between z-1 and z, both triangles join those corners in row x with
				// the matching corners in row x+1.
				triangles[index++] = (x * zSize) + z;
				triangles[index++] = (x * zSize) + zSize + z - 1;
				triangles[index++] = (x * zSize) + z - 1; 
				
				triangles[index++] = (x * zSize) + z;
				triangles[index++] = (x * zSize) + zSize + z;
				triangles[index++] = (x * zSize) + zSize + z - 1;
			}
		}
		Mesh mesh = new Mesh();
		GetComponent<MeshFilter> ().mesh = mesh;
		mesh.vertices = points;
		mesh.uv = uvs;
		mesh.normals = normals;
		mesh.triangles = triangles;
		GetComponent<MeshCollider> ().sharedMesh = mesh;
	}
}
