/*
 * Met once CooldownSeconds have passed since the last ActionUsed. Init backdates the last use by
 * one full cooldown, so the condition is met straight away.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewCondition", menuName = "Config/ActionCondition/CooldownCondition")]
public class CooldownCondition : ActionCondition
{
	private float lastUsageTimestamp;
	public float CooldownSeconds = 10;

	public override void Init(GameObject self)
	{
		lastUsageTimestamp = -1 * CooldownSeconds;
	}
	public override bool IsConditionMet(GameObject self)
	{
		return Time.time > lastUsageTimestamp + CooldownSeconds;
	}

	public override void ActionUsed()
	{
		lastUsageTimestamp = Time.time;
	}
}
