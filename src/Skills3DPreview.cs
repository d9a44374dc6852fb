/*
 * Shows a 3D preview for the selected skill. Passive skills play an animation on the animated
 * pioneer character, which is recoloured when the skill is locked. Gear and weapon skills show
 * their own model with a scale-in tween. Locked skills use a tinted hologram material in both
 * cases. Every call to findModel also hides every model that doesn't belong to the skill.
 */
using System.Collections.Generic;
using UnityEngine;


public class Skills3DPreview : MonoBehaviour
{
	public List<Skill3DModel> Skill3dModels;
	public Animator pioneer;

	private Material lockedMaterial;
	private Material unlockedMaterial;

	private ObjectInputRotator objectInputRotator;

	protected virtual void Awake()
	{
		for (int i = 0; i < Skill3dModels.Count; ++i)
		{
			Skill3dModels[i].Initialize();
		}
		// new Material makes a copy, so the tint does not change the shared material asset.
		lockedMaterial = new Material(Resources.Load("Models/Materials/m_hologram_no_rim") as Material);
		lockedMaterial.color = new Color(0.15f, 0.83f, 1f);
		unlockedMaterial = Resources.Load("Materials/PlayerMaterialForUI") as Material;
	}

	public void SetSkill(Skill skill)
	{
		Skill3DModel foundModel = findModel(skill);
		PioneerSkills skills = GameData.Instance.getSkills();

		// A non-passive skill with no matching model changes nothing further, though findModel has
		// already hidden all models.
		if (foundModel != null && skill.Category != skills.PassiveSkill)
		{
            showGearOrWeaponModel(foundModel, skill);
		} else if(skill.Category == skills.PassiveSkill)
        {
            showPasiveSkillsModel(skill);
        } 
    }

	private Skill3DModel findModel(Skill skill)
	{
		Skill3DModel foundModel = null;
		for (int i = 0; i < Skill3dModels.Count; ++i)
		{
			// Every entry is checked, so if two entries match, the last one is returned and both
			// stay active.
			bool found = Skill3dModels[i].Skill == skill;
			if (found)
			{
				foundModel = Skill3dModels[i];
			}

			Skill3dModels[i].Model.SetActive(found);
		}

		return foundModel;
	}

	private void showPasiveSkillsModel(Skill skill)
    {
		bool locked = skill.IsLocked();

		Renderer[] rends = pioneer.GetComponentsInChildren<Renderer>();

		for (int i = 0; i < rends.Length; i++)
		{
			rends[i].material = locked ? lockedMaterial : unlockedMaterial;
		}

		pioneer.transform.parent.gameObject.SetActive(true);

		// The animator trigger is named by the skill's Id.
		pioneer.SetTrigger(skill.Id);		
	}

	private void showGearOrWeaponModel(Skill3DModel foundModel, Skill skill)
    {
		// The scale is reset and any running tween stopped first, so a quick switch doesn't leave
		// the model part-shrunk before ScaleFrom starts.
		foundModel.Model.transform.localScale = Vector3.one;
		iTween.Stop(foundModel.Model);
		iTween.ScaleFrom(foundModel.Model, iTween.Hash(
			"scale", Vector3.one * 0.5f,
			"time", 0.25f,
			"easeType", iTween.EaseType.easeOutBack,
			"delay", 0.02f));

		bool locked = skill.IsLocked();

		foundModel.SetMaterial(locked ? lockedMaterial : unlockedMaterial);

		pioneer.transform.parent.gameObject.SetActive(false);

        // The rotator is optional. Without one, the model is shown but not made the rotation
        // target.
        if (objectInputRotator)
        {
            objectInputRotator.setTarget(foundModel.Model);
        }
    }

	public void SetInputRotator(ObjectInputRotator objectInputRotator)
	{
		this.objectInputRotator = objectInputRotator;
	}
}
