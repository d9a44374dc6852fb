/*
 * Turns a click or tap on a built building into activation of its base slot. OnMouseUpAsButton
 * finds BaseController on first use. It activates the slot handler only in standard mode, for a
 * slot holding a building, when the base is not under attack, taps are not tutorial-locked and the
 * pointer is not over UI.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class BaseBuildingBuildingTouchControll : MonoBehaviour {

	/// <summary>
	/// -1 means no slot is assigned, and clicks are then ignored.
	/// </summary>
	public Int32 ParentSlotId = -1;

    private BaseController BaseController;
	private BaseSlotActivityHandler SlotActivityHandler;

	public void SetParentSlotId(Int32 ParentSlotIndex)
	{
		this.ParentSlotId = ParentSlotIndex;
	}

	public void SetSlotActivityHandler(BaseSlotActivityHandler SlotHandler)
	{
		this.SlotActivityHandler = SlotHandler;
	}

	public void OnMouseUpAsButton()
	{
        if (this.BaseController == null) {
            this.BaseController = GameObject.Find("BaseController").GetComponent<BaseController>();
        }

        if (this.BaseController.ControllerMode == BaseControllerMode.MODE_STANDARD) {
			if (this.ParentSlotId > -1) {
				if (this.BaseController.SlotList[this.ParentSlotId].BuildingType != BaseBuildingType.BUILDING_NONE) {
					if (!this.BaseController.IsBaseUnderAttack()) {
						if (this.SlotActivityHandler != null) {
							if (!this.BaseController.GetIsTutorialTapLocked ()) {
								Boolean isTouched = false;
								// With one touch the UI check uses that finger, with no touches it
								// checks the mouse pointer, and two or more touches never
								// activate.
								if (Input.touchCount == 1) {
									isTouched = !EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
								} else if (Input.touchCount == 0) {
									isTouched = !EventSystem.current.IsPointerOverGameObject();
								}

								if (isTouched) {
									this.SlotActivityHandler.SetSlotActiveFromBuilding();
								}
							}
						}
					}
				}
			}
        }
    }
}
