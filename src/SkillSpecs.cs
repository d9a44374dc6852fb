using UnityEngine;

[System.Serializable]
public partial class SkillSpecs : IListItem<SkillIds> {


	public Sprite icon;
	public string description;
	public float duration;
	/// <summary>
	/// How long does it take from item placement to activation (this is true for all items) NOT TO DO WITH EFFECTS - VISUAL OR GAMEPLAY
	/// </summary>
	public float activationTime;

	public int levelLock; //How many levels must be reached before soldiers is available
	public SoundIds useSound;
	public Skill skill;
	public int buyCost;

	[Tooltip("How many items of this type can be placed on the map")]
	public int baseInstanceCount;

	public int getMaxInstanceCount() {
		return baseInstanceCount;
	}
	[Tooltip("Basic skill cooldown")]
	public float baseCooldown;
	public float menuDamageMultiplier = 1f;

	/// <summary>
	/// The console cheat overrides every upgrade with a flat one-second cooldown.
	/// </summary>
	public float getCooldown() {
		if (ConsoleManager.Instance && ConsoleManager.Instance.cooldownCheat) {
			return 1f;
		}
		var upgradeType = GameData.Instance.getSkills().CooldownUpgrade;
		float decrease = GameData.Instance.getSkillValue (GameData.Instance.getSkills().PassiveDecreaseItemsCooldown.Id, 0, null);
		// The passive value is a percentage: 20 gives a multiplier of 0.8, so an upgraded cooldown
		// of 10 s becomes 8 s.
		float mult = 1f - decrease/100f; 
		float val = GameData.Instance.getSkillValue (skill.Id, 0, upgradeType);
		return val * mult;
	}
}
