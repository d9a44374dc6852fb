using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One sector on the galaxy map: the parent of its systems, built by SectorGenerator.
/// </summary>
public class RuntimeSector : MonoBehaviour, IGalaxyObject
{
    public List<RuntimeSectorSystem> Systems = new List<RuntimeSectorSystem>();
    public DottedLink[] ConnectionLines = new DottedLink[0];

    private bool connectionsHidden;

    public int SectorIndex { get; set; }
    public int SystemIndex { get { return -1; } }
    public int PlanetIndex { get { return -1; } }
    public int AbsoluteSystemIndex { get { return -1; } }

    public IGalaxyObject ParentGalaxyObject
    {
        get { return null; }
    }

    /// <summary>
    /// The middle of the sector's systems.
    /// </summary>
    public Vector3 ZoomCenter
    {
        get
        {
            if (Systems.Count == 0)
            {
                return transform.position;
            }

            var sum = Vector3.zero;
            for (int i = 0; i < Systems.Count; i++)
            {
                sum += Systems[i].transform.position;
            }
            return sum / Systems.Count;
        }
    }

    public float ZoomDistance
    {
        get { return 0; }
    }

    public void HideConnections(bool hide)
    {
        connectionsHidden = hide;
        UpdateConnectionLines();
    }

    /// <summary>
    /// Line i leads on from system i, so it shows once that system is completed (and the
    /// connections are not hidden).
    /// </summary>
    public void UpdateConnectionLines()
    {
        for (int i = 0; i < ConnectionLines.Length; i++)
        {
            if (ConnectionLines[i] == null)
            {
                continue;
            }

            bool visible = !connectionsHidden && GalaxyManager.Instance != null && GalaxyManager.Instance.IsSystemCompleted(i, SectorIndex);
            ConnectionLines[i].gameObject.SetActive(visible);
        }
    }
}
