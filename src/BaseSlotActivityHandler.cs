using UnityEngine;

/// <summary>
/// Sits on a base slot's object and hands taps on the slot or its building to the BaseController.
/// </summary>
public class BaseSlotActivityHandler : MonoBehaviour
{
    public int SlotId = -1;
    public BaseController Controller;

    /// <summary>
    /// A tap on the slot's building selects the slot.
    /// </summary>
    public void SetSlotActiveFromBuilding()
    {
        Controller.SelectSlot(SlotId);
    }

    /// <summary>
    /// A tap on an empty slot selects it too (during the tutorial, SelectSlot takes only its slot).
    /// </summary>
    void OnMouseUpAsButton()
    {
        if (Controller.ControllerMode == BaseControllerMode.MODE_STANDARD
            && Controller.SlotList[SlotId].BuildingType == BaseBuildingType.BUILDING_NONE
            && !Controller.IsBaseUnderAttack())
        {
            Controller.SelectSlot(SlotId);
        }
    }
}
