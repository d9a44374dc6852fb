/*
 * Adds a level cap, on and off sprites and status strings to SkillSpecs, listed by SkillIds.
 */
using UnityEngine;
using System;

public partial class SkillSpecs {
	public int maxLevel;
	public Sprite	spriteOn;
	public Sprite	spriteOff;
	public Sprite	spriteOff05;
	public string	status;
	public string	specialSkill;
}

public class SkillConfig : ListConfig<SkillSpecs, SkillIds> {}
