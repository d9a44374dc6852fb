/*
 * Compares the distance between the boss and the player with TargetDistance, using the chosen
 * operator. Init caches the player, so it must run before IsConditionMet.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewCondition", menuName = "Config/ActionCondition/DistanceToPlayerCondition")]
public class DistanceToPlayerCondition : ActionCondition
{
	private GameObject player;

	public EComparisonOperator ComparisonOperator;
	public float TargetDistance = 10;

	public override void Init(GameObject self)
	{
		player = LevelController.Instance.player;
	}
	public override bool IsConditionMet(GameObject self)
	{
		var playerPosition = player.transform.position;
		var selfPosition   = self.transform.position;
		var actualDistance = Vector3.Distance(playerPosition, selfPosition);
		return Comparison.Compare(actualDistance, TargetDistance, ComparisonOperator);

	}

}
