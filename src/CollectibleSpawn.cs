using UnityEngine;

public class CollectibleSpawn : MonoBehaviour {
    public int minSpawnCount;
    public int maxSpawnCount;
    public float minDistance;
    public float maxDistance;

	void Start () {
	
	}

    public void spawnCollectibles(Transform container, Vector3 center)
    {
        // The int Range has an exclusive upper bound, so +1 makes maxSpawnCount possible. A count
        // of 0 spawns nothing.
        int spawnCount = Random.Range(minSpawnCount, maxSpawnCount + 1);
        if (spawnCount <= 0)
            return;
        // This is integer division: 7 collectibles give 51 degrees, not 51.43, so a small gap is
        // left at the end of the circle.
        float theta = 360 / spawnCount;
        // A random rotation of the whole pattern, within one section, keeps the layouts from
        // lining up the same way.
        float angleOffset = Random.value * theta;

        for (int i = 0; i < spawnCount; i++)
        {
            // We want to make sure spawned collectibles are not too close to each other.
            // Therefore we divide a circle around deco piece into spawn amount sections and spawn each collectible in a different section.
            // We can can easily get the spawn position by calculating the offset with right section angle and distance.
            Vector3 spawnOffset = Quaternion.AngleAxis(theta * i + angleOffset, Vector3.up) * Vector3.forward * Random.Range(minDistance, maxDistance);
            Vector3 spawnPos = center + spawnOffset;
            // This clones its own GameObject, clone script included, at each position.
            GameObject collectible = Instantiate<GameObject>(this.gameObject, spawnPos, transform.rotation);
            collectible.transform.SetParent(container, true);               
        }
    }
}
