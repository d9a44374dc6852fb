using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scene object holding the list of specs of one kind (sounds, weapons, pooled effects, ...),
/// reached through the static API. Each entry with a resourcePath can also have a pool of inactive
/// copies of its prefab, handed out by getFromPool and given back by deactivating them.
/// </summary>
public class ListConfig<TSpecs, TId> : MonoBehaviour where TSpecs : IListItem<TId> {
	protected static ListConfig<TSpecs, TId> instance;

	public TSpecs[] specs;

	/// <summary>
	/// Pooled copies per id. Created objects sit under the scene's "PoolContainer_" + id type name
	/// object (e.g. PoolContainer_PoolIds), so they go with the scene; createPools is run again when
	/// a level starts.
	/// </summary>
	protected Dictionary<TId, GameObject[]> pool = new Dictionary<TId, GameObject[]>();

	protected virtual void Awake() {
		// The first config of a kind serves every lookup and survives scene loads; a copy placed in
		// a later scene is left unused.
		if(instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	public static TSpecs getSpecs(TId id) {
		foreach(TSpecs item in instance.specs) {
			if(EqualityComparer<TId>.Default.Equals(item.id, id)) {
				return item;
			}
		}

		// An id without an entry gives null.
		return null;
	}

	public static TSpecs[] getSpecsList() {
		return instance.specs;
	}

	/// <summary>
	/// The id whose name is stringId (e.g. "WEAPON_PLAYER_FLAMER"); the default id when no entry
	/// matches.
	/// </summary>
	public static TId getIdByStringId(string stringId) {
		foreach(TSpecs item in instance.specs) {
			if(item.id.ToString() == stringId) {
				return item.id;
			}
		}

		return default(TId);
	}

	/// <summary>
	/// Builds a fresh pool of poolSize copies for each entry whose id is in ids, or for every entry
	/// when ids is null. Each chosen entry gets a pool, possibly empty, replacing an earlier one.
	/// </summary>
	public static void createPools(TId[] ids = null) {
		foreach(TSpecs item in instance.specs) {
			if(ids != null && Array.IndexOf(ids, item.id) < 0) {
				continue;
			}

			instance.pool[item.id] = new GameObject[0];
			addElements(item, item.poolSize);
		}
	}

	/// <summary>
	/// Destroys every pooled object of this kind and forgets the pools.
	/// </summary>
	public static void clearPools() {
		foreach(GameObject[] objects in instance.pool.Values) {
			foreach(GameObject obj in objects) {
				if(obj != null) {
					Destroy(obj);
				}
			}
		}

		instance.pool.Clear();
	}

	/// <summary>
	/// True when the entry has a pool with at least one object still alive.
	/// </summary>
	public static bool PoolExists(TSpecs specs) {
		GameObject[] objects;

		if(!instance.pool.TryGetValue(specs.id, out objects)) {
			return false;
		}

		foreach(GameObject obj in objects) {
			if(obj != null) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Adds specs.poolSize more copies to the entry's pool, creating the pool if needed; callers set
	/// poolSize (usually to initialPoolSize) first.
	/// </summary>
	public static void AddNewElementsToPool(TSpecs specs) {
		if(!instance.pool.ContainsKey(specs.id)) {
			instance.pool[specs.id] = new GameObject[0];
		}

		addElements(specs, specs.poolSize);
	}

	/// <summary>
	/// Activates and returns the first inactive pooled copy of id. Null when there is no pool or
	/// every copy is in use; the pool does not grow by itself.
	/// </summary>
	public static GameObject getFromPool(TId id) {
		GameObject[] objects;

		if(!instance.pool.TryGetValue(id, out objects)) {
			return null;
		}

		foreach(GameObject obj in objects) {
			// Copies destroyed with their scene are skipped.
			if(obj != null && !obj.activeSelf) {
				obj.SetActive(true);
				return obj;
			}
		}

		return null;
	}

	private static void addElements(TSpecs specs, int count) {
		// Entries without a prefab (e.g. melee weapons) have nothing to pool.
		if(count <= 0 || string.IsNullOrEmpty(specs.resourcePath)) {
			return;
		}

		GameObject prefab = Resources.Load<GameObject>(specs.resourcePath);

		if(prefab == null) {
			Debug.LogError("ListConfig: no prefab at " + specs.resourcePath + " for " + specs.id);
			return;
		}

		string containerName = "PoolContainer_" + typeof(TId).Name;
		GameObject container = GameObject.Find(containerName);
		if(container == null) {
			container = new GameObject(containerName);
		}

		List<GameObject> objects = new List<GameObject>(instance.pool[specs.id]);

		for(int i = 0; i < count; i++) {
			GameObject obj = Instantiate(prefab, container.transform);
			obj.SetActive(false);
			objects.Add(obj);
		}

		instance.pool[specs.id] = objects.ToArray();
	}
}
