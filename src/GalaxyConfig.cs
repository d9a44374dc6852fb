/*
 * Describes the galaxy as sectors of systems of planets, where each planet is one level numbered
 * from 0 in sector, system, planet order. Sectors below ConstantSectors.Count come from authored
 * data; higher indices are generated on demand by reseeding one shared static random generator
 * from the indices before drawing. System and planet counts and level numbers are memoised in
 * static caches keyed by GalaxyCoord, and most level lookups walk from sector 0 summing planet
 * counts. Generated systems are sized from the boss levels GameData reports.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

/// <summary>
/// This class is aimed to create a ScriptableObject that will be used as a config for galaxy.
/// This config is used in GameData class.
/// </summary>
[CreateAssetMenu(fileName = "GalaxyConfig", menuName = "Config/GalaxyConfig")]
public class GalaxyConfig : ScriptableObject
{
    /// <summary>
    /// Cache key; -1 fills the system or planet component when a count for a whole sector or system
    /// is stored.
    /// </summary>
    public struct GalaxyCoord
    {
        public int SectorIndex;
        public int SystemIndex;
        public int PlanetIndex;

        public GalaxyCoord(int sectorIndex, int systemIndex, int planetIndex)
        {
            SectorIndex = sectorIndex;
            SystemIndex = systemIndex;
            PlanetIndex = planetIndex;
        }
    }

    /// <summary>
    /// Holds both system counts (sector, -1, -1) and planet counts (sector, system, -1); a null
    /// entry is treated as not yet computed. Static, so shared by all instances.
    /// </summary>
    private static SmartDictionary<GalaxyCoord, int?> countCache = new SmartDictionary<GalaxyCoord, int?>();

    private static SmartDictionary<GalaxyCoord, int?> levelNumberCache = new SmartDictionary<GalaxyCoord, int?>();

    /// <summary>
    /// Shared by all generated lookups; most methods reseed it right before drawing.
    /// </summary>
    private static RandomWrapper random = new RandomWrapper();

    [Serializable]
    public class PlanetGenre
    {
        /// <summary>
        /// Set the type of planet: ice, jungle etc.
        /// </summary>
        [Tooltip("Set the type of planet: ice, jungle etc.")]
        public PlanetIds PlanetType;
        /// <summary>
        /// Low poly prefab of planet, used to be visualised in the sector map.
        /// </summary>
        [Tooltip("Low poly prefab of planet, used to be visualised in the sector map.")]
        public GameObject PlanetPrefab;
        /// <summary>
        /// Highpoly prefab of planet, used to be visualised in the sector map.
        /// </summary>
        [Tooltip("Highpoly prefab of planet, used to be visualised in the sector map.")]
        public GameObject HighPolyPrefab;
    }

    [Serializable]
    public class SystemGenre
    {
        public GameObject SystemStarPrefab;
    }

    /// <summary>
    /// Added to the sector index to seed per-sector generation.
    /// </summary>
    public const int Seed = 64;

    public List<PlanetGenre> PlanetGenres = new List<PlanetGenre>();

    public List<SystemGenre> SystemGenres = new List<SystemGenre>();

    public List<string> NebulaGeners = new List<string>();

    /// <summary>
    /// Random name generator, used to generate galaxy names.
    /// </summary>
    [Tooltip("Random name generator used to generate galaxy names")]
    public RandomNameGenerator GalaxyNameGenerator;

    public float GalaxyVerticalOffset;

    /// <summary>
    /// Configuration of permanent sectors.
    /// </summary>
    [Tooltip("Configuration of permanent sectors")]
    public List<SectorInfo> ConstantSectors = new List<SectorInfo>();

    /// <summary>
    /// Not serialized, so it starts as the empty list from its initializer on each load.
    /// </summary>
    [HideInInspector]
    [NonSerialized]
    public List<SectorInfo> RandomSectors = new List<SectorInfo>();

    /// <summary>
    /// Configuration of random systems (when we finish permanent).
    /// </summary>
    [Tooltip("Configuration of random systems (when we finish permanent)")]
    public IntRange IntSystemsPerSector = new IntRange();

    /// <summary>
    /// Random color which will be picked up (one) when generating random sectors. 
    /// </summary>
    [Tooltip("Random color which will be picked up (one) when generating random sectors.")]
    public List<Color> RandomSectorColorPalette = new List<Color>();

    /// <summary>
    /// This is count of stars that each sector has
    /// </summary>
    [Tooltip("This is count of stars that each sector has")]
    public int HowManyStarsHasRandomSectorToFightUltraBossPercentage = 66;

    public Color CompletedSystemColor = Color.green;
    public Color IncompleteSystemColor = Color.white;
    public Color LockedSystemColor = Color.gray;
    public Color SystemLinkColor = Color.white;

    public List<string> SectorNames = new List<string>();

    /// <summary>
    /// Stamps every authored planet with its sector, system and planet indices so authored
    /// PlanetInfo objects carry their position.
    /// </summary>
    private void OnEnable()
    {
        for (var i = 0; i < ConstantSectors.Count; i++)
        {
            for (var j = 0; j < ConstantSectors[i].Systems.Count; j++)
            {
                for (var k = 0; k < ConstantSectors[i].Systems[j].Planets.Count; k++)
                {
                    ConstantSectors[i].Systems[j].Planets[k].PlanetIndex = k;
                    ConstantSectors[i].Systems[j].Planets[k].SystemIndex = j;
                    ConstantSectors[i].Systems[j].Planets[k].SectorIndex = i;
                }
            }
        }
    }

    /// <summary>
    /// Takes the last entry of the flattened Levels lists of the last authored sector, and of the
    /// last random sector when there is one, and returns the larger. Needs a non-empty
    /// ConstantSectors with levels, since Last throws on an empty sequence.
    /// </summary>
    public int GetLastGeneratedLevelNumber()
    {
        var lastLevel = ConstantSectors.Last().Systems.SelectMany(x => x.Planets.SelectMany(o => o.Levels)).Last();
        if (RandomSectors.Count > 0)
        {
            lastLevel = Mathf.Max(lastLevel, RandomSectors.Last().Systems.SelectMany(x => x.Planets.SelectMany(o => o.Levels)).Last());
        }

        return lastLevel;
    }

    /// <summary>
    /// Generated sectors build every system and accumulate StarsNeededToFightUltraBoss from the
    /// previous sector, recursing back to the last authored one. Example: at 66 percent with 5
    /// systems the sector adds (int)(0.66 * 5 * 3) = 9 stars to the previous requirement.
    /// </summary>
    public SectorInfo GetSectorInfo(int sectorIndex)
    {
        if (sectorIndex < ConstantSectors.Count) return ConstantSectors[sectorIndex];

        var systemCount = GetSystemCount(sectorIndex);

        var starsNeededToFightUltraBossPerLevel = 3;

        var sectorInfo = new SectorInfo();
        // Builds full system and planet info here, and the recursive call below builds the
        // previous sector too, so the work grows with distance past the authored sectors.
        sectorInfo.Systems = Enumerable.Range(0, systemCount).Select(x => GetSystemInfo(sectorIndex, x)).ToList();
        sectorInfo.StarsNeededToFightUltraBoss = GetSectorInfo(sectorIndex - 1).StarsNeededToFightUltraBoss +
                                                 (int) ((HowManyStarsHasRandomSectorToFightUltraBossPercentage / 100f) *
                                                        sectorInfo.Systems.Count * starsNeededToFightUltraBossPerLevel);

        return sectorInfo;
    }

    public int GetSystemCount(int sectorIndex)
    {
        var key = new GalaxyCoord(sectorIndex, -1, -1);
        if (countCache[key] == null)
        {
            countCache[key] = GetSystemCountNonCached(sectorIndex);
        }

        return countCache[key].Value;
    }

    private int GetSystemCountNonCached(int sectorIndex)
    {
        if (sectorIndex < ConstantSectors.Count) return ConstantSectors[sectorIndex].Systems.Count;

        // Seeds from the sector alone, so a generated sector's system count depends only on its
        // index.
        random.InitState(sectorIndex + Seed);
        var count = random.Range(IntSystemsPerSector.Min, IntSystemsPerSector.Max);

        return count;
    }

    /// <summary>
    /// Authored systems are returned as stored; generated ones are rebuilt on every call.
    /// </summary>
    public SectorSystemInfo GetSystemInfo(int sectorIndex, int systemIndex)
    {
        if (sectorIndex < ConstantSectors.Count)
            return ConstantSectors[sectorIndex].Systems[systemIndex];

        var count = GetPlanetCount(sectorIndex, systemIndex);
        // Planets is assigned first, so the star prefab draw takes whatever generator state the
        // planet lookups leave, with no reseed of its own.
        return new SectorSystemInfo()
        {
            Planets = Enumerable.Range(0, count).Select(x => GetPlanetInfo(sectorIndex, systemIndex, x)).ToList(),
            SystemStarPrefab = random.RandomEntry(SystemGenres).SystemStarPrefab
        };
    }

    public int GetPlanetCount(int sectorIndex, int systemIndex)
    {
        var key = new GalaxyCoord(sectorIndex, systemIndex, -1);
        if (countCache[key] == null)
        {
            countCache[key] = GetPlanetCountNonCached(sectorIndex, systemIndex);
        }

        return countCache[key].Value;
    }

    /// <summary>
    /// For generated systems, first counts every planet in earlier sectors and in earlier systems
    /// of this sector, which is the zero-based level number of this system's first planet; the
    /// recursive GetPlanetCount calls fill the cache for those systems.
    /// </summary>
    private int GetPlanetCountNonCached(int sectorIndex, int systemIndex)
    {
        if (sectorIndex < ConstantSectors.Count) return ConstantSectors[sectorIndex].Systems[systemIndex].Planets.Count;
        var planetCount = 0;

        for (var s = 0; s <= sectorIndex; s++)
        {
            if (s < sectorIndex)
            {
                for (var i = 0; i < GetSystemCount(s); i++)
                {
                    for (var j = 0; j < GetPlanetCount(s, i); j++)
                    {
                        planetCount++;
                    }
                }
            }
            else
            {
                for (var i = 0; i < systemIndex; i++)
                {
                    for (var j = 0; j < GetPlanetCount(s, i); j++)
                    {
                        planetCount++;
                    }
                }
            }
        }

        // Returns one more than the smallest offset i from 1 to 99 for which GameData reports
        // planetCount + i as a boss level. Example: with 12 earlier planets and the first boss
        // reported at 15, i is 3 and the system gets 4 planets.
        for (var i = 1; i < 100; i++)
        {
            if (GameData.Instance.isBossLevel(planetCount + i)) return i + 1;
        }

        Debug.LogError("Cannot find such planet count for system " + systemIndex + " sector " + sectorIndex +
          " to have a boss mission!");

        // Fallback size after logging when no boss level is found within 99 levels.
        return 3;
    }

    public PlanetInfo GetPlanetInfo(int sectorIndex, int systemIndex, int planetIndex)
    {
        // Authored planets are stamped with the given indices and returned as the stored objects.
        if (sectorIndex < ConstantSectors.Count)
        {
            var planetInfo = ConstantSectors[sectorIndex].Systems[systemIndex].Planets[planetIndex];
            planetInfo.SectorIndex = sectorIndex;
            planetInfo.SystemIndex = systemIndex;
            planetInfo.PlanetIndex = planetIndex;
            return planetInfo;
        }

        var p = new PlanetInfo();
        p.SectorIndex = sectorIndex;
        p.SystemIndex = systemIndex;
        p.PlanetIndex = planetIndex;
        // Per-planet seed built from the three indices.
        random.InitState(sectorIndex*100 + systemIndex*10 + planetIndex);

        // Lava is kept out of the random pool and given only to the final planet of a sector's
        // last system.
        var genres = PlanetGenres.Where(x => x.PlanetType != PlanetIds.PLANET_LAVA);

        var isLastSystem = systemIndex == GetSystemCount(sectorIndex) - 1;
        var isLastPlanet = false;
        if(isLastSystem) isLastPlanet = planetIndex == GetPlanetCount(sectorIndex, systemIndex) - 1;

        var randomGenre = random.RandomEntry(genres);
        if (isLastPlanet) randomGenre = PlanetGenres.FirstOrDefault(x => x.PlanetType == PlanetIds.PLANET_LAVA);
        p.PlanetType = randomGenre.PlanetType;
        return p;
    }

    public int GetLevelNumber(int sectorIndex, int systemIndex, int planetIndex)
    {
        var key = new GalaxyCoord(sectorIndex, systemIndex, planetIndex);
        if (levelNumberCache[key] == null)
        {
            levelNumberCache[key] = GetLevelNumberNonCached(sectorIndex, systemIndex, planetIndex);
        }

        return levelNumberCache[key].Value;
    }

    /// <summary>
    /// Counts planets in traversal order until it reaches the target. Example: sector 0 with
    /// systems of 3 and 4 planets puts (0, 1, 2) at 3 + 2 = 5. Logs and returns -1 when the indices
    /// lie outside their sector or system.
    /// </summary>
    private int GetLevelNumberNonCached(int sectorIndex, int systemIndex, int planetIndex)
    {
        var levelNumberIterator = 0;

        for (var s = 0; s <= sectorIndex; s++)
        {
            for (var i = 0; i < GetSystemCount(s); i++)
            {
                for (var j = 0; j < GetPlanetCount(s, i); j++)
                {
                    if (s == sectorIndex && i == systemIndex && j == planetIndex) return levelNumberIterator;
                    levelNumberIterator++;
                }
            }
        }

        Debug.LogError("Level not found for given celestial config: " + systemIndex + " " + planetIndex + " ");
        return -1;
    }

    /// <summary>
    /// A systemIndex past the end of its sector moves once into the next sector. x is absolute
    /// system index * 35 plus sector index * 20, leaving an extra gap per sector; z is a draw from
    /// Range(-16, 16) seeded by seed and absolute index. Example: absolute index 7 in sector 1
    /// gives x = 265.
    /// </summary>
    public Vector3 GetSystemPositionWorldSpace(int seed, int sectorIndex, int systemIndex)
    {
        var systemCount = GetSystemCount(sectorIndex);
        if (systemIndex >= systemCount)
        {
            sectorIndex = sectorIndex + 1;
            systemIndex = systemIndex - systemCount;
        }

        var relativeIndex = RelativeSystemToAbsolute(sectorIndex, systemIndex);

        random.InitState(seed * 17 + (relativeIndex * 11));
        return new Vector3(relativeIndex * 35 + sectorIndex * 20, 0, random.Range(-16, 16));
    }

    /// <summary>
    /// Steps seek systems forward or back across sector borders. Forward steps are unbounded;
    /// stepping back past the first system stops at (0, 0). Example: if sector 0 has 3 systems, (0,
    /// 2) with seek 1 gives (1, 0), and (0, 1) with seek -3 gives (0, 0).
    /// </summary>
    public void SeekIndices(int sectorIndex, int systemIndex, int seek, out int seekSectorIndex, out int seekSystemIndex)
    {
        seekSectorIndex = sectorIndex;
        seekSystemIndex = systemIndex;

        if (seek > 0)
        {
            for (var i = 0; i < seek; i++)
            {
                seekSystemIndex++;
                if (seekSystemIndex >= GetSystemCount(seekSectorIndex))
                {
                    seekSectorIndex++;
                    seekSystemIndex = 0;
                }
            }
        }
        else if (seek < 0)
        {
            for (var i = 0; i > seek; i--)
            {
                seekSystemIndex--;
                if (seekSystemIndex < 0)
                {
                    seekSectorIndex--;
                    if (seekSectorIndex < 0)
                    {
                        seekSectorIndex = 0;
                        seekSystemIndex = 0;
                        return;
                    }
                    seekSystemIndex = GetSystemCount(seekSectorIndex) - 1;
                }
            }
        }
    }

    /// <summary>
    /// This and the nebula, flare and background object lookups below each reseed with Seed +
    /// sectorIndex, so every one starts from the same per-sector sequence.
    /// </summary>
    public Color GetSectorColor(int sectorIndex)
    {
        if (sectorIndex < ConstantSectors.Count)
            return ConstantSectors[sectorIndex].Color;

        random.InitState(Seed + sectorIndex);
        return random.RandomEntry(RandomSectorColorPalette);
    }

    public string GetSectorNebula(int sectorIndex)
    {
        if (sectorIndex < ConstantSectors.Count) return ConstantSectors[sectorIndex].NebulaBackground;

        random.InitState(Seed + sectorIndex);

        var nebulaBackgroundIndex = random.Range(0, 2);

        // The drawn index is clamped to the last nebula name in the list.
        return NebulaGeners[Mathf.Min(NebulaGeners.Count - 1, nebulaBackgroundIndex)];
    }

    public int GetNrOfFlares(int sectorIndex)
    {
        // If the sector index is pretty defined we can take a one from our defined config.
        if (sectorIndex < ConstantSectors.Count)
        {
            // It is important to face the curious guy who would like to put more that 4 flares on background.
            // It will make an exception.
            var countFlare = ConstantSectors[sectorIndex].NrOfFlaresOnBackground;
            // Authored flare counts are capped at 4.
            if (countFlare > 4) countFlare = 4;
            return countFlare;
        }

        random.InitState(Seed + sectorIndex);
        return random.Range(0, 4);
    }

    /// <summary>
    /// Authored sectors return their stored array whatever nrOfPositions is; generated ones draw
    /// nrOfPositions values.
    /// </summary>
    public int[] GetPositionsOfFlares(int sectorIndex, int nrOfPositions)
    {
        if (sectorIndex < ConstantSectors.Count)
            return ConstantSectors[sectorIndex].PositionsOfFlaresOnBackground;

        var positions = new int[nrOfPositions];
        random.InitState(Seed + sectorIndex);
        for (var i = 0; i < nrOfPositions; i++)
        {
            positions[i] = random.Range(0, 3);
        }

        return positions;
    }

    public bool GetInfoAboutGalaxyObject(int sectorIndex)
    {
        if (sectorIndex < ConstantSectors.Count)
            return ConstantSectors[sectorIndex].IsGalaxyObjectOnBackgroundExist;

        random.InitState(Seed + sectorIndex);
        // Generated sectors show the object when the draw is 5 or more.
        return random.Range(0, 10) >= 5;
    }

    public int GetIndexOfGalaxyObject(int sectorIndex)
    {
        if (sectorIndex < ConstantSectors.Count)
            return ConstantSectors[sectorIndex].IndexOfGalaxyObjectOnBackground;

        random.InitState(Seed + sectorIndex);
        return random.Range(0, 5);
    }

    public bool GetInfoAboutFirstPlanObject(int sectorIndex)
    {
        if (sectorIndex < ConstantSectors.Count)
            return ConstantSectors[sectorIndex].IsSpecialObjectOnFirstPlanExist;

        random.InitState(Seed + sectorIndex);
        return random.Range(0, 10) >= 5;
    }

    /// <summary>
    /// Subtracts each system's planet count until the remainder is smaller than the current
    /// system's count, and returns that remainder. Example: systems of 3 and 4 planets put level 5
    /// at index 2 of the second system. The walk runs into generated sectors with no upper bound.
    /// </summary>
    public int GetMissionIndexRelativeToSystem(int levelNumber)
    {
        var sectorIt = 0;

        while (true)
        {
            var systemCount = GetSystemCount(sectorIt);

            for (var systemIt = 0; systemIt < systemCount; systemIt++)
            {
                var planetCount = GetPlanetCount(sectorIt, systemIt);
                if (levelNumber - planetCount >= 0)
                {
                    levelNumber -= planetCount;
                }
                else
                {
                    return levelNumber;
                }
            }

            sectorIt++;
        }
    }

    /// <summary>
    /// Adds planet counts to n system by system until n passes levelNumber, then returns that
    /// system's planet count; GetSectorOfLevel and GetSystemOfLevel do the same walk and return the
    /// sector or system index instead. Example: systems of 3 and 4 planets give 4 for level 5. A
    /// negative level skips the loop and returns -1.
    /// </summary>
    public int GetLevelCountInSystemOfLevel(int levelNumber)
    {
        var sectorIt = 0;
        var systemIt = 0;
        var n = 0;


        while (n <= levelNumber)
        {
            var planetCount = GetPlanetCount(sectorIt, systemIt);
            n = n + planetCount;

            if (n > levelNumber)
            {
                return planetCount;
            }

            systemIt++;
            if (systemIt >= GetSystemCount(sectorIt))
            {
                systemIt = 0;
                sectorIt++;
            }
        }

        return -1;
    }

    public int GetSectorOfLevel(int levelNumber)
    {
        var sectorIt = 0;
        var systemIt = 0;
        var n = 0;


        while (n <= levelNumber)
        {
            var planetCount = GetPlanetCount(sectorIt, systemIt);
            n = n + planetCount;

            if (n > levelNumber)
            {
                return sectorIt;
            }

            systemIt++;
            if (systemIt >= GetSystemCount(sectorIt))
            {
                systemIt = 0;
                sectorIt++;
            }
        }

        return -1;
    }

    /// <summary>
    /// The returned system index is relative to its sector, not absolute.
    /// </summary>
    public int GetSystemOfLevel(int levelNumber)
    {
        var sectorIt = 0;
        var systemIt = 0;
        var n = 0;


        while (n <= levelNumber)
        {
            var planetCount = GetPlanetCount(sectorIt, systemIt);
            n = n + planetCount;

            if (n > levelNumber)
            {
                return systemIt;
            }

            systemIt++;
            if (systemIt >= GetSystemCount(sectorIt))
            {
                systemIt = 0;
                sectorIt++;
            }
        }

        return -1;
    }

    /// <summary>
    /// Example: sectors with 3 and 5 systems put (2, 1) at absolute index 3 + 5 + 1 = 9.
    /// </summary>
    public int RelativeSystemToAbsolute(int sectorIndex, int systemIndex)
    {
        var n = 0;
        for (var i = 0; i < sectorIndex; i++)
        {
            n += GetSystemCount(i);
        }

        n += systemIndex;
        return n;
    }

    /// <summary>
    /// Inverse of RelativeSystemToAbsolute: steps over whole sectors until the index falls inside
    /// one; with 3 and 5 systems, index 4 maps to (1, 1).
    /// </summary>
    public void AbsoluteSystemToRelative(int absoluteSystemIndex, out int sectorIndex, out int systemIndex)
    {
        var n = 0;

        var selectSectorIndex = 0;

        while (true)
        {
            var systemCount = GetSystemCount(selectSectorIndex);

            if (n + systemCount > absoluteSystemIndex)
            {
                sectorIndex = selectSectorIndex;
                systemIndex = absoluteSystemIndex - n;
                break;
            }

            n += systemCount;
            selectSectorIndex++;
        }
    }

    /// <summary>
    /// Seeks from the first system by the absolute index, then returns the zero-based level number
    /// of that system's last planet.
    /// </summary>
    public int GetBossMissionIndexForAbsoluteSystemIndex(int absoluteSystemIndex)
    {
        int sector, system;
        SeekIndices(0, 0, absoluteSystemIndex, out sector, out system);

        var planetCount = GetPlanetCount(sector, system);
        var lastPlanetInDungeonIndex = GetLevelNumber(sector, system, planetCount - 1);

        return lastPlanetInDungeonIndex;
    }

    /// <summary>
    /// Only the last system of a sector holds the ultra boss; this overload takes the system index
    /// before the sector index.
    /// </summary>
    public bool HasSystemAUltraBoss(int systemIndex, int sectorIndex)
    {
        var systemCount = GetSystemCount(sectorIndex);

        if (systemIndex == systemCount - 1)
        {
            return true;
        }

        return false;
    }

    public bool HasSystemAUltraBoss(int absoluteSystemIndex)
    {
        int sectorIndex, systemIndex;
        AbsoluteSystemToRelative(absoluteSystemIndex, out sectorIndex, out systemIndex);

        var systemCount = GetSystemCount(sectorIndex);

        if (systemIndex == systemCount - 1)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Takes a 1-based level and converts it to the zero-based numbering above; true only for the
    /// last mission of the last system in its sector.
    /// </summary>
    public bool IsMissionWithUltraBoss(int level)
    {
        level--;
        var sectorIndex = GetSectorOfLevel(level);
        var systemIndex = GetSystemOfLevel(level);
        var missioInSystemIndex = GetMissionIndexRelativeToSystem(level);

        var planetCount = GetPlanetCount(sectorIndex, systemIndex);

        var isUltraBossMission = HasSystemAUltraBoss(systemIndex, sectorIndex) && !(missioInSystemIndex < planetCount - 1);

        return isUltraBossMission;
    }

    /// <summary>
    /// Goes through GetSectorInfo, so a generated sector rebuilds its info and its predecessors on
    /// each call.
    /// </summary>
    public int GetStarsNeededToFightUltraBoss(int sectorIndex)
    {
        var sectorInfo = GetSectorInfo(sectorIndex);
        return sectorInfo.StarsNeededToFightUltraBoss;
    }

    /// <summary>
    /// Looks up the sector of the level one past GameData's highest completed level.
    /// </summary>
    public int GetHighestCompletedSector()
    {
        var highestCompletedLevel = GameData.Instance.getHighestCompletedLevel();
        var sector = GetSectorOfLevel(highestCompletedLevel + 1);

        return sector;
    }

    public int GetSectorOfAbsoluteSystem(int absoluteSystemIndex)
    {
        int sector, system;
        AbsoluteSystemToRelative(absoluteSystemIndex, out sector, out system);

        return sector;
    }
}
