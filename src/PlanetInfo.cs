using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One planet of a galaxy system. GalaxyConfig stamps its galaxy coordinates.
/// </summary>
[System.Serializable]
public class PlanetInfo
{
    [Tooltip("Set the type of planet: ice, jungle etc.")]
    public PlanetIds PlanetType;

    [HideInInspector]
    public int SectorIndex;
    [HideInInspector]
    public int SystemIndex;
    [HideInInspector]
    public int PlanetIndex;

    /// <summary>
    /// Every planet holds exactly one level, the 0-based level number of its place in the galaxy.
    /// </summary>
    public List<int> Levels
    {
        get
        {
            GalaxyConfig config = GameData.Instance.GalaxyConfigPrefab;
            int sector = SectorIndex, system = SystemIndex, planet = PlanetIndex;
            FindPlaceInConstantSectors(config, ref sector, ref system, ref planet);
            return new List<int> { config.GetLevelNumber(sector, system, planet) };
        }
    }

    /// <summary>
    /// A planet of a constant sector takes its place from the config's lists, as its stamped
    /// indices may not be set yet.
    /// </summary>
    private void FindPlaceInConstantSectors(GalaxyConfig config, ref int sector, ref int system, ref int planet)
    {
        for (int i = 0; i < config.ConstantSectors.Count; i++)
        {
            for (int j = 0; j < config.ConstantSectors[i].Systems.Count; j++)
            {
                int k = config.ConstantSectors[i].Systems[j].Planets.IndexOf(this);
                if (k >= 0)
                {
                    sector = i;
                    system = j;
                    planet = k;
                    return;
                }
            }
        }
    }

    public string GetName(int sector, int system, int planet)
    {
        // Seeded by the planet's place, so the same planet always gets the same name.
        GalaxyManager.Random.InitState(sector + 928911 + system * 4 + (planet + 1) * 7919);
        return GameData.Instance.GalaxyConfigPrefab.GalaxyNameGenerator.GetRandomName();
    }
}
