/*
 * Compares the boss's own health as a fraction of maxHealth with TargetPercentage, a ratio such as
 * 0.5. Init caches the HealthHandler from self and must run first.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewCondition", menuName = "Config/ActionCondition/SelfHealthPercentageCondition")]
public class SelfHealthPercentageCondition : ActionCondition
{
	private HealthHandler healthHandler;

	public EComparisonOperator ComparisonOperator;
	public float TargetPercentage = 0.5f;

	public override void Init(GameObject self)
	{
		healthHandler = self.GetComponent<HealthHandler>();
	}
	public override bool IsConditionMet(GameObject self)
	{
		var maxHealth = healthHandler.maxHealth;
		var actualHealth = healthHandler.getHealth();
		var actualPercentage = actualHealth / maxHealth;
		return Comparison.Compare(actualPercentage, TargetPercentage, ComparisonOperator);
	}

}
