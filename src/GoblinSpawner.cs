using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Places at most one goblin per spawner, at a random terrain point on a ring around the player or
/// around the spawner.
/// </summary>
public class GoblinSpawner : MonoBehaviour
{
    private static GoblinSpawner _instance;
    public static GoblinSpawner Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GoblinSpawner>();
            }
            return _instance;
        }
    }

    #region private
    // Player can be instantiated on the go, so it is fetched lazily
    private GameObject _Player
    {
        get
        {
            if (_player == null)
            {
                _player = LevelController.Instance.player;
            }
            return _player;
        }
    }
    private GameObject _player;
    private GameObject _goblin;

    // Collider of the goblin prefab
    private float _largestColliderRadius;
    #endregion

    #region parameters
    [Header("Spawn")]
    public bool canBeSpawnOnBossFight = true;

    // BOTH VALUES CAN BE NEGATIVE VALUE
    public float minSpawnDistance = 5f;
    public float maxSpawnDistance = 5f;

    // Same idea for above parameters, but on delay
    // BOTH VALUES CAN BE NEGATIVE VALUE
    public float minSpawnDelay = 3f;
    public float maxSpawnDelay = 5f;

    private bool spawnAroundPlayer = true;
    private float spawnRadius = 1f;

    // Percentage of spawning goblin in the world
    // 0.0f cant spawn goblins at all
    // 1.0f goblins are spawning on all levels
    [Range(0.0f, 1.0f)]
    public float spawnPercent = 1f;
    #endregion

    #region Goblin attributes
    public GameObject goblinPrefab;
    [Header("Goblin attributes")]
    public float healthMultiplier = 1f;
    public int exp = 5;
    #endregion

    // Goblin spawns only once per spawner.
    bool goblinWasAlreadySpawnedOnMission;

    #region automatic methods
    void Start()
    {
        // Must be set before TryToSpawnGoblin, because getSpawns compares hits against it.
        _terrainLayer = LayerMask.NameToLayer("TerrainPlane");

        //init goblin object
        _goblin = Instantiate( goblinPrefab );

        //load collider's paramters
        getColliderRadius();

        // How much time it should take to spawn a goblin
        float delay = Random.Range(
            Mathf.Min(minSpawnDelay, maxSpawnDelay),
            Mathf.Max(minSpawnDelay, maxSpawnDelay) );

        TryToSpawnGoblin(delay);
    }
    #endregion

    int _terrainLayer;
    
    void getColliderRadius()
    {
        Collider collider = _goblin.GetComponent<Collider>();
        
        // Collider bounds are empty while the goblin object is disabled,
        // so it is enabled for the measurement
        collider.gameObject.SetActive(true);

        // The larger horizontal extent of the collider pads the spawn probe radius, so the goblin
        // fits where it lands.
        _largestColliderRadius = Mathf.Max(_largestColliderRadius, collider.bounds.size.x);
        _largestColliderRadius = Mathf.Max(_largestColliderRadius, collider.bounds.size.z);

        collider.gameObject.SetActive(false);
    }

    #region goblin methods
    protected IEnumerator spawn(float delay)
    {
        yield return new WaitForSeconds(delay);

        if (_goblin != null)
        {
            initializeGoblin(_goblin);
        }
    }

    protected void initializeGoblin(GameObject goblin)
    {
        // Get spawn position
        setSpawnPosition(goblin);

        // Enable goblin with new position
        goblin.gameObject.SetActive(true);

        // Stop goblin from being instantiated if he has been already spawned
        goblinWasAlreadySpawnedOnMission = true;

        // Get components
        var healthHandler = goblin.GetComponent<HealthHandler>();
        // The multiplier applies to whatever max health is current, so a second initialisation
        // would compound it.
        healthHandler.setMaxHealth((int)(healthHandler.getMaxHealth() * healthMultiplier) );
        var goblinAi = goblin.GetComponent<GoblinAI>();
        goblinAi.SetExp(exp);

        GameData.Instance.setGoblinStatus("notKilled");
    }
    #endregion

    #region pathfinding methods
    private void setSpawnPosition(GameObject enemy)
    {
        Vector3 origin = gameObject.transform.position;
        if (spawnAroundPlayer)
        {
            if (_Player != null)
            {
                origin = _Player.transform.position;
            }
        }
        
        // Min and max are ordered here, so swapped inspector values still give a valid range.
        float distance = Random.Range(
            Mathf.Min(minSpawnDistance, maxSpawnDistance),
            Mathf.Max(minSpawnDistance, maxSpawnDistance));

        List<Vector3> availablePositions = getSpawns(origin, distance, spawnRadius + _largestColliderRadius);

        // No valid position found, retry around the player
        if (availablePositions.Count == 0)
        {
            if (!spawnAroundPlayer)
            {
                spawnAroundPlayer = true;
                setSpawnPosition(enemy);
            }
            return;
        }

        int randomSpawnPositionIndx = Random.Range(0, availablePositions.Count);
        Vector3 spawnPosition = availablePositions[randomSpawnPositionIndx];
        enemy.transform.position = spawnPosition;
    }
    
    private List<Vector3> getSpawns(Vector3 origin, float distance, float radius)
    {
        List<Vector3> availableSpawnPoints = new List<Vector3>();
        // 36 probes, one every 10 degrees. Each drops a sphere from 10 units above the ring and
        // keeps only hits on the terrain layer.
        for (float i = 0; i < 360; i += 10)
        {
            Vector3 checkPosition = origin + Quaternion.AngleAxis(i, Vector3.up) * Vector3.forward * distance + Vector3.up * 10;
            RaycastHit hit;
            if (Physics.SphereCast(checkPosition, radius, Vector3.down, out hit))
            {
                if (hit.collider.gameObject.layer == _terrainLayer)
                {
                    availableSpawnPoints.Add(hit.point);
                    Debug.DrawRay(hit.point, Vector3.up * 10, Color.red, 1f);
                }
            }
        }
        return availableSpawnPoints;
    }
    #endregion

    #region spawning goblin
    public void TryToSpawnGoblin(float delay = 3f)
    {
        // Goblins never appear in horde sessions.
        if (GameData.Instance.isHordeSession())
        {
            return;
        }

        // Spawn conditions
        float random = UnityEngine.Random.value;
        bool isBossLevel = GameData.Instance.isBossLevel();

        // ex. chance to spawn is 0.2. If random number is 0.1, goblin will spawn.
        if (random <= spawnPercent && !goblinWasAlreadySpawnedOnMission && GameData.Instance.isTutorialCompleted())
        {
            // On boss levels, goblins appear only when canBeSpawnOnBossFight is set.
            if (!isBossLevel || (isBossLevel && canBeSpawnOnBossFight))
            {
                StartCoroutine(spawn(delay));
            }
        }
    }
    #endregion
}
