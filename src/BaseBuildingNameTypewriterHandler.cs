/*
 * Shows the name, level and state of the player's selected base slot as a typewriter label
 * floating above that slot. It listens to the base controller's typewriter update event only in
 * standard mode. On each update it finds the matching building config, re-parents the label to the
 * slot and rewrites its text, or clears and detaches the label when no slot is selected.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class BaseBuildingNameTypewriterHandler : MonoBehaviour
{
	public BaseController BaseController;

	public IngameTextHandler BuildingTypewriter;

	private void Start()
	{
		if (BaseController != null && BuildingTypewriter != null && BaseController.ControllerMode == BaseControllerMode.MODE_STANDARD)
		{
			BaseController.OnBuildingTypewriterUpdateAction += new Action(TypewriterUpdate);
		}
	}

	private void OnDestroy()
	{
		// Uses the same condition as Start so the handler is removed only when it was added; a new
		// Action for the same method and target equals the registered delegate.
		if (BaseController != null && BuildingTypewriter != null && BaseController.ControllerMode == BaseControllerMode.MODE_STANDARD)
		{
			BaseController.OnBuildingTypewriterUpdateAction -= new Action(TypewriterUpdate);
		}
	}

	private void TypewriterUpdate()
	{
		int slotIndexSelectedByPlayer = BaseController.GetSlotIndexSelectedByPlayer();
		// -1 means no slot is selected.
		if (slotIndexSelectedByPlayer != -1)
		{
			BaseSlot baseSlot = BaseController.SlotList[BaseController.GetSlotIndexSelectedByPlayer()];
			foreach (BuildingConfig item in BaseBuildingConfig.Instance.BuildingsConfiguration)
			{
				// A config is used only if it is enabled, its maximum build level equals its count
				// of defined levels, and its type matches the slot's building; the first match
				// wins.
				if (!item.Enabled || item.MaximumBuildLevel != item.BuildLevels.Count || item.Type != baseSlot.BuildingType)
				{
					continue;
				}
				string buildingName = Localizer.text(item.Name);
				string statePrefix = string.Empty;
				RectTransform labelRect = BuildingTypewriter.gameObject.transform.GetChild(0).GetComponent<RectTransform>();
				labelRect.sizeDelta = new Vector2(0f, labelRect.sizeDelta.y);
				// Parenting to the slot makes the local offset of 4 units up place the label above
				// that slot.
				BuildingTypewriter.gameObject.transform.SetParent(baseSlot.Object.transform);
				BuildingTypewriter.gameObject.transform.localPosition = Vector3.zero + Vector3.up * 4f;
				int shownLevel = baseSlot.Level;
				// A slot under construction shows the level being built, e.g. level 2 in progress
				// displays level 3 with the building prefix.
				if (baseSlot.State == BaseSlotState.STATE_BUILDING)
				{
					shownLevel++;
					statePrefix = Localizer.text("BASE_BUILD_BUILDING") + " ";
				}
				string label = buildingName.ToUpper();
				if (baseSlot.Type != BaseSlotType.TYPE_DRONE)
				{
					label = label + " " + string.Format(Localizer.text("BASE_BUILD_LEVEL"), shownLevel);
				}
				// Destroyed replaces the whole label, dropping the level, though the building
				// prefix is still prepended.
				if (baseSlot.State == BaseSlotState.STATE_DESTROYED)
				{
					label = string.Format(Localizer.text("BASE_BUILD_BLDG_DESTROYED"), buildingName.ToUpper());
				}
				else if (baseSlot.IsDisabled)
				{
					label = label + " " + Localizer.text("BASE_BUILD_DISABLED");
				}
				BuildingTypewriter.setText(statePrefix + label, true);
				// A shown level of 0 clears the text just set and detaches the label.
				if (shownLevel == 0)
				{
					TypeWriterClear();
				}
				break;
			}
		}
		else
		{
			TypeWriterClear();
		}
	}

	private void TypeWriterClear()
	{
		BuildingTypewriter.gameObject.transform.SetParent(null);
		BuildingTypewriter.setText(string.Empty, true);
	}
}
