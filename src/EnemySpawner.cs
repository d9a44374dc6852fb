/*
 * Spawns enemy waves around its own position or around the player, keeping the number alive under
 * a limit. Start picks small and large enemy specs for the session planet and level and measures
 * the widest pooled collider. It also turns level-indexed curves into per-wave counts, a group
 * size, a limit and an interval. While active, Update fires a wave each interval as long as waves
 * remain, and can add an elite afterwards. spawnEnemies finds terrain points by sphere casts and
 * spreads clusters of pooled enemies there through staggered coroutines, while LateUpdate drops
 * deactivated enemies from the tracked list whose counters feed getProgress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemySpawner : MonoBehaviour
{
	public float spawnDistance = 5f;
	public float spawnRadius = 1f;
	public bool spawnTierTwoSmallEnemies = true;
	public bool spawnTierTwoLargeEnemies = true;
	[Tooltip("-1 for Infinity waves")]
	public int numberOfWaves = -1;
	[Tooltip("Maximum number of enemies spawned at once")]
	public AnimationCurve enemiesLimitCurve;
	[Tooltip("Number of small enemies spawned in one wave")]
	public AnimationCurve smallEnemiesPerWaveCurve;
	[Tooltip("Number of large enemies spawned in one wave")]
	public AnimationCurve largeEnemiesPerWaveCurve;
	[Tooltip("Number of small enemies spawned close to the large one")]
	public AnimationCurve smallEnemiesPerGroupCurve;
	[Tooltip("Time interval between waves")]
	public AnimationCurve waveIntervalCurve;
	[Tooltip("Currently scaling works only when showSkullIcon is on")]
	public float enemyScale = 1f;
	/// <summary>
	/// Distance from the spawner at which spawnEliteEnemy probes for terrain.
	/// </summary>
	public float spawnEliteDistance = .5f;
	/// <summary>
	/// Factor applied to each spawned enemy's max health in initializeEnemy.
	/// </summary>
	public float healthMultiplier = 1f;
	public bool spawnAroundPlayer = false;
	public bool showSkullIcon = false;
	[Tooltip("Enabling, will force spawned enemies to return to objective location if they are too far away from it")]
	public bool defendArea = false;
	public bool spawnElite = false;
	
	/// <summary>
	/// Spawning runs only while true; set through setActive and false until then.
	/// </summary>
	private bool _active;
	private int _enemiesLimit;
	private int _smallEnemiesPerGroup;
	private int _smallEnemiesPerWave;
	private int _largeEnemiesPerWave;
	private float _waveInterval;
	private float _lastWaveStamp;
	private int _terrainLayer;
	private GameObject _player;
	private List<EnemySpecs> _smallEnemiesList;
	private List<EnemySpecs> _largeEnemiesList;
	protected List<GameObject> _spawnedEnemies;
	/// <summary>
	/// _currentEnemiesCount counts tracked enemies still active, _spawnedEnemiesCount every spawn
	/// since reset, _failedSpawnCount spawns that got no spec or no pooled object, and
	/// _extraSpawnCount elite spawns outside the wave plan.
	/// </summary>
	protected int _currentEnemiesCount;
	protected int _spawnedEnemiesCount;
	protected int _failedSpawnCount;
	private int _extraSpawnCount;
	private int _currentWaveNumber;
	private float _nextDebugLogTime;
	/// <summary>
	/// Widest x or z bounds size among pooled enemy types, at least 1, added to the sphere-cast
	/// radius so spawn points leave room for any enemy.
	/// </summary>
	private float _largestColliderRadius;

	public void logSpawnerSettings(int level)
	{
	}

	protected virtual void Start()
	{
		_terrainLayer = LayerMask.NameToLayer("TerrainPlane");
		if (spawnTierTwoSmallEnemies) 
		{
			_smallEnemiesList = getSpecsOfType(new EnemyType[]{EnemyType.ENEMY_TYPE_INFANTRY, EnemyType.ENEMY_TYPE_SCOUT});
		} 
		else 
		{
			_smallEnemiesList = getSpecsOfType(new EnemyType[]{EnemyType.ENEMY_TYPE_INFANTRY});
		}
		if (spawnTierTwoLargeEnemies) 
		{
			_largeEnemiesList = getSpecsOfType(new EnemyType[]{EnemyType.ENEMY_TYPE_TANK, EnemyType.ENEMY_TYPE_ELITE});
		} 
		else 
		{
			_largeEnemiesList = getSpecsOfType(new EnemyType[]{EnemyType.ENEMY_TYPE_TANK});
		}
		_largestColliderRadius = 1f;
		// One index walks both lists: the first indices are small specs, the rest large. Each
		// pooled instance is briefly activated so its collider reports real bounds, then
		// deactivated again.
		for (int i = 0; i < _smallEnemiesList.Count + _largeEnemiesList.Count; ++i)
		{
			EnemyIds enemyId = (i < _smallEnemiesList.Count) ? _smallEnemiesList[i].id : _largeEnemiesList[i - _smallEnemiesList.Count].id;
			GameObject enemy = EnemyConfig.getFromPool(enemyId);
			if (enemy != null) 
			{
				Collider collider = enemy.GetComponent<Collider>();
				collider.gameObject.SetActive(true);
				_largestColliderRadius = Mathf.Max(_largestColliderRadius, collider.bounds.size.x);
				_largestColliderRadius = Mathf.Max(_largestColliderRadius, collider.bounds.size.z);
				collider.gameObject.SetActive(false);
			}
		}
		// A curve with fewer than two keys is treated as unset and replaced by the shared default
		// from GameData.
		if (enemiesLimitCurve.length < 2) 
		{
			enemiesLimitCurve = GameData.Instance.enemiesLimitCurve;
		}
		if (smallEnemiesPerGroupCurve.length < 2) 
		{
			smallEnemiesPerGroupCurve = GameData.Instance.smallEnemiesPerGroupCurve;
		}
		if (smallEnemiesPerWaveCurve.length < 2) 
		{
			smallEnemiesPerWaveCurve = GameData.Instance.smallEnemiesPerWaveCurve;
		}
		if (largeEnemiesPerWaveCurve.length < 2) 
		{
			largeEnemiesPerWaveCurve = GameData.Instance.largeEnemiesPerWaveCurve;
		}
		if (waveIntervalCurve.length < 2) 
		{
			waveIntervalCurve = GameData.Instance.waveIntervalCurve;
		}
		int level = GameData.Instance.getSessionLevel();
		_enemiesLimit = (int) enemiesLimitCurve.Evaluate((float) level);
		_smallEnemiesPerGroup = (int) smallEnemiesPerGroupCurve.Evaluate((float) level);
		_smallEnemiesPerWave = (_smallEnemiesList.Count > 0)
			? (int) smallEnemiesPerWaveCurve.Evaluate((float) level) : 0;
		_largeEnemiesPerWave = (int) largeEnemiesPerWaveCurve.Evaluate((float) level);
		// With no large enemy types the large quota moves to the small one, e.g. 4 small and 2
		// large become 6 small and 0 large.
		if (_largeEnemiesList.Count == 0) 
		{
			_smallEnemiesPerWave += _largeEnemiesPerWave;
			_largeEnemiesPerWave = 0;
		}
		// Clamps a wave to the limit by trimming large enemies first: limit 8 with 6 small and 4
		// large gives 2 large; with 10 small, small becomes 8 and large 0.
		if (_smallEnemiesPerWave + _largeEnemiesPerWave > _enemiesLimit) 
		{
			_largeEnemiesPerWave = _enemiesLimit - _smallEnemiesPerWave;
			if (_smallEnemiesPerWave > _enemiesLimit) 
			{
				_smallEnemiesPerWave = _enemiesLimit;
				_largeEnemiesPerWave = 0;
			}
		}
		// The interval is truncated to whole seconds.
		_waveInterval = (int) waveIntervalCurve.Evaluate((float) level);
		reset();
	}
	
	private void Update()
	{
		if (_player == null) 
		{
			_player = LevelController.Instance.player;
		}
		if (_active) 
		{
			// A negative wave count means waves never end, and the wave counter then stays at 0.
			if (numberOfWaves < 0 || _currentWaveNumber < numberOfWaves) 
			{
				if (Time.time - _lastWaveStamp > _waveInterval) 
				{
					// A wave fires only if all of it fits under the limit; otherwise the stamp is
					// left alone so the check repeats every frame.
					if (_currentEnemiesCount + _smallEnemiesPerWave + _largeEnemiesPerWave <= _enemiesLimit) 
					{
						_lastWaveStamp = Time.time;
						spawnEnemies(_smallEnemiesPerWave, _largeEnemiesPerWave);
						if (numberOfWaves >= 0) 
						{
							_currentWaveNumber ++;
						}
					} 
					else if (Time.time > _nextDebugLogTime) 
					{
						_nextDebugLogTime = Time.time + 10;
					}
				}
			}
			if (spawnElite) 
			{
				// The elite waits until every planned wave has fired, or comes at once with
				// endless waves, and is retried each frame until spawnEliteEnemy succeeds.
				if (numberOfWaves < 0 || _currentWaveNumber >= numberOfWaves) 
				{
					if (spawnEliteEnemy(transform.position, spawnEliteDistance)) 
					{
						spawnElite = false;
					}
				}
			}
		}
	}

	private void LateUpdate()
	{
		updateSpawnedEnemiesList();
	}

	public void setActive(bool active)
	{
		_active = active;
	}
	
	public bool isActive()
	{
		return _active;
	}
	
	public void reset()
	{
		_currentWaveNumber = 0;
		// Back-dating the stamp by one interval makes the first wave due on the next active
		// Update.
		_lastWaveStamp = Time.time - _waveInterval;
		_spawnedEnemies = new List<GameObject>();
		_currentEnemiesCount = 0;
		_spawnedEnemiesCount = 0;
		_failedSpawnCount = 0;
		_extraSpawnCount = 0;
	}
	
	public void pauseSpawner(float pauseTime)
	{
		if (pauseTime < 0) 
		{
			return;
		}
		// Makes the next wave due pauseTime seconds from now, e.g. interval 10 and pause 3 set the
		// stamp 7 seconds back.
		_lastWaveStamp = Time.time - _waveInterval + pauseTime;
	}
	
	public float getProgress()
	{
		// Reports complete once a finite wave count is used up and no tracked enemy remains.
		if (numberOfWaves > 0 && _currentWaveNumber >= numberOfWaves && _currentEnemiesCount == 0) 
		{
			return 1f;
		}
		// Planned enemies are per-wave count times waves, less failures, plus elites; e.g. 5 per
		// wave, 3 waves, 1 failure and 1 elite give 15, and 12 spawned with 3 alive gives 0.6.
		// With endless waves the product is negative, so the result is usually 0.
		int totalEnemies = (_smallEnemiesPerWave + _largeEnemiesPerWave) * numberOfWaves - _failedSpawnCount + _extraSpawnCount;
		if (totalEnemies > 0)
		{
			return (float) (_spawnedEnemiesCount - _currentEnemiesCount) / (float) totalEnemies;
		}
		return 0f;
	}
	
	public bool areAllEnemiesKilled()
	{
		return getProgress() >= 1f;
	}
	
	/// <summary>
	/// Picks a random terrain point around origin and a weighted random type from both lists, then
	/// makes the pooled enemy elite by adding EliteEnemyHandler; returns false without spawning
	/// when any step finds nothing.
	/// </summary>
	private bool spawnEliteEnemy(Vector3 origin, float distance)
	{ 
		List<Vector3> availbleSpawns = getSpawns(origin, distance, _largestColliderRadius);

        if (availbleSpawns.Count == 0)
		    return false;
		
		List<EnemySpecs> enemeyList = new List<EnemySpecs>(_smallEnemiesList);
		enemeyList.AddRange(_largeEnemiesList);
		EnemySpecs enemySpecs = getRandomWeightedEnemyFromList(enemeyList);
		if (enemySpecs == null) 
		{	
			return false;
		}
		
		GameObject enemy = EnemyConfig.getFromPool(enemySpecs.id);
		if (enemy == null)
		{
			return false;
		}
		
		initializeEnemy(enemy, availbleSpawns[ Random.Range(0, availbleSpawns.Count) ]);
		// Counted as extra so getProgress expects one more kill than the waves planned.
		_extraSpawnCount ++;

		enemy.AddComponent<EliteEnemyHandler>();

		return true;
	}
	
	private void updateSpawnedEnemiesList()
	{
		// Stepping i back after RemoveAt keeps the element that slid into slot i from being
		// skipped.
		for (int i = 0; i < _spawnedEnemies.Count; ++i)
		{
			if (!_spawnedEnemies[i].activeSelf)
			{
				_spawnedEnemies.RemoveAt(i);
				_currentEnemiesCount --;
				i --;
			}
		}
	}
	
	private List<EnemySpecs> getSpecsOfType(EnemyType[] types)
	{
		// Keeps the specs for the session planet and level whose type is in types, in the order
		// EnemyConfig returns them.
		EnemySpecs[] enemies = EnemyConfig.getEnemiesOnPlanet(GameData.Instance.getSessionPlanet(), GameData.Instance.getSessionLevel());
		List<EnemySpecs> specsList = new List<EnemySpecs>();
		for (int i = 0; i < enemies.Length; ++i)
		{
			for (int j = 0; j < types.Length; ++j) 
			{
				if (enemies[i].type == types[j])
				{
					specsList.Add(enemies[i]);
				}
			}
		}
		return specsList;
	}
	
	private List<Vector3> getSpawns(Vector3 origin, float distance, float radius)
	{
		List<Vector3> spawnPositions = new List<Vector3>();
		// Probes 36 directions, one every 10 degrees, on a ring of the given distance. A sphere of
		// the given radius is cast down from 10 units above each point, and the hit is kept only
		// when the first collider struck is on the TerrainPlane layer, so blocked spots are
		// skipped.
		for (float angle = 0 ; angle < 360; angle += 10)
		{
			Vector3 castOrigin = origin + (Quaternion.AngleAxis(angle, Vector3.up)* Vector3.forward) * distance + Vector3.up * 10;
			RaycastHit hit;
			if (Physics.SphereCast(castOrigin, radius, Vector3.down, out hit)) 
			{
				if (hit.collider.gameObject.layer == _terrainLayer)
				{
					spawnPositions.Add(hit.point);
					Debug.DrawRay(hit.point, Vector3.up * 10, Color.red, 1f);
				}
			}
		}
		return spawnPositions;
	}
	
	protected EnemySpecs getRandomWeightedEnemyFromList(List<EnemySpecs> enemiesList)
	{	
		float weightSum = 0f;
		for(int i = 0; i < enemiesList.Count; i ++) 
		{
			weightSum += enemiesList[i].weight;
		}
		// Roulette selection: a point in the weight total falls in one spec's span, e.g. weights 1
		// and 3 give the second spec a 3 in 4 chance. An empty list returns null.
		float random = weightSum * Random.value;
		float runningWeight = 0f;
		for(int i = 0; i < enemiesList.Count; i ++) 
		{
			runningWeight += enemiesList[i].weight;
			if(random <= runningWeight) 
			{
				return enemiesList[i];
			}
		}
		return null;
	}
	
	protected void initializeEnemy(GameObject enemy, Vector3 spawnPosition)
	{
		// Positions the pooled enemy, tracks it for the limit and progress counts, adds the
		// optional behaviours, and scales its max health by healthMultiplier.
		GameData.Instance.IncreaseEnemySpawnCount();
		enemy.transform.position = spawnPosition;
		_spawnedEnemies.Add(enemy);
		_currentEnemiesCount ++;
		_spawnedEnemiesCount ++;
		if (spawnAroundPlayer) 
		{
			enemy.AddComponent<SpawnedEnemyHandler>();
		}
		if (showSkullIcon) 
		{
			enemy.AddComponent<SwarmEnemyHandler>();
			enemy.GetComponent<SwarmEnemyHandler>().setSizeGrowth(enemyScale);
		}
		if (defendArea)
		{
			TargetChaseHandler chaseHandler = enemy.GetComponent<TargetChaseHandler>();
			if (chaseHandler) 
			{
				chaseHandler.setDefendObject(gameObject);
			}
		}
		HealthHandler healthHandler = enemy.GetComponent<HealthHandler>();
		healthHandler.setMaxHealth((int) (healthHandler.getMaxHealth() * healthMultiplier));
	}

	protected virtual IEnumerator spawnEnemyAt(EnemyIds enemyId, Vector3 spawnPosition, float delay)
	{	
		// The pool is asked only after the delay, so a miss at that point counts as a failed
		// spawn.
		yield return new WaitForSeconds(delay);
		GameObject enemy = EnemyConfig.getFromPool(enemyId);
		if (enemy != null) 
		{
			initializeEnemy(enemy, spawnPosition);
		} 
		else 
		{
			_failedSpawnCount ++;
		}
	}
	
	protected virtual void spawnEnemiesAt(Vector3 origin, List<EnemySpecs> enemiesList, int enemyCount)
	{
		for (int i = 0; i < enemyCount; ++i) 
		{
			// Spreads enemyCount points evenly on a circle of spawnRadius, e.g. 4 enemies at 0,
			// 90, 180 and 270 degrees, each delayed 0.25 s more than the previous one.
			Vector3 spawnPosition = origin + (Quaternion.AngleAxis(i * (360f/ enemyCount), Vector3.up) * Vector3.forward) * spawnRadius;
			EnemySpecs specs = getRandomWeightedEnemyFromList(enemiesList);
			if (specs != null) 
			{
				StartCoroutine(spawnEnemyAt(specs.id, spawnPosition, i * .25f));
			} 
			else 
			{	
				_failedSpawnCount ++;
			}
		}
	}
	
	private void spawnEnemies(int smallEnemiesCount, int largeEnemiesCount)
	{
		Vector3 castOrigin = gameObject.transform.position;
		if (spawnAroundPlayer) 
		{
			if (_player == null) 
			{
				return;
			}
			castOrigin = _player.transform.position;
		}
		// Candidate cluster sites on a ring spawnDistance away, with the probe widened by
		// spawnRadius so a whole cluster fits.
		List<Vector3> availableSpawns = getSpawns(castOrigin, spawnDistance, spawnRadius + _largestColliderRadius);
		// Each pass uses up one site: it places one large enemy there if any are owed, then a
		// small group beside it, until sites or counts run out.
		while(availableSpawns.Count > 0 && (smallEnemiesCount > 0 || largeEnemiesCount > 0))
		{
			int index = Random.Range(0, availableSpawns.Count);
			Vector3 clusterOrigin = availableSpawns[index];
			if (largeEnemiesCount > 0) 
			{
				// Only tracked enemies count here, so ones still waiting in spawn coroutines are
				// not included; at the limit, the remaining large enemies of this wave are
				// dropped.
				if (_currentEnemiesCount < _enemiesLimit) 
				{	
					spawnEnemiesAt(availableSpawns[index], _largeEnemiesList, 1);
					largeEnemiesCount --;
					// The small group goes at a terrain point 3 units from the large enemy; if
					// none is found, the site is dropped and no group is placed on this pass.
					List<Vector3> groupSpawns = getSpawns(availableSpawns[index], 3f, spawnRadius + _largestColliderRadius);
					if (groupSpawns.Count > 0) 
					{
						clusterOrigin = groupSpawns[Random.Range(0, groupSpawns.Count)];
					} 
					else 
					{
						availableSpawns.RemoveAt(index);
						continue;
					}
				} 
				else 
				{
					largeEnemiesCount = 0;
				}
			}
			if (smallEnemiesCount > 0) 
			{	
				// The whole remaining small count must fit under the limit, otherwise every
				// remaining small enemy of this wave is dropped.
				if (_currentEnemiesCount + smallEnemiesCount <= _enemiesLimit) 
				{
					// Group size is random from 1 to _smallEnemiesPerGroup, capped at what is
					// left; with _smallEnemiesPerGroup at 0 it is 1.
					int enemyCount = Random.Range(1, _smallEnemiesPerGroup + 1);
					enemyCount = Mathf.Min(enemyCount, smallEnemiesCount);
					spawnEnemiesAt(clusterOrigin, _smallEnemiesList, enemyCount);
					smallEnemiesCount -= enemyCount;
				} 
				else 
				{
					smallEnemiesCount = 0;
				}
			}
			availableSpawns.RemoveAt(index);
		}
	}
}
