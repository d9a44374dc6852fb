/*
 * Camera token that each frame eases the camera toward a fixed offset from the zoomed object's
 * centre, fixes its angle and field of view, and fades the zoom button as it nears.
 */
using UnityEngine;

public class SectorViewLogicToken : LogicToken
{
    private Vector3 targetPosition;
    private readonly Vector3 cameraConstraintVector = new Vector3(0, 116, -165);
    public Vector3 Offset;

    public override bool IsFinished { get { return false; } }

    public override void Update(GameObject obj)
    {
        IZoomable zoomedObject = GalaxyManager.Instance.GetCurrentZoomedObject();
        if(zoomedObject != null)
        {

            targetPosition = zoomedObject.ZoomCenter + cameraConstraintVector + Offset;
            // Wider screens shift less: at 16:9 the configured offset is divided by about 1.78.
            float aspectRatioFactor = (float)Screen.width / (float)Screen.height;
            targetPosition += obj.transform.up * GameData.Instance.GalaxyConfigPrefab.GalaxyVerticalOffset / aspectRatioFactor;

            // Jumps straight to the target while the time since the view switch is below 0.2, then
            // eases slowly.
            obj.transform.position =
                Vector3.Lerp(obj.transform.position,
                              targetPosition,
                               GalaxyManager.Instance.TimeFromViewSwitch < 0.2f ? 1f : Utils.UnscaledDeltaLerp * 0.1f * GalaxyManager.Instance.InterpolationSwipeMultiplier);

            obj.transform.eulerAngles = new Vector3(35.1f, -0.2f, 0.0f);
            obj.GetComponent<Camera>().fieldOfView = 35;

            // Alpha is 1 at the target and 0.5 one unit away.
            float zoomAlpha = 1f / (Vector3.Distance(obj.transform.position, targetPosition) + 1f);

            GalaxyManager.Instance.GalaxyUiHandler.ZoomButton.GetComponent<ZoomButton>().SetAlpha(zoomAlpha);
        }
    }
}
