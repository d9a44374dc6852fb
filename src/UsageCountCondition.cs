/*
 * Met until ActionUsed has been called numberOfUses times. Init resets the count, so numberOfUses
 * 1 allows one use per Init.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewCondition", menuName = "Config/ActionCondition/UsageCountCondition")]
public class UsageCountCondition : ActionCondition
{
	private int currentNumberOfUses = 0;
	public int numberOfUses = 1;

	public override void Init(GameObject self)
	{
		currentNumberOfUses = 0;
	}

	public override bool IsConditionMet(GameObject self)
	{
		return currentNumberOfUses < numberOfUses;
	}
	public override void ActionUsed()
	{
		currentNumberOfUses++;
	}
}
