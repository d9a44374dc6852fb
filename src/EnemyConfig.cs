/*
 * Holds per-enemy tuning (spawn weight, planet, level locks, XP, hologram prefab) and static
 * helpers that decide which enemies may appear. getEnemySpecsList filters the full spec list by
 * planet and level and keeps the result in one shared static list, cached against the last planet
 * and level asked for; the random, array and id lookups all build on it. getFromPool records an
 * enemy's scale and box collider shape the first time that id is fetched and restores them on
 * every later fetch. initialize clears the pools and empties the cached list.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class EnemySpecs : IListItem<EnemyIds> {
    [Tooltip("This value on its own doesn't tell how many enemies of this type are spawned." +
        " All the weight values of the enemies encountered are summed and enemies are spawned based on weight/summed value.")]
    public float weight;
	public PlanetIds planet;
	public int xp;
	public AnimationCurve   expCurve;
	public EnemyType type;
	public int levelLock;
	public string description;
	public Sprite icon;
	public GameObject HologramIndicatorPrefab;
	public bool spawnInSpaceBase;
	public int spaceBaseLevelLock;
	[HideInInspector]
	public bool initialized;
	[HideInInspector]
	public Vector3 initialScale;
	[HideInInspector]
	public Vector3 initialColliderSize;
	[HideInInspector]
	public Vector3 initialColliderCenter;
}

public class EnemyConfig : ListConfig<EnemySpecs, EnemyIds> {

	/// <summary>
	/// Callers receive this same list object, so its contents change when a later call with a
	/// different planet or level refills it.
	/// </summary>
	private static List<EnemySpecs> _enemySpecsList = new List<EnemySpecs>();
	private static PlanetIds _cachedPlanetId;
	private static int _cachedPlanetLevel;

	public static void initialize() {
		EnemyConfig.clearPools();	
		_enemySpecsList.Clear();
	}
	
	public static List<EnemySpecs> getEnemySpecsList(PlanetIds planet, int planetLevel = -1) {
		// The cache is only trusted when non-empty, so a planet and level that match no enemies
		// are filtered again on every call.
		if (_enemySpecsList.Count > 0 && _cachedPlanetId == planet && _cachedPlanetLevel == planetLevel) {
			return _enemySpecsList;
		}

		_cachedPlanetId = planet;
		_cachedPlanetLevel = planetLevel;

		_enemySpecsList.Clear();

		int playerLevel = GameData.Instance.getPlayerLevel();

		foreach (EnemySpecs item in getSpecsList()) {
			// With planetLevel -1 every enemy of the planet passes; with planetLevel 3 an enemy
			// whose levelLock is 4 is skipped. The space base also admits any enemy flagged
			// spawnInSpaceBase once the player level reaches its spaceBaseLevelLock.
			if((item.planet == planet && (planetLevel < 0 || item.levelLock <= planetLevel))
				|| (planet == PlanetIds.PLANET_BASE && item.spawnInSpaceBase && playerLevel >= item.spaceBaseLevelLock)) {
				_enemySpecsList.Add(item);
			}
		}

		if (planet == PlanetIds.PLANET_BASE) {
			// The space base keeps at most five entries, dropping random ones; the trimmed set is
			// cached, so repeated calls return the same subset until the planet or level changes.
			while (_enemySpecsList.Count > 5) {
				_enemySpecsList.RemoveAt(Utils.random(_enemySpecsList.Count));
			}
		}

		return _enemySpecsList;
	}

	/// <summary>
	/// Hides the base getFromPool so every fetch also passes through the scale and collider
	/// bookkeeping below.
	/// </summary>
	public static new GameObject getFromPool(EnemyIds id) {
		GameObject enemyInstance = ListConfig<EnemySpecs, EnemyIds>.getFromPool(id);

		if(enemyInstance != null) {
			EnemySpecs specs = getSpecs(id);

			// The first fetch of an id stores the prefab's values on its specs; later fetches
			// write them back, undoing any scale or collider changes left from a previous use of
			// the pooled object.
			if(!specs.initialized) {
				specs.initialized = true;

				specs.initialScale = enemyInstance.transform.localScale;

				BoxCollider collider = enemyInstance.GetComponent<BoxCollider>();

				if(collider) {
					specs.initialColliderSize = collider.size;
					specs.initialColliderCenter = collider.center;
				}
			}
			else {
				enemyInstance.transform.localScale = specs.initialScale;

				BoxCollider collider = enemyInstance.GetComponent<BoxCollider>();

				if(collider) {
					collider.size = specs.initialColliderSize;
					collider.center = specs.initialColliderCenter;
				}
			}
		}

		return enemyInstance;
	}

	public static  EnemySpecs getRandomOfType(PlanetIds planet, EnemyType type) {
		List<EnemySpecs> list = new List<EnemySpecs>();

		// Uses the default level -1, so level locks are ignored, and this call also replaces the
		// shared cached list.
		foreach (EnemySpecs specs in getEnemySpecsList(planet)) {
			if (specs.type == type) {
				list.Add(specs);
			}
		}

		// Integer Random.Range excludes its upper bound, giving indices 0 to Count-1; at least one
		// enemy of the type must exist, because indexing an empty list throws.
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	public static EnemySpecs[] getEnemiesOnPlanet(PlanetIds planet, int level) {
		return getEnemySpecsList(planet, level).ToArray();
	}

	public static EnemyIds[] getEnemyIdsOnPlanet(PlanetIds planet, int level) {
		List<EnemyIds> list = new List<EnemyIds>();
	
		foreach(EnemySpecs specs in getEnemySpecsList(planet, level)) {
			list.Add(specs.id);
		}

		return list.ToArray();
	}

	public static GameObject GetHologramForSystem(int systemIndex) 
	{
		var config = GameData.Instance.getBossFightConfigForSystem(systemIndex);
		var hasAnUltraBoss = GameData.Instance.GalaxyConfigPrefab.HasSystemAUltraBoss(systemIndex);
		// An ultra boss in the system takes precedence over the enemy type in the system's boss
		// fight config.
		if (hasAnUltraBoss)
		{
			return getSpecs(EnemyIds.ENEMY_ULTRA_BOSS).HologramIndicatorPrefab;
		}
		else
		{
			return getSpecs(config.EnemyType).HologramIndicatorPrefab;
		}
	}
}
