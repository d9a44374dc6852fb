using UnityEngine;

/// <summary>
/// The base's first-visit tutorial, on the scene object "InGameTutorial": it names the building
/// the player is guided to build and shows its hint until the BaseController marks the tutorial
/// as seen.
/// </summary>
public class BaseBuildingInGameTutorial : MonoBehaviour
{
    [Tooltip("Building the player is guided to build first")]
    public BaseBuildingType TutorialBuilding = BaseBuildingType.BUILDING_STANDARD_B;
    [Tooltip("Hint shown while the tutorial runs")]
    public GameObject Hint;

    public void SetRunning(bool running)
    {
        if (Hint != null)
        {
            Hint.SetActive(running);
        }
    }
}
