/*
 * While enabled, shows each slot's children tagged BaseBuilding and enables the renderer of any
 * child named Buildings; disabling hides them again.
 */
using UnityEngine;

public class BaseInMenuShowHideSlotBuildings : MonoBehaviour {

	public BaseController BC;

	public void OnEnable() {
		ChangeStateOfBuildingsAndSlots(true);
	}

	public void OnDisable() {
		ChangeStateOfBuildingsAndSlots(false);
	}

	private void ChangeStateOfBuildingsAndSlots(bool State) {
		foreach (BaseSlot Slot in BC.SlotList) {
			// Only direct children of each slot object are checked.
			foreach(Transform child in Slot.Object.transform) {
				if(child.gameObject.tag.Equals("BaseBuilding")) {
					child.gameObject.SetActive(State);
				}
				else if(child.gameObject.name.Equals("Buildings")) {
					child.gameObject.GetComponent<MeshRenderer>().enabled = State;
				}
			}
		}
	}

}
