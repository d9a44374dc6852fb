/*
 * Builds a runtime sector GameObject holding one child system object per system and per event
 * place. Each child carries a ScreenPin and is placed at the world position the galaxy config
 * gives for its slot. The shared GalaxyManager.Random is reseeded with the given seed first. The
 * resulting systems are added to the sector's Systems list in slot order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WPM;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public static class SectorGenerator
{
    public static RuntimeSector GenerateSingleSector(SectorInfo info, int seed, int sectorIndex, float scale = 1f, float thicknessMultiplier = 1f)
    {
        // Reseeds the shared generator before anything else in this method runs.
        GalaxyManager.Random.InitState(seed);

        var runtimeSector = new GameObject("Sector").AddComponent<RuntimeSector>();
        runtimeSector.SectorIndex = sectorIndex;
        // Tilts the sector 90 degrees about X.
        runtimeSector.transform.eulerAngles = new Vector3(90, 0, 0);

        // Event places come first in the slot order, and configured systems follow them.
        var systemCount = info.Systems.Count + info.EventPlaces.Count;
        var grid = systemCount;
        var systems = new List<RuntimeSectorSystem>();
        for (var i = 0; i < grid; i++)
        {
            var runtimeSectorSystem = new GameObject("System").AddComponent<RuntimeSectorSystem>();

            // Event places get a null Info and a negative index. Example with 2 event places and 3
            // systems: slots 0 and 1 get indices -2 and -1; slots 2 to 4 get 0 to 2 and read
            // Systems[0] to Systems[2].
            var eventIndex = i - info.EventPlaces.Count;
            runtimeSectorSystem.Info = i >= info.EventPlaces.Count ? info.Systems[eventIndex] : null;
            var pin = runtimeSectorSystem.gameObject.AddComponent<ScreenPin>();
            pin.SectorIndex = sectorIndex;
            // The pin and the absolute index are computed from the shifted index, while the
            // position below uses the raw slot i.
            pin.SystemIndex = eventIndex;
            pin.PlanetIndex = -1;
            runtimeSectorSystem.AbsoluteSystemIndex = GameData.Instance.GalaxyConfigPrefab.RelativeSystemToAbsolute(sectorIndex, eventIndex);
            runtimeSectorSystem.SectorIndex = sectorIndex;
            runtimeSectorSystem.ParentSector = runtimeSector;
            runtimeSectorSystem.Scale = scale;
            runtimeSectorSystem.transform.SetParent(runtimeSector.transform);
            systems.Add(runtimeSectorSystem);
        
            runtimeSectorSystem.transform.position = GameData.Instance.GalaxyConfigPrefab.GetSystemPositionWorldSpace(0, sectorIndex, i);
            // Remembers the placed position on the pin so it can be put back later.
            pin.PositionToRestore = runtimeSectorSystem.transform.position;
        }

        List<DottedLink> connectingPoints = new List<DottedLink>();
        for (int i = 0; i < systems.Count; i++)
        {
        }
        
        runtimeSector.Systems.AddRange(systems);
        runtimeSector.ConnectionLines = connectingPoints.ToArray();

        return runtimeSector;
    }

    /// <summary>
    /// Takes the angle in radians, as Mathf.Sin and Mathf.Cos do. An angle of 0 gives (0, 1) and
    /// PI/2 gives (1, 0).
    /// </summary>
    static Vector2 GetDirection(float angle)
    {
        var dir = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle));
        return dir;
    }
}
