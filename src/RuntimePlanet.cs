using UnityEngine;

/// <summary>
/// One planet on the galaxy map, made by RuntimeSectorSystem; its planet models are its children.
/// </summary>
public class RuntimePlanet : MonoBehaviour, IGalaxyObject
{
    public IGalaxyObject ParentGalaxyObject { get; set; }
    public int SectorIndex { get; set; }
    public int SystemIndex { get; set; }
    public int PlanetIndex { get; set; }
    public int AbsoluteSystemIndex { get; set; }

    public Vector3 ZoomCenter
    {
        get { return transform.position; }
    }

    public float ZoomDistance { get; set; }
}
