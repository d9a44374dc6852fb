/*
 * When this rewards panel is enabled, it shows the weapon-chest reward text and its 3D chest
 * panel. On disable it hides the 3D panel again if one is assigned.
 */
using UnityEngine;

public class UltraBossRewardsPanelHandler : MonoBehaviour 
{
	public GameObject WeaponChest3DPanel;

	public UltraBossRewardsPanelReward ChestReward;

	public void OnDisable()
	{
		if(WeaponChest3DPanel != null)
		{
			WeaponChest3DPanel.SetActive(false);
		}
	}
	
	public void OnEnable()
	{		
		ChestReward.SetRewardText(Localizer.text("WEAPON_CHEST"));
		ChestReward.gameObject.SetActive(true);
		WeaponChest3DPanel.SetActive(true);
	}
}
