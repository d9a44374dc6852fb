/*
 * Holds each weapon's stats, editable in the Unity inspector, and the config list that holds them.
 * copy makes an independent spec with its own upgrade-skill array. getUpgradeValue totals skill
 * values from GameData for one upgrade type. OnValidate overwrites ranged-only fields on melee
 * entries.
 */
using System;
using UnityEngine;

[Serializable]
public class WeaponSpecs : IListItem<WeaponIds> {

    #region Weapon Related Stats

    public string weaponPrefabPath;
    public bool isMeleeAttack;
    public float damage;
    public float firerate;
    public float range;
    public float radius;
    public DamageType damageType;
    public string muzzleFlashPath;
    public float muzzleFlashTime;
    public bool isWeaponWithMuzzleFlash;

    [Header("Ranged Only")]
    public float projectileSpeed;
    [Tooltip("Set to -1 to prevent reloading, will change to default weapon instead")]
    public float reloadTime;
    [Tooltip("Set to -1 for infinite ammo")]
    public int clipSize;
    [Tooltip("Force of bullet after enemy hit")]
    [Range(1f, 20f)]
    public float bulletForce;
    [Tooltip("Nr of bullets")]
    [Range(1, 10)]
    public int nrOfBullets;
    [Header("Spread attributes")]
    [Tooltip("If weapon has more then one bullet this is spread of fire or has 1 bullet and is machinegun")]
    public AnimationCurve spreadOfFire;

    [Header("Overheat System")]
    [Tooltip("Max time to reach overheat")]
    public float overheatTime;
    [Tooltip("How long player have to wait after overheat of weapon")]
    public float overheatPause;
    [Tooltip("How long player have to wait for cooling after release fire")]
    public float pauseBeforeCooling;
    [Tooltip("Time needed to cool the weapon in seconds")]
    public float coolingTime;

    #endregion

    #region Weapon Damage Multipliers per upgrade
    public Skill[] WeaponUpgradeSkills;

    public float damageMultiplier = 1f;
    #endregion

    /// <summary>
    /// Returns a new spec with every field assigned from this one. spreadOfFire is a reference
    /// type, so the copy shares the same AnimationCurve object. WeaponUpgradeSkills must be
    /// non-null, because its Length is read.
    /// </summary>
    public WeaponSpecs copy() {
		WeaponSpecs ws = new WeaponSpecs();
		ws.name = name;
		ws.id = id;
		ws.poolSize = poolSize;
		ws.initialPoolSize = initialPoolSize;
		ws.weaponPrefabPath = weaponPrefabPath;
		ws.resourcePath = resourcePath;
		ws.isMeleeAttack = isMeleeAttack;
		ws.damage = damage;
		ws.firerate = firerate;
		ws.range = range;
		ws.radius = radius;
		ws.damageMultiplier = damageMultiplier;
		ws.projectileSpeed = projectileSpeed;
		ws.reloadTime = reloadTime;
		ws.clipSize = clipSize;
		ws.overheatTime = overheatTime;
		ws.overheatPause = overheatPause;
		ws.pauseBeforeCooling = pauseBeforeCooling;
		ws.coolingTime = coolingTime;
		ws.bulletForce = bulletForce;
		ws.nrOfBullets = nrOfBullets;
		ws.spreadOfFire = spreadOfFire;
		ws.damageType = damageType;
		ws.muzzleFlashPath = muzzleFlashPath;
		ws.muzzleFlashTime = muzzleFlashTime;
		ws.isWeaponWithMuzzleFlash = isWeaponWithMuzzleFlash;

        // A fresh array is used so that changing which skills sit in the copy's slots leaves this
        // spec's array untouched.
        ws.WeaponUpgradeSkills = new Skill[WeaponUpgradeSkills.Length];
        WeaponUpgradeSkills.CopyTo(ws.WeaponUpgradeSkills, 0);
		return ws;
	}

    /// <summary>
    /// Sums GameData skill values at levelOffset across all upgrade skills. The sum is zero when
    /// the array is empty or nothing matches.
    /// </summary>
    public float getUpgradeValue(SkillUpgradeType skillUpgradeType, int levelOffset = 0)
    {
        float val = 0;
        for (int i = 0; i < WeaponUpgradeSkills.Length; i++)
        {
            foreach (var pair in WeaponUpgradeSkills[i].SkillUpgrades)
            {
                // A skill adds its value once per matching upgrade entry. For example, with skills
                // A (0.1) and B (0.2), each holding one matching entry, the result is 0.3. If A
                // held two matching entries, the result would be 0.4.
                if (pair.Value.UpgradeType == skillUpgradeType)
                {
                    val = val + GameData.Instance.getSkillValue(WeaponUpgradeSkills[i].Id, levelOffset, skillUpgradeType);
                }
            }
        }

        return val;
    }
}
#region Configs
public class WeaponConfig : ListConfig<WeaponSpecs,WeaponIds> {
	// Clear ranged-only data of melee weapons
	private void OnValidate() {
		foreach (WeaponSpecs ws in specs) {
			if (ws.isMeleeAttack) {
				ws.resourcePath = string.Empty;
				// -1 is used as the disabled marker, matching the tooltips: no reload and infinite
				// ammo.
				ws.projectileSpeed = -1f;
				ws.reloadTime = -1f;
				ws.coolingTime = -1f;
				ws.clipSize = -1;
                ws.muzzleFlashPath = string.Empty;
                ws.muzzleFlashTime = -1f;
                ws.isWeaponWithMuzzleFlash = false;
				ws.bulletForce = 1f;
				ws.nrOfBullets = 0;
				// A flat curve of 1 across the range replaces any spread setting.
				ws.spreadOfFire = AnimationCurve.Linear(0f, 1f, 1f, 1f);
			}
		}
	}
}
#endregion
