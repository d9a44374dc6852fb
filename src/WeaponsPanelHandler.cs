/*
 * Extends the skills panel for weapons. A skill counts as equipped when its AssociatedSpecsId
 * matches the active weapon's id. The equip button writes the selected weapon to GameData and
 * saves. The default selection is the equipped weapon, which is scrolled into view.
 */
using UnityEngine;
using UnityEngine.UI;


public class WeaponsPanelHandler : SkillsPanelHandler
{
	public DisableableButton EquipButton;
	public GameObject EqippedIndicator;
	public ScrollToObjectHandler ScrollToObject;
	
	protected override bool isSkillEquipped (Skill skill)
	{
		// The ids are compared as strings, so AssociatedSpecsId must match the id's ToString text
		// exactly.
		return skill.AssociatedSpecsId == GameData.Instance.getActiveWeapon().id.ToString();
	}
	
	public void EquipButtonClicked ()
	{
		WeaponIds weaponId = ListConfig<WeaponSpecs, WeaponIds>.getIdByStringId(selectedSkill.AssociatedSpecsId);
		GameData.Instance.setActiveWeapon(weaponId);
		GameData.Instance.savePlayerData();
		refresh();
	}
	
	protected override void refresh ()
	{
		base.refresh();
		bool isLocked = selectedSkill.IsLocked();
		// The equip widgets update only once Start has marked the panel initialized.
		if (isInitialized)
		{
			bool equipped = isSkillEquipped(selectedSkill);
			EquipButton.gameObject.SetActive(!equipped);
			EqippedIndicator.gameObject.SetActive(equipped);
			
			// A locked weapon that is not equipped shows the equip button, but disabled.
			EquipButton.SetState(!equipped && !isLocked);
		}
	}

	protected override void OnEnable ()
	{
		base.OnEnable();

		SWRVE.SendEvent("menu.enterWeapons", null);
		SWRVE.SendUserAttributes(false);

	}

	protected override void selectDefaultSkill()
	{
		// If several buttons match, the last one wins. If none matches, the first button is used.
		int equippedIdx = -1;
		for (int i = 0; i < skillButtonHandlers.Count; i++)
		{
			SkillButtonHandler currentButton = skillButtonHandlers[i];
			if(isSkillEquipped(currentButton.GetSkill()))
			{
				equippedIdx = i;
			}
		}
		if(equippedIdx == -1)
		{
			equippedIdx = 0;
		}
		skillButtonHandlers[equippedIdx].ForceSelect();
		scrollToIndex(equippedIdx);
	}

	protected void scrollToIndex(int Idx)
	{
		// If no ScrollToObjectHandler is assigned, the strip is not moved.
		if( ScrollToObject != null )
		{
			ScrollToObject.ScrollHorizontally(skillButtonHandlers[ Idx ].gameObject.GetComponent<RectTransform>() );
		}
	}
}
