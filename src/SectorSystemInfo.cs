/*
 * Serializable settings for one system: its name, the star prefab and its planets. GetName returns
 * the stored name or generates one and caches it in Name.
 */
using System.Collections.Generic;
using UnityEngine;
using WPM;

[System.Serializable]
public class SectorSystemInfo
{
    [Tooltip("System name, left empty to be auto-generated")]
    public string Name;
    [Tooltip("Star (system central celestial body) prefab")]
    public GameObject SystemStarPrefab;

    [Tooltip("Planet configurations")]
    public List<PlanetInfo> Planets = new List<PlanetInfo>();

    public string GetName(int sector, int system)
    {
        // Reseeds on every call, even when Name is set, so a generated name depends only on sector
        // and system. Sector 1, system 2 gives seed 1 + 928911 + 8 = 928920.
        GalaxyManager.Random.InitState(sector + 928911 + system * 4);
        return (string.IsNullOrEmpty(Name) ? (Name = GameData.Instance.GalaxyConfigPrefab.GalaxyNameGenerator.GetRandomName()) : Name);
    }
}
