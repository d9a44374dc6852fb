/// <summary>
/// Shorthands over the ListConfig API for enemies, so an id or specs can be asked directly, e.g.
/// enemyId.getSpecs() or specs.PoolExists().
/// </summary>
public static class ListConfigExtensions {
	public static EnemySpecs getSpecs(this EnemyIds id) {
		return ListConfig<EnemySpecs, EnemyIds>.getSpecs(id);
	}

	public static bool PoolExists(this EnemySpecs specs) {
		return ListConfig<EnemySpecs, EnemyIds>.PoolExists(specs);
	}

	public static void AddNewElementsToPool(this EnemySpecs specs) {
		ListConfig<EnemySpecs, EnemyIds>.AddNewElementsToPool(specs);
	}
}
