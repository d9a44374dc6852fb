/*
 * Holds one base slot's layout, building, level, build and grind timing, and health. The config
 * constructor lays out a fresh slot, and OverwriteSlotData then applies saved progress and looks
 * up the maximum level.
 */
using System;
using UnityEngine;

[System.Serializable]
public class BaseSlot
{
    public GameObject Object;
    public int Id;
    public int Tier;
    public BaseBuildingType BuildingType;
    public BaseSlotState State;
	public BaseSlotState LastState;
    public string Name;
    public BaseSlotType Type;
    public int Level;
	public int LastLevel;
	/// <summary>
	/// Stays -1 until a built slot finds its building config.
	/// </summary>
	public int MaxLevel = -1;
    public long BuildTimeStart = -1;
    public long BuildTimeEnd = -1;
	public long GrindTimeStart = -1;
	public bool IsGrinding;
	public long LastBuildTimeEnd = -1;
	public long GrindTimeEnd = -1;
	public long GrindPauseTotal;
	public long GrindStartOverride = -1;
	public long GrindEndOverride = -1;
	public float MaxHealth = -1f;
	public float CurrentHealth = -1f;
	public bool IsDisabled;
	public Vector3 Position;
	public Vector3 Rotation;
	public Vector3 BuildingRotation;

	public BaseSlot()
	{
	}

	public BaseSlot(int Index, SlotConfig Config, bool IsInMenu = false)
    {
        this.Id = Index;
		this.Tier = Config.Tier;
		// A tier of 0 is logged and changed to 1.
		if (Tier == 0) {
			Debug.LogError ("BaseSlot " + Index + " Tier can't be 0 - Changed to 1");
			Tier = 1;
		}
        this.Name = "Slot" + Index;
        this.Type = Config.Type;
        this.Level = 0;
		// An absolute position of (-1000,-1000,-1000) means none was set, so the position is built
		// from the base center plus both offsets.
		if (Config.AbsolutePosition == new Vector3 (-1000, -1000, -1000)) {
			this.Position = BaseBuildingConfig.Instance.BaseCenter + Config.BaseCenterOffset + Config.PositionOffset;
		}
		else {
			this.Position = Config.AbsolutePosition;
		}
		// Slots shown in the menu are shifted by a shared offset.
		if (IsInMenu) {
			this.Position = this.Position + BaseBuildingConfig.Instance.BaseInMenuSlotsPositionOffset;
		}
		this.Rotation = Config.Rotation;
		this.BuildingRotation = Config.BuildingRotation;
    }

    /// <summary>
    /// Copies saved state over the slot; Id, Name, Position, the rotations and MaxHealth keep their
    /// constructor values.
    /// </summary>
    public void OverwriteSlotData(BaseBuilderSlotData SavedSlot)
    {
        this.Tier = SavedSlot.Tier;
        this.BuildingType = SavedSlot.BuildingType;
        this.State = SavedSlot.State;
		this.LastState = SavedSlot.LastState;
        this.Type = SavedSlot.Type;
        this.Level = SavedSlot.Level;
        this.BuildTimeStart = SavedSlot.BuildTimeStart;
        this.BuildTimeEnd = SavedSlot.BuildTimeEnd;
		this.LastBuildTimeEnd = SavedSlot.LastBuildTimeEnd;
		this.GrindTimeStart = SavedSlot.GrindTimeStart;
		this.IsGrinding = SavedSlot.IsGrinding;
		this.GrindTimeEnd = SavedSlot.GrindTimeEnd;
		this.GrindPauseTotal = SavedSlot.GrindPauseTotal;
		this.GrindStartOverride = SavedSlot.GrindStartOverride;
		this.GrindEndOverride = SavedSlot.GrindEndOverride;
		this.CurrentHealth = SavedSlot.CurrentHealth;
		this.IsDisabled = SavedSlot.IsDisabled;
		// MaxLevel comes from the first enabled building config with a matching type. At level 0,
		// or when no config matches, it keeps its previous value, which is -1 by default.
		if (Level >= 1) {
			foreach (BuildingConfig Config in BaseBuildingConfig.Instance.BuildingsConfiguration) {
				if (!Config.Enabled) {
					continue;
				}
				if (BuildingType == Config.Type) {
					this.MaxLevel = Config.MaximumBuildLevel;
					break;
				}
			}
		}
    }
}
