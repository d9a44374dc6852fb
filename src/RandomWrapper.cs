using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A random source of its own (System.Random), reseeded by the galaxy code before each draw that
/// must repeat, so the galaxy layout never disturbs UnityEngine.Random.
/// </summary>
public class RandomWrapper
{
    private System.Random random = new System.Random();

    public void InitState(int seed)
    {
        random = new System.Random(seed);
    }

    /// <summary>
    /// Max is exclusive, as with UnityEngine.Random.Range(int, int); an empty range gives min.
    /// </summary>
    public int Range(int min, int max)
    {
        if (max <= min)
        {
            return min;
        }

        return random.Next(min, max);
    }

    /// <summary>
    /// Both ends are inclusive, as with UnityEngine.Random.Range(float, float).
    /// </summary>
    public float Range(float min, float max)
    {
        return min + (float)random.NextDouble() * (max - min);
    }

    /// <summary>
    /// One entry picked at random; default(T) for an empty collection.
    /// </summary>
    public T RandomEntry<T>(IEnumerable<T> entries)
    {
        var list = entries as IList<T> ?? entries.ToList();
        if (list.Count == 0)
        {
            return default(T);
        }

        return list[Range(0, list.Count)];
    }
}
