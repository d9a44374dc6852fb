/*
 * Extends the skills panel to show whether the selected skill is equipped, and opens a
 * slot-selection popup to equip it. The popup's SkillEquipped event calls refresh, so the button
 * and the indicator update after a slot is chosen. Enabling the panel also sends a SWRVE event.
 */
using UnityEngine;
using System.Linq;

public class EquipmentPanelHandler : SkillsPanelHandler
{
	public DisableableButton EquipButton;
	public PopupSelectEquipSlot PopupSelectEquipSlot;
	public GameObject EqippedIndicator;

	protected override void Awake()
	{
		base.Awake();
		PopupSelectEquipSlot.SetMainCanvasRaycaster(GetComponentInParent<UnityEngine.UI.GraphicRaycaster>());
		PopupSelectEquipSlot.SkillEquipped += refresh;
	}

	protected override bool isSkillEquipped(Skill skill)
	{
		var activeSkills = GameData.Instance.getActiveSkills();
		var stringArray = new string[activeSkills.Length];
		for (int i = 0; i < activeSkills.Length; i++)
		{
			// Active skills are turned into strings and compared with the skill's
			// AssociatedSpecsId string.
			stringArray[i] = activeSkills[i].ToString();
		}
		return stringArray.Contains(skill.AssociatedSpecsId);
	}

	protected override void refresh()
	{
		base.refresh();

		if (isInitialized)
		{
			bool equipped = isSkillEquipped(selectedSkill);

			EquipButton.gameObject.SetActive(!equipped);
			EqippedIndicator.gameObject.SetActive(equipped);
			// When equipped, the button is hidden. When shown, it is usable only if the skill is
			// unlocked.
			EquipButton.SetState(!equipped && !selectedSkill.IsLocked());

		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		//SWRVE push
		SWRVE.SendEvent("menu.enterGear", null);
		SWRVE.SendUserAttributes(false);
	}

	public void EquipButtonClicked()
	{
		PopupSelectEquipSlot.SetSkill(selectedSkill);
		PopupSelectEquipSlot.gameObject.SetActive(true);
	}
}
