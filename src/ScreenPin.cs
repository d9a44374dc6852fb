/*
 * Moves a planet or system marker into a fixed layout in system view. Start records the resting
 * scale and computes two target positions from the screen's aspect ratio. Update eases the object
 * toward whichever target fits the current selection and restores the scale in other views.
 * Objects with a negative PlanetIndex return to PositionToRestore outside system view.
 */
using UnityEngine;

public class ScreenPin : MonoBehaviour, IGalaxyObject, IZoomable
{

    public Vector3 ZoomCenter
    {
        get;
        private set;
    }

    public float ZoomDistance
    {
        get;
        private set;
    }

    public IGalaxyObject ParentGalaxyObject
    {
        get;
        private set;
    }

    public Vector3 PositionToRestore;
    public Vector3 ScaleToRestore;

    public int SectorIndex { get; set; }
    public int SystemIndex { get; set; }
    public int PlanetIndex { get; set; }
    public int AbsoluteSystemIndex { get; set; }

    private Vector3 transformedPosition;

    private Vector3 positionToPinNotSelected;
    private Vector3 positionToPinSelected;

    /// <summary>
    /// The selected position applies only when the current planet, system and sector indices all
    /// match this pin's.
    /// </summary>
    private Vector3 positionToPin
    {
        get
        {
            if (GalaxyManager.Instance.GetCurrentPlanetIndex() == PlanetIndex && GalaxyManager.Instance.GetCurrentSystemIndex() == SystemIndex && GalaxyManager.Instance.GetCurrentSectorIndex() == SectorIndex)
            {
                return positionToPinSelected;
            }
            else
            {
                return positionToPinNotSelected;
            }
        }
    }

    void Start()
    {
        ScaleToRestore = transform.localScale;
        transformedPosition = transform.position;
        CalculatePositionToPin();
    }

    /// <summary>
    /// Computed once, using the aspect ratio at that time. At 16:9 with 4 planets, index 0 gives
    /// angle 0 and (7, 0, 60) * 2 = (14, 0, 120), then x times 1.7 * 1.78 / 2 ≈ 1.51, giving about
    /// 21.2.
    /// </summary>
    void CalculatePositionToPin()
    {
        var planetCount = GameData.Instance.GalaxyConfigPrefab.GetPlanetCount(SectorIndex, SystemIndex);
        if (PlanetIndex >= 0)
        {
            positionToPinSelected = Vector3.forward * 14f;

            var angle = (float)PlanetIndex / (float)planetCount * Mathf.PI * 2f;
            var dir = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)).normalized;

            positionToPinNotSelected = dir * 7f + Vector3.forward * 60f;
            positionToPinNotSelected *= 2.0f;
            positionToPinNotSelected.x *= 1.7f * Screen.width / Screen.height / 2;
        }
        else
        {
            positionToPinNotSelected = new Vector3(-1.8f * Screen.width / Screen.height / 1.77f, 0.9f, 8) * 10;
        }
    }

    void Update()
    {
        Vector3 pinnedPosition;

        if (GetPinnedPosition(out pinnedPosition))
        {
            transform.localScale = PlanetIndex >= 0 ? Vector3.one * 0.7f : Vector3.one;
            // A factor of 1 snaps straight to the target during the first 0.2 of
            // TimeFromViewSwitch; after that the pin eases.
            transformedPosition = Vector3.Lerp(transformedPosition, pinnedPosition, GalaxyManager.Instance.TimeFromViewSwitch < 0.2f ? 1 : Utils.UnscaledDeltaLerp * 0.2f);
            transform.position = transformedPosition;
        }
        else
        {
            transform.localScale = ScaleToRestore;
        }
    }

    /// <summary>
    /// Returns false, leaving the position untouched, only for planet pins outside system view or
    /// when no GalaxyManager exists; system pins snap to PositionToRestore.
    /// </summary>
    bool GetPinnedPosition(out Vector3 position)
    {
        if (GalaxyManager.Instance != null)
        {
            if (GalaxyManager.Instance.GetCurrentViewType() == GalaxyManager.ViewType.SystemView)
            {
                position = positionToPin;
                return true;
            }
            else if (PlanetIndex < 0)
            {
                transform.position = PositionToRestore;
                transformedPosition = PositionToRestore;
                position = PositionToRestore;
                return true;
            }
        }

        position = Vector3.zero;
        return false;
    }
}
