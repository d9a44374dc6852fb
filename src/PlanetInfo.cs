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
            return new List<int> { GameData.Instance.GalaxyConfigPrefab.GetLevelNumber(SectorIndex, SystemIndex, PlanetIndex) };
        }
    }

    public string GetName(int sector, int system, int planet)
    {
        // Seeded by the planet's place, so the same planet always gets the same name.
        GalaxyManager.Random.InitState(sector + 928911 + system * 4 + (planet + 1) * 7919);
        return GameData.Instance.GalaxyConfigPrefab.GalaxyNameGenerator.GetRandomName();
    }
}
