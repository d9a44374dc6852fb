using System;
using UnityEngine;

/// <summary>
/// Base of every entry kept in a ListConfig: the entry's id, its display name and, for entries that
/// are pooled, the prefab under Resources and how many copies the pool holds.
/// </summary>
[Serializable]
public class IListItem<TId> {
	public string	name;
	public TId		id;

	[Tooltip("Prefab path under Resources; empty for entries without pooled objects")]
	public string	resourcePath;
	[Tooltip("Copies made by createPools and added by each AddNewElementsToPool")]
	public int		poolSize;
	[Tooltip("Copies that callers ask for when they fill a pool on demand")]
	public int		initialPoolSize;
}
