/*
 * Drops coin or gem pickups from a game object, either when its HealthHandler reports death or
 * when another component calls spawnCollectibles. A drop first picks a count between minSpawnCount
 * and maxSpawnCount. Gems spawn one per count. Coins are first sorted into small, medium and large
 * by frequency, scaled by a remote multiplier for their coin source, and re-split into coins worth
 * 1, 5 and 10. Each pickup is instantiated above the center, tagged with the source and currency,
 * pushed by a random impulse and parented to the container. In horde sessions the component
 * disables itself and registers no death callback.
 */
using UnityEngine;

public class CollectibleSource : MonoBehaviour
{

    public CoinsSources coinSource;
    public GameCurrency currencyType;

    private HealthHandler _healthHandler;

    /// <summary>
    /// Per-drop tallies, reset at the start of every spawnCollectibles call.
    /// </summary>
    private int smallCoins = 0;
    private int mediumCoins = 0;
    private int largeCoins = 0;
    private int gems = 0;

    public int minSpawnCount = 1;
    public int maxSpawnCount = 1;
    public float dropChance = 1f;

    /// <summary>
    /// Read once in Awake; GetValueWithMultiplier picks one of them from coinSource.
    /// </summary>
    private float coinsMultiplierFromObjectives = 1f;
    private float coinsMultiplierFromEnemies = 1f;

    /// <summary>
    /// These values are used both to total a drop and to re-split it after the multiplier.
    /// </summary>
    private int smallCoinsValue = 1;
    private int mediumCoinsValue = 5;
    private int largeCoinsValue = 10;

    void Awake()
    {
        _healthHandler = GetComponent<HealthHandler>();
        coinsMultiplierFromObjectives = SWRVE.GetResourceAttribute<float>("Gameplay", "CoinsMultiplierForObjectives", 1f);
        coinsMultiplierFromEnemies = SWRVE.GetResourceAttribute<float>("Gameplay", "CoinsMultiplierForEnemies", 1f);
    }

    void OnEnable()
    {
        if (GameData.Instance.isHordeSession())
        {
            enabled = false;
        }
        else if (_healthHandler)
        {
            // spawnGems removes this registration again.
            _healthHandler.addOnDeathCallback(onDeath);
        }
    }

    public void spawnCollectibles(Transform container, Vector3 center)
    {
        smallCoins = 0;
        mediumCoins = 0;
        largeCoins = 0;
        gems = 0;

        // The int overload of Random.Range excludes its upper bound, hence the +1; e.g. min 2 and
        // max 4 yield 2, 3 or 4.
        int spawnCount = Random.Range(minSpawnCount, maxSpawnCount + 1);

        if (currencyType == GameCurrency.GEMS)
        {
            spawnGems(container, center, spawnCount);
        }
        else
        {
            countCoins(spawnCount);
            countCoinsWithMultiplier();
            spawnCoins(container, center);
        }
    }

    private void spawnGems(Transform container, Vector3 center, int spawnCount)
    {
        gems = spawnCount;

        if (_healthHandler)
        {
            // Unregisters the death callback so this source does not drop again when its host
            // dies.
            _healthHandler.removeOnDeathCallback(onDeath);
        }

        for (int i = 0; i < gems; i++)
        {
            spawnCollectible(container, center, "Prefabs/3dgem");
        }
    }

    private void countCoins(int spawnCount)
    {
        for (int i = 0; i < spawnCount; i++)
        {
            if (currencyType == GameCurrency.COINS)
            {
                CoinsValueAtPlayerLevel frequencies = GameData.Instance.getCoinsValueFrequencies();
                // Weighted pick; e.g. with frequencies 6, 3 and 1, a roll under 6 counts a small
                // coin, one under 9 a medium coin, and anything higher a large coin.
                float rand = Random.Range(0, frequencies.SmallCoinFrequency + frequencies.MediumCoinFrequency + frequencies.LargeCoinFrequency);
                if (rand < frequencies.SmallCoinFrequency)
                {
                    smallCoins += 1;
                }
                else if (rand < frequencies.SmallCoinFrequency + frequencies.MediumCoinFrequency)
                {
                    mediumCoins += 1;
                }
                else
                {
                    largeCoins += 1;
                }
            }
            else if (currencyType == GameCurrency.GEMS)
            {
                gems += 1;
            }
        }
    }

    private void countCoinsWithMultiplier()
    {
        // Face value of the drop; e.g. 2 small, 1 medium and 1 large give 2 + 5 + 10 = 17.
        float coinsValue = smallCoins * smallCoinsValue + mediumCoins * mediumCoinsValue + largeCoins * largeCoinsValue;
        float coinsValueWithMultiplier = GetValueWithMultiplier(coinsValue);
        // The difference is floored, so fractional value is lost; e.g. 17 × 1.5 = 25.5 gives a
        // delta of 8.
        float deltaCoinsValue = Mathf.FloorToInt(Mathf.Abs(coinsValueWithMultiplier - coinsValue));
        // A multiplier below 1 makes the sign negative, so coins are taken away; a count can then
        // go below zero, in which case the remaining value is split into coins again.
        int deltaCoinsSign = System.Math.Sign(coinsValueWithMultiplier - coinsValue);
        // Greedy change-making, largest coin first; the delta is a whole number, so the 1-value
        // coin always finishes the loop. E.g. a delta of +8 adds one medium and three small coins,
        // for a total of 25.
        while (deltaCoinsValue > 0)
        {
            if (deltaCoinsValue >= largeCoinsValue)
            {
                deltaCoinsValue -= largeCoinsValue;
                largeCoins += deltaCoinsSign;
            }
            else if (deltaCoinsValue >= mediumCoinsValue)
            {
                deltaCoinsValue -= mediumCoinsValue;
                mediumCoins += deltaCoinsSign;
            }
            else if (deltaCoinsValue >= smallCoinsValue)
            {
                deltaCoinsValue -= smallCoinsValue;
                smallCoins += deltaCoinsSign;
            }
        }
        // E.g. 2 small, 1 medium and 1 large at a multiplier of 0.5: the delta of 8 removes one
        // medium and three small, leaving small at −1. The remaining value of 9 is then re-split
        // into 0 large, 1 medium and 4 small.
        if (smallCoins < 0 || mediumCoins < 0 || largeCoins < 0)
        {
            // Clamped at 0 so a negative total spawns nothing.
            int remainingValue = Mathf.Max(0, smallCoins * smallCoinsValue + mediumCoins * mediumCoinsValue + largeCoins * largeCoinsValue);
            largeCoins = remainingValue / largeCoinsValue;
            mediumCoins = remainingValue % largeCoinsValue / mediumCoinsValue;
            smallCoins = remainingValue % largeCoinsValue % mediumCoinsValue / smallCoinsValue;
        }
    }

    private float GetValueWithMultiplier(float value)
    {
        // Objective sources use one multiplier and enemies another; any other source is left
        // unscaled.
        if (coinSource.Equals(CoinsSources.SOURCE_MANDATORY_OBJECTIVE) || coinSource.Equals(CoinsSources.SOURCE_BONUS_OBJECTIVE))
        {
            value *= coinsMultiplierFromObjectives;
        }

        if (coinSource.Equals(CoinsSources.SOURCE_ENEMY))
        {
            value *= coinsMultiplierFromEnemies;
        }

        return value;
    }

    private void spawnCoins(Transform container, Vector3 center)
    {
        for (int i = 0; i < smallCoins; i++)
        {
            spawnCollectible(container, center, "Prefabs/3dCoinSmall");
        }

        for (int i = 0; i < mediumCoins; i++)
        {
            spawnCollectible(container, center, "Prefabs/3dCoinMedium");
        }

        for (int i = 0; i < largeCoins; i++)
        {
            spawnCollectible(container, center, "Prefabs/3dCoinLarge");
        }
    }

    private void spawnCollectible(Transform container, Vector3 center, string prefabPath)
    {
        // All pickups start at the same point 2 units above the center; the random impulse in
        // initCollectible spreads them.
        Vector3 pos = center + Vector3.up * 2f;
        GameObject obj = instantiateCollectible(pos, prefabPath);
        initCollectible(container, obj);
    }

    private void initCollectible(Transform container, GameObject obj)
    {
        // Horizontal force up to ±80 on x and z, with a fixed upward push of 40.
        Vector3 dir = new Vector3(Random.Range(-80f, 80f), 40f, Random.Range(-80f, 80f));
        CollectibleHandler collectibleHandler = obj.GetComponent<CollectibleHandler>();
        collectibleHandler.coinSource = coinSource;
        collectibleHandler.currencyType= currencyType;
        obj.GetComponent<Rigidbody>().AddForce(dir, ForceMode.Impulse);
        // worldPositionStays is true, so reparenting keeps the spawn position.
        obj.transform.SetParent(container, true);
    }

    /// <summary>
    /// Spawns one pickup whose coin size is picked by frequency, skipping the count and multiplier
    /// steps of spawnCollectibles.
    /// </summary>
    public void spawnOneCollectible(Transform container, Vector3 center)
    {
        Vector3 dir = new Vector3(Random.Range(-80f, 80f), 40f, Random.Range(-80f, 80f));
        Vector3 pos = center + Vector3.up * 2f;
        GameObject obj = instantiateRandomCollectible(pos);
        CollectibleHandler collectibleHandler = obj.GetComponent<CollectibleHandler>();
        collectibleHandler.coinSource = coinSource;
        collectibleHandler.currencyType = currencyType;
        obj.GetComponent<Rigidbody>().AddForce(dir, ForceMode.Impulse);
        obj.transform.SetParent(container, true);
    }

    private GameObject instantiateCollectible(Vector3 position, string prefabPath)
    {
        // The path is relative to a Resources folder; the pickup takes this object's rotation.
        return (GameObject)GameObject.Instantiate(Resources.Load(prefabPath), position, transform.rotation);
    }

    private GameObject instantiateRandomCollectible(Vector3 position)
    {
        string prefabPath = string.Empty;
        if (currencyType == GameCurrency.COINS)
        {
            CoinsValueAtPlayerLevel frequencies = GameData.Instance.getCoinsValueFrequencies();
            float rand = Random.Range(0, frequencies.SmallCoinFrequency + frequencies.MediumCoinFrequency + frequencies.LargeCoinFrequency);
            if (rand < frequencies.SmallCoinFrequency)
            {
                prefabPath = "Prefabs/3dCoinSmall";
            }
            else if (rand < frequencies.SmallCoinFrequency + frequencies.MediumCoinFrequency)
            {
                prefabPath = "Prefabs/3dCoinMedium";
            }
            else
            {
                prefabPath = "Prefabs/3dCoinLarge";
            }
        }
        else if (currencyType == GameCurrency.GEMS)
        {
            prefabPath = "Prefabs/3dgem";
        }

        return (GameObject)GameObject.Instantiate(Resources.Load(prefabPath), position, transform.rotation);
    }

    private void onDeath()
    {
        // Coin drops get the global boost added to their chance; e.g. 0.3 plus 0.2 drops whenever
        // Random.value is at most 0.5, and a chance of 1 or more always drops.
        if (currencyType == GameCurrency.COINS && GameData.Instance.CoinsDropRateBoost > 0f)
        {
            dropChance += GameData.Instance.CoinsDropRateBoost;
        }
        if (Random.value <= dropChance)
        {
            // Spawned one unit above this object, plus two more in spawnCollectible, and parented
            // to this object's parent.
            spawnCollectibles(transform.parent, transform.position + Vector3.up);
        }
    }

}
