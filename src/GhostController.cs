/*
 * Spawns, tracks and removes AI-driven copies of the player object, called ghosts, each labelled
 * with a string tag. A spawn request waits a delay and samples terrain points on a ring around an
 * origin. It then shows a warp effect, and one second later clones the player, swaps its input for
 * a GhostMovementHandler and gives it a weapon and armor tier from level-gated weighted random
 * picks. Spawned ghosts live in one shared list that the withdraw, kill, goal and lookup methods
 * scan by tag. The player reference is read in Start, so spawn calls before Start or without a
 * player do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GhostController : MonoBehaviour {

    /// <summary>
    /// Cached on first access through FindObjectOfType; stays null if no GhostController exists in
    /// the scene.
    /// </summary>
    private static GhostController _instance;
    public static GhostController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GhostController>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// A weapon enters the pick pool only when the ghost level is at least levelRequired, and
    /// weight is its share among the entries that qualify.
    /// </summary>
    [System.Serializable]
    public class GhostWeaponConfig
    {
        public WeaponIds weaponId;
        public int levelRequired;
        public float weight;
    }

    [System.Serializable]
    public class GhostSkillConfig
    {
        public SkillIds skillId;
        public int levelRequired;
        public float weight;
    }

    [System.Serializable]
    public class GhostArmorTierConfig
    {
        public int tier;
        public int levelRequired;
        public float weight;
    }

    /// <summary>
    /// Designer-set pools sampled by the pick methods below.
    /// </summary>
    public List<GhostWeaponConfig> weapons;
    public List<GhostSkillConfig> skills;
    public List<GhostArmorTierConfig> armorTiers;

    public GameObject warpEffect;

    private GameObject _player;
    /// <summary>
    /// Overwritten on every spawn, so it holds the weapon of the most recently spawned ghost.
    /// </summary>
    private WeaponSpecs ghostWeaponSpecs;
    
    /// <summary>
    /// A ghost is added only after its clone is fully set up, and removed only when destroyGhost
    /// runs.
    /// </summary>
    private List<GameObject> _spawnedGhostList = new List<GameObject>();

    void Start()
    {
        _player = LevelController.Instance.player;
    }

    /// <summary>
    /// Sphere-casts straight down at 24 points, 15 degrees apart, on a circle of radius distance
    /// around origin. Each cast starts 10 units up, and only hits whose first collider is on the
    /// TerrainPlane layer are kept.
    /// </summary>
    private List<Vector3> getSpawns(Vector3 origin, float distance, float spawnedObjectRadius)
    {
        int terrainLayer = LayerMask.NameToLayer("TerrainPlane");
        List<Vector3> availableSpawnPoints = new List<Vector3>();
        for (float i = 0; i < 360; i += 15)
        {
            // Rotating forward by i degrees about the up axis walks the ring; for example i = 90
            // with distance 7 gives origin + (7, 10, 0).
            Vector3 checkPosition = origin + Quaternion.AngleAxis(i, Vector3.up) * Vector3.forward * distance + Vector3.up * 10;
            RaycastHit hit;
            // Only the first collider struck counts, so a point where the sphere first meets a
            // prop or character is dropped.
            if (Physics.SphereCast(checkPosition, spawnedObjectRadius, Vector3.down, out hit))
            {
                if (hit.collider.gameObject.layer == terrainLayer)
                {
                    availableSpawnPoints.Add(hit.point);
                    Debug.DrawRay(hit.point, Vector3.up * 10, Color.red, 1f);
                }
            }
        }
        return availableSpawnPoints;
    }

    /// <summary>
    /// Builds cumulative thresholds from the qualifying weights: weights 2 and 3 give thresholds 2
    /// and 5. The first threshold not below the drawn value wins, so 3.1 picks the second weapon.
    /// </summary>
    private WeaponIds pickRandomWeapon(int ghostLevel)
    {
        List<WeaponIds> availableWeapons = new List<WeaponIds>();
        List<float> thresholds = new List<float>();
        float totalWeight = 0;
        for (int i = 0; i < weapons.Count; ++i)
        {
            if (ghostLevel >= weapons[i].levelRequired)
            {
                totalWeight += weapons[i].weight;
                thresholds.Add(totalWeight);
                availableWeapons.Add(weapons[i].weaponId);
            }
        }

        float pickedWeight = Utils.random(totalWeight);
        for (int i = 0; i < thresholds.Count; ++i)
        {
            if (pickedWeight <= thresholds[i])
            {
                return availableWeapons[i];
            }
        }

        // Reached when no weapon qualifies for the level or the drawn value exceeds every
        // threshold.
        return WeaponIds.WEAPON_PLAYER_DEFAULT;
    }

    /// <summary>
    /// Draws without replacement, using the same cumulative scheme as pickRandomWeapon. It returns
    /// fewer skills than requested when the qualifying pool runs out. If a draw exceeds every
    /// threshold nothing is picked, and the loop draws again.
    /// </summary>
    public List<SkillIds> pickRandomSkills(int ghostLevel, int numberOfSkillsToPick)
    {
        List<SkillIds> pickedSkills = new List<SkillIds>();
        List<SkillIds> availableSkills = new List<SkillIds>();
        List<float> thresholds = new List<float>();
        float totalWeight = 0;
        for (int i = 0; i < skills.Count; ++i)
        {
            if (ghostLevel >= skills[i].levelRequired)
            {
                totalWeight += skills[i].weight;
                thresholds.Add(totalWeight);
                availableSkills.Add(skills[i].skillId);
            }
        }

        while (pickedSkills.Count < numberOfSkillsToPick && availableSkills.Count > 0)
        {
            float pickedWeight = Utils.random(totalWeight);
            for (int i = 0; i < thresholds.Count; ++i)
            {
                if (pickedWeight <= thresholds[i])
                {
                    pickedSkills.Add(availableSkills[i]);
                    // The gap between neighbouring thresholds is the picked entry's own weight.
                    float thresholdDifference = i > 0 ? thresholds[i] - thresholds[i - 1] : thresholds[i];

                    availableSkills.RemoveAt(i);
                    thresholds.RemoveAt(i);
                    // Shifts later thresholds down so they stay cumulative: weights 1, 2, 3 give
                    // thresholds 1, 3, 6, and removing the middle entry leaves 1, 4.
                    for (int j = i; j < availableSkills.Count; ++j)
                    {
                        thresholds[j] -= thresholdDifference;
                    }
                    // Total becomes 0 once the pool is empty, and the loop then ends on its Count
                    // check.
                    totalWeight = thresholds.Count > 0 ? thresholds[thresholds.Count - 1] : 0;
                    break;
                }
            }
        }

        return pickedSkills;
    }

    /// <summary>
    /// Same weighted pick over armor tiers; returns tier 0 when nothing qualifies or the draw
    /// exceeds every threshold.
    /// </summary>
    private int pickRandomArmorTier(int ghostLevel)
    {
        List<int> availableTiers = new List<int>();
        List<float> thresholds = new List<float>();
        float totalWeight = 0;
        for (int i = 0; i < armorTiers.Count; ++i)
        {
            if (ghostLevel >= armorTiers[i].levelRequired)
            {
                totalWeight += armorTiers[i].weight;
                thresholds.Add(totalWeight);
                availableTiers.Add(armorTiers[i].tier);
            }
        }

        float pickedWeight = Utils.random(totalWeight);
        for (int i = 0; i < thresholds.Count; ++i)
        {
            if (pickedWeight <= thresholds[i])
            {
                return availableTiers[i];
            }
        }

        return 0;
    }

    /// <summary>
    /// Everything after the wait runs in one frame without yielding.
    /// </summary>
    private IEnumerator spawnGhostAtCoroutine(string ghostTag, Vector3 spawnPosition, float spawnDelay, string ghostName, int ghostLevel)
    {
        yield return new WaitForSeconds(spawnDelay);

        // The global armor tier is swapped to the picked tier while the clone is set up and
        // restored afterwards, so anything reading it during that window sees the ghost's tier and
        // the player keeps its own.
        int playerArmourTier = GameData.Instance.playerArmourTier;
        GameData.Instance.playerArmourTier = pickRandomArmorTier(ghostLevel);

        ghostWeaponSpecs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(pickRandomWeapon(ghostLevel));

        // Instantiate copies the live player's active state and components, so the clone is
        // activated explicitly.
        GameObject ghostObject = Instantiate(_player);
        ghostObject.SetActive(true);
        // Destroy takes effect at the end of the frame; removing TapToMove leaves the added
        // GhostMovementHandler to move the clone.
        Destroy(ghostObject.GetComponent<TapToMove>());
        ghostObject.name = "PlayerGhost_" + ghostName;

        ghostObject.AddComponent<GhostMovementHandler>();
        ghostObject.GetComponent<GhostMovementHandler>().setPlayer(_player);
        ghostObject.GetComponent<GhostMovementHandler>().setGhostLevel(ghostLevel);
        ghostObject.GetComponent<GhostMovementHandler>().ghostTag = ghostTag;

        ghostObject.GetComponent<ShootingHandler>().targetingIndicatorPrefab = null;
        ghostObject.GetComponent<PlayerShootingHandler>().setActiveWeapon(ghostWeaponSpecs);

        ghostObject.GetComponent<PlayerController>().setPlayerName(ghostName);
        // The integer Random.Range excludes its upper bound, giving a colour index from 1 to 15.
        ghostObject.GetComponent<PlayerController>().setPlayerColor(Random.Range(1, 16));

        ghostObject.transform.position = spawnPosition;

        GameData.Instance.playerArmourTier = playerArmourTier;
        
        // Registered last, so tag scans never see a half-configured ghost.
        _spawnedGhostList.Add(ghostObject);
    }

    /// <summary>
    /// Takes about spawnDelay, plus the time spent searching, plus one second before the ghost
    /// appears.
    /// </summary>
    private IEnumerator spawnGhostCoroutine(string ghostTag, Vector3 spawnOrigin, float spawnRadius, float spawnDelay, string ghostName, int ghostLevel)
    {
        yield return new WaitForSeconds(spawnDelay);

        List<Vector3> spawns = getSpawns(spawnOrigin, spawnRadius, 1f);
        // Polls every 0.05 s while no terrain point is found; a radius of 0 or less skips polling
        // and uses the origin itself.
        while (spawns.Count == 0 && spawnRadius > 0)
        {
            yield return new WaitForSeconds(0.05f);
            spawns = getSpawns(spawnOrigin, spawnRadius, 1f);
        }

        Vector3 spawnPosition = spawns.Count > 0 ? spawns[Random.Range(0, spawns.Count)] : spawnOrigin;
        // The warp effect appears at once, and the ghost appears at the same point one second
        // later.
        GameObject warp = Instantiate(warpEffect);
        warp.transform.position = spawnPosition;

        StartCoroutine(spawnGhostAtCoroutine(ghostTag, spawnPosition, 1f, ghostName, ghostLevel));
    }

    public void spawnGhost(string ghostTag, Vector3 spawnOrigin, float spawnRadius, float spawnDelay, string ghostName = "", int ghostLevel = 1)
    {
        // Also returns before Start has cached the player.
        if (_player == null) return;

        StartCoroutine(spawnGhostCoroutine(ghostTag, spawnOrigin, spawnRadius, spawnDelay, ghostName, ghostLevel));
    }

    /// <summary>
    /// Convenience overload that spawns a level-1, unnamed ghost on a radius-7 ring around the
    /// player with no delay.
    /// </summary>
    public void spawnGhost(string ghostTag)
    {
        if (_player)
        {
            spawnGhost(ghostTag, _player.transform.position, 7f, 0, string.Empty, 1);
        }
    }

    /// <summary>
    /// List removal is delayed with the object, so the ghost stays listed for the delay, but with
    /// its tag already cleared.
    /// </summary>
    private IEnumerator destroyGhost(GameObject ghostObject, float delay)
    {
        yield return new WaitForSeconds(delay);
        _spawnedGhostList.Remove(ghostObject);
        ghostObject.SetActive(false);
        Destroy(ghostObject);
    }

    /// <summary>
    /// Without withdrawAll, only the first ghost with a matching tag is withdrawn.
    /// </summary>
    public void withdrawGhost(string ghostTag, bool withdrawAll = false)
    {
        for (int i = 0; i < _spawnedGhostList.Count; ++i)
        {
            GhostMovementHandler ghostObject = _spawnedGhostList[i].GetComponent<GhostMovementHandler>();
            
            if (ghostObject.ghostTag == ghostTag)
            {
                // Clearing the tag first means later tag scans and getSpawnedGhosts skip this
                // ghost while its warp effect plays out.
                ghostObject.ghostTag = string.Empty;
                ghostObject.deactivateGhost();

                GameObject warp = Instantiate(warpEffect);
                warp.transform.position = ghostObject.transform.position;

                // Removal is deferred to the coroutine, so this loop can keep indexing the list
                // safely.
                StartCoroutine(destroyGhost(ghostObject.gameObject, 0.75f));
                
                if (!withdrawAll)
                    return;
            }
        }
    }

    /// <summary>
    /// Sets health to 0 on the first matching ghost that is still alive; the dead ghost stays in
    /// the list.
    /// </summary>
    public void killGhost(string ghostTag)
    {
        for (int i = 0; i < _spawnedGhostList.Count; ++i)
        {
            GhostMovementHandler ghostObject = _spawnedGhostList[i].GetComponent<GhostMovementHandler>();

            if (ghostObject.ghostTag == ghostTag)
            {
                HealthHandler healthHandler = ghostObject.GetComponent<HealthHandler>();
                if (!healthHandler.isDead())
                {
                    healthHandler.setHealth(0);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Applies to every ghost with the matching tag.
    /// </summary>
    public void setGoalObjective(string ghostTag, GameObject goalObjective)
    {
        for (int i = 0; i < _spawnedGhostList.Count; ++i)
        {
            GhostMovementHandler ghostObject = _spawnedGhostList[i].GetComponent<GhostMovementHandler>();

            if (ghostObject.ghostTag == ghostTag)
            {
                ghostObject.setGoalObjective(goalObjective);
            }
        }
    }

    public List<GameObject> getSpawnedGhosts()
    {
        // Returns the internal list itself, so changes made by the caller change what this
        // controller tracks.
        return _spawnedGhostList;
    }

    /// <summary>
    /// Builds a new list of the ghosts whose tag currently matches.
    /// </summary>
    public List<GameObject> getSpawnedGhosts(string ghostTag)
    {
        List<GameObject> ghostObjects = new List<GameObject>();

        for (int i = 0; i < _spawnedGhostList.Count; ++i)
        {
            GhostMovementHandler ghostObject = _spawnedGhostList[i].GetComponent<GhostMovementHandler>();

            if (ghostObject.ghostTag == ghostTag)
            {
                ghostObjects.Add(_spawnedGhostList[i]);
            }
        }
        return ghostObjects;
    }

    public void spawnDebugGhost()
    {
        // The GameData count records how many debug ghosts spawnDebugGhosts should create.
        GameData.Instance.numberOfGhosts++;
        spawnGhost("DebugGhost");
    }

    public void withdrawDebugGhost(bool withdrawAll = false)
    {
        // The count changes whether or not a matching debug ghost is found.
        if (withdrawAll)
            GameData.Instance.numberOfGhosts = 0;
        else
            GameData.Instance.numberOfGhosts--;

        withdrawGhost("DebugGhost", withdrawAll);
    }

    /// <summary>
    /// Spawns all counted ghosts in the same frame, each picking its own random point on the ring.
    /// </summary>
    public void spawnDebugGhosts()
    {
        for (int i = 0; i < GameData.Instance.numberOfGhosts; ++i)
        {
            spawnGhost("DebugGhost");
        }
    }

    public void killDebugGhost()
    {
        killGhost("DebugGhost");
    }

    /// <summary>
    /// Null before the first ghost has spawned.
    /// </summary>
    public WeaponSpecs getGhostActiveWeapon()
    {
        return ghostWeaponSpecs;
    }
}
