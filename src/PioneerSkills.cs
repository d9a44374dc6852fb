/*
 * Config asset that holds the pioneer skills, upgrade types and skill categories as inspector
 * fields, and builds a lookup of its Skill fields by Id. OnValidate and Awake both call
 * initialize. initialize reflects over the public instance fields and keeps the non-null ones
 * whose declared type is exactly Skill. It then refills SkillsDictionary from them, so the lookup
 * follows edits made in the inspector.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

[CreateAssetMenu(fileName = "NewPioneerSkills", menuName = "Config/PioneerSkills")]
public class PioneerSkills : ScriptableObject {
    [Header("PASSIVE SKILLS")]
    public Skill PassiveIncreasedHealth;
    public Skill PassiveDamageAbsorbtion;
    public Skill PassiveFasterMovement;
    public Skill PassiveLifeLeech;
    public Skill PassiveDecreaseItemsCooldown;
    public Skill PassiveHealthRegeneration;
    public Skill PassiveLowHealthDamageIncrease;
    public Skill PassiveMeleeDamageReturn;
    public Skill PassiveFasterObjectiveCompletion;

    [Header("GEAR")]
    [Space(8f)]
    public Skill Grenade;
    public Skill HealthPack;
    public Skill OrbitalStrike;
    public Skill Turret;
    public Skill Charge;
    public Skill Minefield;

    [Header("WEAPONS")]
    [Space(8f)]
    public Skill AssaultRifle;
    public Skill Flamethrower;
    public Skill Shotgun;
    public Skill HandCannon;
    public Skill LaserGun;
    public Skill TeslaGun;
    public Skill MachineGun;

    [Header("SKILL UPGRADE TYPES")]
    [Space(8f)]
    public SkillUpgradeType DamageIncreaseUpgrade;
    public SkillUpgradeType HealIncreaseUpgrade;
    public SkillUpgradeType CooldownUpgrade;
    public SkillUpgradeType FasterHealingUpgrade;
    public SkillUpgradeType RadiusIncreaseUpgrade;
    public SkillUpgradeType ArmourIncreaseUpgrade;
    public SkillUpgradeType StrikesIncreaseUpgrade;
    public SkillUpgradeType CountIncreaseUpgrade;
    public SkillUpgradeType DurationIncreaseUpgrade;

    [Header("WEAPON UPGRADE TYPES")]
    [Space(8f)]
    public SkillUpgradeType WeaponRange;
    public SkillUpgradeType WeaponDamage;
    public SkillUpgradeType WeaponOverheat;

    [Space(8f)]
    [Header("SKILL CATEGORIES")]
    public SkillCategory ActiveSkill;
    public SkillCategory PassiveSkill;
    public SkillCategory WeaponSkill;

    /// <summary>
    /// Keyed by Skill.Id and rebuilt by initialize on every call.
    /// </summary>
    public Dictionary<string, Skill> SkillsDictionary = new Dictionary<string, Skill>();

    protected virtual void OnValidate() {
        initialize();
    }

    protected virtual void Awake() {
        initialize();
    }

    private void initialize() {
        // Gather all Skill fields
        List<FieldInfo> fields = typeof(PioneerSkills).GetFields(BindingFlags.Public | BindingFlags.Instance)
            .Where(x => (x.GetValue(this) != null) && x.FieldType == typeof(Skill)).ToList();

        // Clearing first lets repeated OnValidate calls rebuild from scratch. Two Skill fields
        // sharing one Id would make Add throw.
        SkillsDictionary.Clear();
        for (int i = 0; i < fields.Count; i++) {
            Skill skill = (Skill) fields[i].GetValue(this);
            SkillsDictionary.Add(skill.Id, skill);
        }
    }
}
