/*
 * Positions the in-game action buttons and joystick to match the chosen control scheme.
 * updateLayout picks a named layout object from the control type and copies its RectTransform onto
 * the action-button container. It then copies onto each button, by child index, and places the
 * attack button. The joystick is shown for every scheme except tap-to-move.
 */
using UnityEngine;
using UnityEngine.UI;

public class IngameActionPanel : MonoBehaviour
{
	public GameObject joystickPlacer;
	public GameObject actionButtons;

    void Start()
    {
        updateLayout();
        GameData.Instance.setRootWindowOnStack(this.gameObject);
    }

    void Update ()
    {
	    
    }

	private void CopyRectTransform(GameObject dstObject, GameObject srcObject)
    {
        RectTransform dstRs = dstObject.GetComponent<RectTransform>();
        RectTransform srcRs = srcObject.GetComponent<RectTransform>();
        // If either object has no RectTransform, it is left unchanged.
        if (!dstRs || !srcRs)
        {
            return;
        }

        dstRs.anchoredPosition = srcRs.anchoredPosition;
        dstRs.sizeDelta = srcRs.sizeDelta;
        dstRs.anchorMin = srcRs.anchorMin;
        dstRs.anchorMax = srcRs.anchorMax;
        dstRs.pivot = srcRs.pivot;
    }

	public void updateLayout()
	{
		string layoutName;
		// True only for the tap-to-move fallback. There the buttons stay under their layout group
		// instead of being placed by hand.
		bool ignoreLocalLayout = false;
		switch(GameData.Instance.getControlsType())
		{
		case ControlsType.CONTROLS_STICK_ATTACK_BUTTON:
			layoutName = "LayoutStickAttackButton";
			break;
		case ControlsType.CONTROLS_STICK_AUTO_ATTACK:
			layoutName = "LayoutStickAutoAttack";
			break;
		default:
			layoutName = "LayoutTapToMove";
			ignoreLocalLayout = true;
			break;
		}

		if (actionButtons)
		{
			// The layout template is found by name anywhere in the loaded scene. If none is found,
			// the buttons are left where they are.
			GameObject actionButtonsLayout = GameObject.Find(layoutName);
			if (actionButtonsLayout)
			{
				//	Put the actionButtonsLayout parent into position
				CopyRectTransform(actionButtons, actionButtonsLayout);

				//	Now copy all buttons
				int childrenCount = actionButtons.transform.childCount;
				// Child i of the container copies child i of the template, so the template needs
				// at least as many children as there are buttons.
				for (int i = 0; i < childrenCount; ++i)
				{
					Transform currentButton = actionButtons.transform.GetChild(i);
					currentButton.GetComponent<LayoutElement>().ignoreLayout = !ignoreLocalLayout;
					CopyRectTransform(currentButton.gameObject, actionButtonsLayout.transform.GetChild(i).gameObject);
				}

				GameObject AttackButton = GameObject.Find("AttackButton");
				if (AttackButton)
				{
					// The fifth template child marks the attack button spot. Templates with fewer
					// children move it to x = -9999, off screen.
					if (actionButtonsLayout.transform.childCount >= 5)
					{
						AttackButton.transform.position = actionButtonsLayout.transform.GetChild(4).position;
					}
					else
					{
						AttackButton.transform.position = new Vector2(-9999, 0);
					}
				}
			}
		}

		if (joystickPlacer)
		{
			joystickPlacer.SetActive(GameData.Instance.getControlsType() != ControlsType.CONTROLS_TAP);
		}
	}
}
