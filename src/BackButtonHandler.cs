using UnityEngine;

/// <summary>
/// On Escape, runs the registered back action, or toggles pause when there is none.
/// </summary>
public class BackButtonHandler : MonoBehaviour
{
    // Use this for initialization
	void Start () {
        // Clears any back action left over from an earlier screen.
        GameData.Instance.setAndroidBackButtonAction(null);
	}

    // Update is called once per frame
    virtual protected void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            
            if (!GameData.Instance.executeAndroidBackButtonAction())
            {
                    LevelController.Instance.pauseScreen.togglePause();

            }
        }
    }
}
