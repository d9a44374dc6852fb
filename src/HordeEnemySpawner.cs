/*
 * Runs timed enemy waves around this object's position. A scene script calls initialize() (Start
 * does this too), which fills enemy pools, makes the capsule and resets counters while leaving the
 * spawner inactive; startSpawner() then lets Update launch waves. Each wave starts the
 * spawnEnemies coroutine, which waits one second, asks getSpawns for non-overlapping ground points
 * on rings around the origin, and hands each point to spawnEnemyAt. The live-enemy counter goes up
 * per spawn and down through a death callback, and it gates the next wave. The spawned, failed and
 * live counters also drive the two progress getters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HordeEnemySpawner : MonoBehaviour
{
    /// <summary>
    /// A negative value makes the wave check in Update always pass, so waves never run out.
    /// </summary>
    [Tooltip("Number of Waves (-1 for Infinity waves)")]
    public int numberOfWaves = -1;
    [Tooltip("Number of enemies spawned in one wave")]
    public int numberOfEnemiesPerWave = 3;
    [Tooltip("Time interval between waves")]
    public float waveInterval = 7.0f;
    [Tooltip("After reaching this limit, spawner will not spawn new enemies")]
    public int spawnedEnemiesLimit = 6;
    [Tooltip("Minimum distance of spawned enemy from origin")]
    public float spawnMinDistance = 3;
    [Tooltip("Maximum distance of spawned enemy from origin")]
    public float spawnMaxDistance = 5;
    public float healthMultiplier = 1f;
    public float damageMultiplier = 1f;
    [Tooltip("Definition of enemy types that can be spawned")]
    public List<EnemySpawnConfig> enemiesSpawnTable;
    [Tooltip("If true, Elite enemy will be spawned in last wave")]
    public bool spawnElite;
    [Tooltip("ENEMY_NONE for random elite")]
    public EnemyIds eliteEnemyId = EnemyIds.ENEMY_NONE;
    public List<BossActionContainer> eliteActions;
    [Tooltip("Disable spawning collectibles (coins, gems)")]
    public bool disableCollectibles;
    public GameObject capsulePrefab;

    /// <summary>
    /// Update does nothing while false; reset() clears it, so a spawner stays idle after
    /// initialize() until startSpawner() is called.
    /// </summary>
    private bool _active;
    private float _nextWaveTime;
    private int _currentWave;
    /// <summary>
    /// Enemies currently alive: spawnEnemyAt adds one and onEnemyDeath takes one away.
    /// </summary>
    private int _currentEnemyCount;
    private int _spawnedEnemyCount;
    /// <summary>
    /// Points that were asked for but not spawned, either because getSpawns returned too few or
    /// because the pool was empty; the progress getters count them as done.
    /// </summary>
    private int _failedSpawnCount;
    /// <summary>
    /// StartCoroutine runs spawnEnemies up to its first yield at once, so this is already true when
    /// Update returns and no second wave can overlap it.
    /// </summary>
    private bool _isSpawnEnemiesCoroutineRunning;
    private int _terrainLayer;
    private int _colliderPlayerOnlyLayer;
    private float _enemyMaxColliderRadius;
    private GameObject _capsule;

    // Use this for initialization
    void Start()
    {
        _terrainLayer = LayerMask.NameToLayer("TerrainPlane");
        _colliderPlayerOnlyLayer = LayerMask.NameToLayer("ColliderPlayerOnly");
        initialize();

    }
    /// <summary>
    /// Only enemies with no pool yet get new pool elements. A random elite (ENEMY_NONE) is drawn
    /// from the table, whose enemies are pooled by the loop.
    /// </summary>
    private void initializePool()
    {
        for (int i = 0; i < enemiesSpawnTable.Count; i++)
        {
            EnemySpecs specs = enemiesSpawnTable[i].enemyId.getSpecs();
            if (!specs.PoolExists())
            {
                specs.AddNewElementsToPool();
            }
        }
        if (eliteEnemyId != EnemyIds.ENEMY_NONE)
        {
            EnemySpecs specs = eliteEnemyId.getSpecs();
            if (!specs.PoolExists())
            {
                specs.AddNewElementsToPool();
            }
        }
    }
    private void initializeCapsule()
    {
        // Destroys any earlier capsule, so calling initialize() again does not leave a second
        // copy.
        if (_capsule)
        {
            Destroy(_capsule);
        }
        if (capsulePrefab)
        {
            _capsule = Instantiate(capsulePrefab, transform);
            // Kept as a hidden child until spawnWave shows it.
            _capsule.SetActive(false);
        }
        else
        {
            _capsule = null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!_active) return;

        if (numberOfWaves < 0 || _currentWave < numberOfWaves)
        {
            // Three gates: the last wave's coroutine has finished, the interval has passed, and a
            // whole new wave fits under the limit. For example, with a limit of 6 and 3 per wave,
            // a third wave waits until at least one of 6 live enemies dies.
            if (!_isSpawnEnemiesCoroutineRunning && Time.time >= _nextWaveTime && (_currentEnemyCount + numberOfEnemiesPerWave) <= spawnedEnemiesLimit)
            {
                _nextWaveTime = Time.time + waveInterval;
                spawnWave();
                // Incremented only after spawnWave has passed the old value to the coroutine, so
                // wave 0 is the first one spawnEnemies sees.
                _currentWave++;
            }
        }
    }
    /// <summary>
    /// Walks a circle of radius distance around origin, sphere-casting down from 10 units up.
    /// Ground hits on the two allowed layers become points. The angle then advances by the arc that
    /// keeps neighbouring spheres apart; misses advance it by 10 degrees. After a full turn the
    /// ring moves outward by twice the largest radius placed on it.
    /// </summary>
    private List<Vector3> getSpawns(Vector3 origin, float distance, float maxColliderRadius, int currentWave)
    {
        List<Vector3> spawns = new List<Vector3>();
        float angleIncrement = 0.0f;
        float angleInc = 0.0f;
        // Ring spacing for the first ring uses at least 0.5. After each full turn it is reset to
        // maxColliderRadius and grows with larger spheres placed.
        float maxRadius = 0.5f;

        while (spawns.Count < numberOfEnemiesPerWave)
        {
            Vector3 rayCastOrigin = origin + (Quaternion.AngleAxis(angleIncrement, Vector3.up) * (Vector3.forward * distance)) + Vector3.up * 10.0f;
            float currentColliderRadius = maxColliderRadius;
            // Matches the elite test in spawnEnemies, so the first point of the last wave is sized
            // for the larger elite. The widened distance stays for the rest of this call.
            if (spawnElite && spawns.Count == 0 && currentWave >= (numberOfWaves - 1))
            {
                currentColliderRadius = currentColliderRadius * 2.5f;
                if (currentColliderRadius > distance) // en veľká elita pozerajúca na stenu môže ísť mimo arénu
                {
                    distance = currentColliderRadius;
                }
            }
            RaycastHit rayHit;
            if (Physics.SphereCast(rayCastOrigin, currentColliderRadius, Vector3.down, out rayHit))
            {
                if (rayHit.collider.gameObject.layer == _terrainLayer || rayHit.collider.gameObject.layer == _colliderPlayerOnlyLayer)
                {
                    Vector3 spawnPos = rayHit.point;
                    spawnPos.y = 0;
                    spawns.Add(spawnPos);
                    if (currentColliderRadius > maxRadius)
                    {
                        maxRadius = currentColliderRadius;
                    }
                    // Law of cosines for a chord of length 2r on a circle of radius d. With r =
                    // 1.1 and d = 3: 1 - 4.84/18 = 0.731, giving about 43 degrees. The result is
                    // NaN when r exceeds d; the elite branch guards against this by raising
                    // distance to r, which gives exactly 180 degrees.
                    angleInc = Mathf.Acos(1.0f - ((currentColliderRadius + currentColliderRadius) * (currentColliderRadius + currentColliderRadius)) / (2.0f * distance * distance)) * Mathf.Rad2Deg;
                    if (float.IsNaN(angleInc))
                    {
                        Debug.LogError("getSpawns(): angleInc = NaN");
                        // Leaves the list short. spawnEnemies only spawns at the points returned
                        // and counts the missing ones as failed spawns.
                        break;
                    }
                    angleIncrement = angleIncrement + angleInc;
                    continue;
                }
                else
                {
                    angleIncrement = angleIncrement + 10.0f;
                }
            }
            else
            {
                angleIncrement = angleIncrement + 10.0f;
            }
            // Subtracting the last step stops a new point wrapping around onto the first point of
            // this ring.
            if (angleIncrement >= (360.0f - angleInc))
            {
                angleIncrement = 0.0f;
                distance = distance + 2.0f * maxRadius;
                maxRadius = maxColliderRadius;
            }
        }
        return spawns;
    }
    private IEnumerator spawnEnemies(int currentWave)
    {
        _isSpawnEnemiesCoroutineRunning = true;
        yield return new WaitForSeconds(1.0f);
        List<Vector3> spawns = getSpawns(gameObject.transform.position, spawnMinDistance, _enemyMaxColliderRadius, currentWave);
        // For example, 3 requested and 2 returned adds 1 failed spawn.
        _failedSpawnCount += numberOfEnemiesPerWave - spawns.Count;
        for (int i = 0; i < spawns.Count; i++)
        {
            // When numberOfWaves is negative this test is true in every wave, so each wave gets an
            // elite.
            if (spawnElite && i == 0 && currentWave >= numberOfWaves - 1)
            {
                EnemyIds enemyWithEliteId = eliteEnemyId != EnemyIds.ENEMY_NONE ? eliteEnemyId : getRandomEnemyFromSpawnTable();
                spawnEnemyAt(enemyWithEliteId, spawns[i], true);
            }
            else
            {
                EnemyIds enemyId = getRandomEnemyFromSpawnTable();
                spawnEnemyAt(enemyId, spawns[i], false);
            }
        }
        _isSpawnEnemiesCoroutineRunning = false;
    }
    private void spawnWave()
    {
        if (_capsule)
        {
            _capsule.SetActive(true);
        }
        StartCoroutine(spawnEnemies(_currentWave));
    }
    private void onEnemyDeath()
    {
        _currentEnemyCount--;
    }
    void spawnEnemyAt(EnemyIds enemyId, Vector3 spawnPosition, bool spawnElite)
    {
        // A null here counts as a failed spawn and changes no other counter.
        GameObject enemy = EnemyConfig.getFromPool(enemyId);
        if (enemy == null)
        {
            _failedSpawnCount++;
            return;
        }
        enemy.transform.position = spawnPosition;

        enemy.GetComponent<HealthHandler>().addOnDeathCallback(onEnemyDeath);
        enemy.GetComponent<AIHandler>().spawnEffect = PoolIds.POOLED_UNNASSIGNED;
        // Set, not multiplied, so a pooled enemy's modifier does not compound across reuse; set
        // before the elite handler multiplies its own factor onto it.
        enemy.GetComponent<AttackHandler>().dmgModifier = damageMultiplier;

        if (spawnElite)
        {
            // Adds the elite components; a BossBehaviour is added only if elite actions are given.
            // That behaviour gets a new config holding one action container chosen at random.
            enemy.AddComponent<EliteEnemyHandler>();
            if (eliteActions != null && eliteActions.Count > 0)
            {
                BossBehaviour bossBehaviour = enemy.AddComponent<BossBehaviour>();
                int i = Random.Range(0, eliteActions.Count);
                bossBehaviour.BossFightConfig = (BossFightConfig)ScriptableObject.CreateInstance(typeof(BossFightConfig));
                bossBehaviour.BossFightConfig.ActionContainers.Add(eliteActions[i]);
            }
        }
        if (disableCollectibles)
        {
            CollectibleSource[] collectibleSources = enemy.GetComponents<CollectibleSource>();
            for (int i = 0; i < collectibleSources.Length; i++)
            {
                collectibleSources[i].dropChance = 0;
            }
        }

        HealthHandler health = enemy.GetComponent<HealthHandler>();
        // Scales from the initial value, so reuse does not compound. For example, 100 × 1.5 gives
        // 150; the int cast truncates fractions.
        health.setMaxHealth((int)(health.getInitialHealth() * healthMultiplier));

        // assign target (to override TargetChaseHandler.findTargetDelay)
        StartCoroutine(setTarget(enemy));

        GameData.Instance.IncreaseEnemySpawnCount();

        _spawnedEnemyCount++;
        _currentEnemyCount++;
    }
    /// <summary>
    /// After 0.1 s, sets the player as target and enables chasing every 0.1 s for two seconds,
    /// about 20 tries. It does nothing on tries where no TargetChaseHandler is present.
    /// </summary>
    private IEnumerator setTarget(GameObject enemy)
    {
        yield return new WaitForSeconds(0.1f);
        float endTime = Time.time + 2.0f;
        while (Time.time < endTime)
        {
            TargetChaseHandler chase = enemy.GetComponent<TargetChaseHandler>();
            if (chase)
            {
                chase.setTarget(LevelController.Instance.player);
                chase.enabled = true;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }
    /// <summary>
    /// Weighted draw: with weights 1 and 3 the total is 4, a lottery of up to 1 picks the first
    /// (25%), and anything above picks the second. An empty table returns ENEMY_NONE.
    /// </summary>
    private EnemyIds getRandomEnemyFromSpawnTable()
    {
        float totalWeight = 0.0f;
        for (int i = 0; i < enemiesSpawnTable.Count; i++)
        {
            totalWeight += enemiesSpawnTable[i].weight;
        }
        float lotteryNumber = totalWeight * UnityEngine.Random.value;
        float weightLow = 0.0f;
        for (int i = 0; i < enemiesSpawnTable.Count; i++)
        {
            weightLow += enemiesSpawnTable[i].weight;
            if (lotteryNumber <= weightLow)
            {
                return enemiesSpawnTable[i].enemyId;
            }
        }
        return EnemyIds.ENEMY_NONE;
    }
    IEnumerator startSpawnerCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        startSpawner();
    }

    public void initialize()
    {
        initializePool();
        initializeCapsule();
        reset();
    }
    /// <summary>
    /// Also resets the collider radius used for spacing to a fixed 1.1, and sets the next wave as
    /// due at once.
    /// </summary>
    public void reset()
    {
        _nextWaveTime = Time.time;
        _currentWave = 0;
        _currentEnemyCount = 0;
        _spawnedEnemyCount = 0;
        _failedSpawnCount = 0;
        _active = false;
        _isSpawnEnemiesCoroutineRunning = false;
        _enemyMaxColliderRadius = 1.1f;
    }
    public void startSpawner()
    {
        _active = true;
    }
    /// <summary>
    /// Activation happens after the delay through a coroutine on this object.
    /// </summary>
    public void startSpawner(float delay)
    {
        StartCoroutine(startSpawnerCoroutine(delay));
    }
    public void stopSpawner()
    {
        _active = false;
    }
    public bool isActive()
    {
        return _active;
    }
    public float getSpawnerProgress()
    {
        // Returns 0 for endless waves. Example: 3 waves of 3 enemies with 5 spawned and 1 failed
        // gives 6/9, about 0.67.
        return numberOfWaves > 0 ? (float)(_spawnedEnemyCount + _failedSpawnCount) / (numberOfWaves * numberOfEnemiesPerWave) : 0.0f;
    }
    public float getKillEnemyProgress()
    {
        // Same base as getSpawnerProgress minus live enemies: in that example with 2 alive, it
        // gives 4/9.
        return numberOfWaves > 0 ? (float)((_spawnedEnemyCount + _failedSpawnCount) - (_currentEnemyCount)) / (numberOfWaves * numberOfEnemiesPerWave) : 0.0f;
    }
}
