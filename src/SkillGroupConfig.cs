/*
 * Maps each skill group id to the array of skills it contains.
 */
using System;

[Serializable]
public class SkillGroupSpecs : IListItem<SkillGroupIds> {
	public SkillIds[] skills;
}

public class SkillGroupConfig : ListConfig<SkillGroupSpecs, SkillGroupIds> {}
