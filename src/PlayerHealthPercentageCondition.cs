/*
 * Compares the player's health as a fraction of maxHealth with TargetPercentage, so the target is
 * a ratio such as 0.5 for half health. Init caches the player's HealthHandler and must run first.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewCondition", menuName = "Config/ActionCondition/PlayerHealthPercentageCondition")]
public class PlayerHealthPercentageCondition : ActionCondition
{
	private HealthHandler healthHandler;

	public EComparisonOperator ComparisonOperator;
	public float TargetPercentage = 0.5f;

	public override void Init(GameObject self)
	{
		healthHandler = LevelController.Instance.player.GetComponent<HealthHandler>();
	}
	public override bool IsConditionMet(GameObject self)
	{
		var maxHealth = healthHandler.maxHealth;
		var actualHealth = healthHandler.getHealth();
		var actualPercentage = actualHealth / maxHealth;
		return Comparison.Compare(actualPercentage, TargetPercentage, ComparisonOperator);
	}

}
