/*
 * Shows the hologram child only while the progress indicator points at a boss planet and the
 * galaxy is in system view, and publishes the most recently awakened instance for the camera token
 * to position.
 */
using UnityEngine;

public class BossHologram : MonoBehaviour {
    public Camera MainCamera;
    public GameObject HologramSubObject;

    public static BossHologram Active { get; private set; }

    void Awake() {
        Active = this;
        
        if (MainCamera == null)
        {
            MainCamera = CameraMain.main;
            Camera subcameraCheck = CameraMain.main.gameObject.GetComponentInChildren<Camera>();
            if (subcameraCheck != null)
            {
                MainCamera = subcameraCheck;
            }
        }
    }

	void LateUpdate () {
        // When either singleton is missing, the hologram's visibility is left as it was.
        if (PlanetProgressIndicator.Active != null && GalaxyManager.Instance != null) {
            if (PlanetProgressIndicator.Active.IsIndicatingBossPlanet && GalaxyManager.Instance.GetCurrentViewType() == GalaxyManager.ViewType.SystemView)
            {
                HologramSubObject.SetActive(true);
            }
            else
            {
                HologramSubObject.SetActive(false);
            }
        }

    }
}
