/*
 * Lets the player choose which active-skill slot receives a skill. SetSkill and
 * SetMainCanvasRaycaster must be called before the popup is enabled, because OnEnable reads both.
 * While the popup is open, it fills each slot button with the currently equipped skill, blocks
 * clicks on the main canvas and routes the Android back button to ClosePopup. Clicking a slot
 * saves the choice to GameData, closes the popup and raises SkillEquipped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupSelectEquipSlot : MonoBehaviour
{
    public List<EquipSlotButton> EquipSlotButtons;
    public Text SelectSlotText;
    private GraphicRaycaster mainCanvasGraphicRaycaster;

    public event System.Action SkillEquipped;

    private Skill skill;

    protected virtual void Awake()
    {
        for (int i = 0; i < EquipSlotButtons.Count; i++)
        {
            // Each listener gets its own copy of the index. Capturing i directly would give every
            // listener the same final value.
            int index = i;
            
            EquipSlotButtons[i].GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                 equipSkill(index);
            });
        }
    }

    public void SetSkill(Skill skill)
    {
        this.skill = skill;
    }
    
    protected virtual void equipSkill(int slotId)
    {
       // The skill's spec string id is converted to a SkillIds value, which is what GameData
       // stores per slot.
       SkillIds skillId = ListConfig<SkillSpecs, SkillIds>.getIdByStringId(skill.AssociatedSpecsId);
       GameData.Instance.setActiveSkill(slotId, skillId);
       ClosePopup();
        
       if(SkillEquipped != null)
       {
           SkillEquipped();
       }
    }
    
    public void SetMainCanvasRaycaster(GraphicRaycaster mainCanvasGraphicRaycaster)
    {
        this.mainCanvasGraphicRaycaster = mainCanvasGraphicRaycaster;
    }
    
    protected virtual void OnEnable()
    {
        // The active-skills array must have at least as many entries as there are slot buttons.
        SkillIds[] skills = GameData.Instance.getActiveSkills();
        
        for(int i = 0; i < EquipSlotButtons.Count; i++)
        {
            Skill skill = ListConfig<SkillSpecs, SkillIds>.getSpecs(skills[i]).skill;
            EquipSlotButtons[i].SetSkill(skill);
        }
        
        // Here skill is the field set by SetSkill; the loop's local skill is out of scope by this
        // point.
        SelectSlotText.text = string.Format("{0} {1}", Localizer.Instance.getLocalizedText("EQUIP_GEAR_DESCRIPTION"), skill.GetName());
        GameData.Instance.setAndroidBackButtonAction(ClosePopup);
        mainCanvasGraphicRaycaster.enabled = false;
    }
    
    protected virtual void OnDisable()
    {
        mainCanvasGraphicRaycaster.enabled = true;
    }
    
    public void ClosePopup()
    {
        GameData.Instance.setAndroidBackButtonAction(null);
        gameObject.SetActive(false);
    }
}
