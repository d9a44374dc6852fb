/*
 * Declares pool entries keyed by PoolIds; the entry type adds no fields.
 */
using UnityEngine;
using System;

[Serializable]
public class PoolSpecs : IListItem<PoolIds> {
}

public class PoolConfig : ListConfig<PoolSpecs, PoolIds> {}
