/*
 * Serializable, inspector-edited settings for one sector: background decoration, its colour, its
 * child systems and event places, and the ultra boss star threshold. GetName builds a display name
 * by cycling through the galaxy config's sector names and adding a round number once the list
 * wraps.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SectorInfo
{
    [Tooltip("Nebula backgrounds")]
    public string NebulaBackground;

    [Tooltip("Special objects on galaxy map background")]
    public bool IsGalaxyObjectOnBackgroundExist;

    [Tooltip("Index of objects on galaxy map background")]
    public int IndexOfGalaxyObjectOnBackground;

    [Tooltip("Special objects on first plan of galaxy map")]
    public bool IsSpecialObjectOnFirstPlanExist;

    [Tooltip("Nr of active flares on bacground between 1 - 4")]
    public int NrOfFlaresOnBackground;

    [Tooltip("Array with positions on flares on background map")]
    public int[] PositionsOfFlaresOnBackground;

    [Tooltip("Color which will represent the sector")]
    public Color Color = Color.blue;

    [Tooltip("Children system configuration")]
    public List<SectorSystemInfo> Systems = new List<SectorSystemInfo>();
    
    [Tooltip("Special events configuration")]
    public List<SpecialEventInfo> EventPlaces = new List<SpecialEventInfo>();

    [Tooltip("Stars needed to fight ultra boss - this is total sum of starts. It is not summed up automatically.")]
    public int StarsNeededToFightUltraBoss = 5;
		
    public string GetName(int sector)
    {
        var nrOfSectorNames = GameData.Instance.GalaxyConfigPrefab.SectorNames.Count;
        // With 5 names, sector 7 gives name index 2 and round number 2, so the result is that name
        // followed by " 2". Sector 3 gives index 3 and round 1, so no number is added. An empty
        // name list makes the modulo throw DivideByZeroException.
        var name = sector % nrOfSectorNames;
        var numerator = sector / nrOfSectorNames + 1;
        string displayName = GameData.Instance.GalaxyConfigPrefab.SectorNames[name];
        if (numerator > 1)
        {
            displayName += " " + numerator;
        }

        return displayName;
    }
}
