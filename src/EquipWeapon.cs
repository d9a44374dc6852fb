/*
 * Pickup that gives the player the weapon weaponId on activation and the default player weapon on
 * deactivate. Either swap then disables this object.
 */
using UnityEngine;

public class EquipWeapon : Activatable {

	public WeaponIds weaponId;
	private GameObject target;

    public override Vector3[] getSpawnPosition() {
        return new Vector3[] { Vector3.zero };
    }

    void changeTargetWeapon(WeaponIds id)
    {
        // The player is looked up on first use and kept.
        if(target == null)
        {
            target = LevelController.Instance.player;
        }
		
		ShootingHandler sh = target.GetComponent<ShootingHandler>();

		if(sh) {
			sh.equipWeapon( 
				ListConfig<WeaponSpecs, WeaponIds>.getSpecs(id)
			);
		} else {
			Debug.LogWarning("No ShootingHandler set for " + target);
		}
		
		gameObject.SetActive(false);
    }
	
	public override void activate (float end)
	{
		base.activate(end);
		changeTargetWeapon(weaponId);
	}

	public override void deactivate ()
	{
		changeTargetWeapon(WeaponIds.WEAPON_PLAYER_DEFAULT);
	}


}
