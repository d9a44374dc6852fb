using UnityEngine;

public class BaseBuildingBackButtonHandler : BackButtonHandler {
    protected override void Update()
    {
		// Runs the back action only when GameData reports it did not handle the key itself.
		if (Input.GetKeyDown(KeyCode.Escape) && !GameData.Instance.executeAndroidBackButtonAction()) {
            // Pause By this button if Pause Window is open
            GameObject g = GameObject.Find("PauseBase");
            if (g != null)
            {
                g.GetComponent<PauseScreenHandler>().togglePause();
                return;
            }

            // Else Interact With UI
            BaseController baseController = GameObject.Find("BaseController").GetComponent<BaseController>();
            baseController.ShowExitToMenuPopup();
        }
    }
}
