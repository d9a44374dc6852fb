using UnityEngine;

/// <summary>
/// Inspector-edited place of one base slot. An AbsolutePosition of (-1000, -1000, -1000) means
/// the slot is placed relative to the base center instead.
/// </summary>
[System.Serializable]
public class SlotConfig
{
    public int Tier = 1;
    public BaseSlotType Type;
    public Vector3 AbsolutePosition = new Vector3(-1000, -1000, -1000);
    public Vector3 BaseCenterOffset;
    public Vector3 PositionOffset;
    public Vector3 Rotation;
    public Vector3 BuildingRotation;
}
