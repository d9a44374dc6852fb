/*
 * Owns the generated sectors and switches the galaxy map between sector and planet views. Start
 * builds sectors 0 and 1. ZoomToSystem expands the chosen system and puts every system back on
 * low-poly models, while ZoomToPlanet isolates the current system with high-poly models. Each
 * switch ends by giving MainCamera a new view token.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Sector3DHandler : MonoBehaviour
{
    [Header("References")]
    public CameraLogic MainCamera;
    public List<RuntimeSector> AllCreatedSectors = new List<RuntimeSector>();
    public GameObject SunCopyParent;

    public RuntimeSector CurrentSectorObject
    {
        get
        {
            return AllCreatedSectors.FirstOrDefault(x => x.SectorIndex == GalaxyManager.Instance.GetCurrentSectorIndex());
        }
    }

    void Start()
    {
        GenerateSector(GameData.Instance.GalaxyConfigPrefab.GetSectorInfo(0), 0, 0);
        GenerateSector(GameData.Instance.GalaxyConfigPrefab.GetSectorInfo(1), 0, 1);
        MainCamera.SetToken(new SectorViewLogicToken());
    }


    void Update()
    {

    }

    /// <summary>
    /// If a sector with this index already exists it is returned and info and seed are ignored, so
    /// each index is generated at most once.
    /// </summary>
    public RuntimeSector GenerateSector(SectorInfo info, int seed, int index)
    {
        var existingSector = AllCreatedSectors.FirstOrDefault(x => x.SectorIndex == index);
        if (existingSector != null)
        {
            return existingSector;
        }

        var newSector = SectorGenerator.GenerateSingleSector(info, seed, index, 1, 1);
        newSector.transform.SetParent(transform);
        AllCreatedSectors.Add(newSector);
        return newSector;
    }

    /// <summary>
    /// Only the matching system in the current sector is expanded, and the rest collapse on their
    /// next Update. Every system is unhidden and reactivated, which runs OnEnable for those that
    /// were inactive.
    /// </summary>
    public void ZoomToSystem(int systemIndex)
    {
        var all = AllCreatedSectors.SelectMany(x => x.Systems).ToArray();
        for (int c = 0; c < all.Length; c++)
        {
            all[c].ExpandedState = all[c].SystemIndex == systemIndex && all[c].SectorIndex == GalaxyManager.Instance.GetCurrentSectorIndex();
            all[c].SetHidden(false);
            all[c].gameObject.SetActive(true);
            // Indexing both model lists by the RuntimePlanets count works because
            // CreateExpandedStateObject adds one of each per planet.
            for (int i = 0; i < all[c].RuntimePlanets.Count; i++)
            {
                all[c].HighPolyPlanets[i].SetActive(false);
                all[c].LowPolyPlanets[i].SetActive(true);
            }
        }

        AllCreatedSectors.ForEach(x => x.HideConnections(false));

        MainCamera.SetToken(new SectorViewLogicToken());
    }

    public IZoomable[] GetSnapHints()
    {
        return AllCreatedSectors.SelectMany(x => x.Systems).Select(x => x as IZoomable).ToArray();
    }

    /// <summary>
    /// Uses the current system from GalaxyManager, so the current sector must already exist. All
    /// boss indicators are hidden, only that system stays active, and the current sector switches
    /// to high-poly models.
    /// </summary>
    public void ZoomToPlanet(int planetIndex)
    {
        int systemIndex = GalaxyManager.Instance.GetCurrentSystemIndex();

        var systemObject = CurrentSectorObject.Systems[systemIndex];

        var all = AllCreatedSectors.SelectMany(x => x.Systems).ToArray();
        for (int c = 0; c < all.Length; c++)
        {
            all[c].SetHidden(true);
            all[c].gameObject.SetActive(all[c].SystemIndex == systemIndex && all[c].SectorIndex == GalaxyManager.Instance.GetCurrentSectorIndex());
        }

        var currentSectorIndex = GalaxyManager.Instance.GetCurrentSectorIndex();
        for (int i = 0; i < AllCreatedSectors.Count; i++)
        {
            AllCreatedSectors[i].HideConnections(AllCreatedSectors[i].SectorIndex != currentSectorIndex);
        }

        CurrentSectorObject.Systems.SelectMany(x => x.LowPolyPlanets).ToList().ForEach(x => x.SetActive(false));
        CurrentSectorObject.Systems.SelectMany(x => x.HighPolyPlanets).ToList().ForEach(x => x.SetActive(true));

        MainCamera.SetToken(new SystemViewLogicToken());
        CurrentSectorObject.HideConnections(true);
    }
}
