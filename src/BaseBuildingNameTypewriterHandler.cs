using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class BaseBuildingNameTypewriterHandler : MonoBehaviour
{
	public BaseController BaseController;

	public IngameTextHandler BuildingTypewriter;

	private void Start()
	{
		// Subscribe and unsubscribe use the same condition so the handler is removed only when it
		// was added.
		if (BaseController != null && BuildingTypewriter != null && BaseController.ControllerMode == BaseControllerMode.MODE_STANDARD)
		{
			BaseController.OnBuildingTypewriterUpdateAction += new Action(TypewriterUpdate);
		}
	}

	private void OnDestroy()
	{
		if (BaseController != null && BuildingTypewriter != null && BaseController.ControllerMode == BaseControllerMode.MODE_STANDARD)
		{
			BaseController.OnBuildingTypewriterUpdateAction -= new Action(TypewriterUpdate);
		}
	}

	private void TypewriterUpdate()
	{
		int slotIndexSelectedByPlayer = BaseController.GetSlotIndexSelectedByPlayer();
		if (slotIndexSelectedByPlayer != -1)
		{
			BaseSlot baseSlot = BaseController.SlotList[BaseController.GetSlotIndexSelectedByPlayer()];
			foreach (BuildingConfig item in BaseBuildingConfig.Instance.BuildingsConfiguration)
			{
				// Only enabled configs whose level list length matches MaximumBuildLevel and whose
				// type matches the slot are used; the first match wins.
				if (!item.Enabled || item.MaximumBuildLevel != item.BuildLevels.Count || item.Type != baseSlot.BuildingType)
				{
					continue;
				}
				string text = Localizer.text(item.Name);
				string text2 = string.Empty;
				RectTransform component = BuildingTypewriter.gameObject.transform.GetChild(0).GetComponent<RectTransform>();
				component.sizeDelta = new Vector2(0f, component.sizeDelta.y);
				// Reparents the label to the selected building and floats it 4 units above.
				BuildingTypewriter.gameObject.transform.SetParent(baseSlot.Object.transform);
				BuildingTypewriter.gameObject.transform.localPosition = Vector3.zero + Vector3.up * 4f;
				int num = baseSlot.Level;
				// A slot under construction shows the level being built, e.g. level 2 building
				// reads level 3.
				if (baseSlot.State == BaseSlotState.STATE_BUILDING)
				{
					num++;
					text2 = Localizer.text("BASE_BUILD_BUILDING") + " ";
				}
				string text3 = text.ToUpper();
				if (baseSlot.Type != BaseSlotType.TYPE_DRONE)
				{
					text3 = text3 + " " + string.Format(Localizer.text("BASE_BUILD_LEVEL"), num);
				}
				if (baseSlot.State == BaseSlotState.STATE_DESTROYED)
				{
					text3 = string.Format(Localizer.text("BASE_BUILD_BLDG_DESTROYED"), text.ToUpper());
				}
				else if (baseSlot.IsDisabled)
				{
					text3 = text3 + " " + Localizer.text("BASE_BUILD_DISABLED");
				}
				BuildingTypewriter.setText(text2 + text3, true);
				// A level of 0 means nothing is built yet, so the label is detached and emptied
				// after all.
				if (num == 0)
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
