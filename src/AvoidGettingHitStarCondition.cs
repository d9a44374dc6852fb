/*
 * Tracks a star condition that holds only while the player takes no damage, and settles it when
 * the boss dies. init stores the UI references and the player's HealthHandler. Each update looks
 * for the boss until it is found, registers bossDefeated as the boss's death callback, mirrors
 * progress into the fill bar and raises OnFailure on the first hit. bossDefeated stops further
 * failure tracking and raises OnSuccess if no damage was recorded.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityTimer;

[CreateAssetMenu(fileName = "StarConditions",
	menuName = "Config/StarConditions/AvoidGettingHitStarCondition")]
public class AvoidGettingHitStarCondition : StarConditionScript
{
	private Color _descriptionTextColor;
	private HealthHandler _healthHandler;
	private GameObject _boss;
	private bool BossAlreadyDefeated;
	
	public override void init(int index, Image star, Image progressFill, Image color, Text desciption)
	{
		_progressFill = progressFill;
		_description = desciption;
		_star = star;
		_color = color;
		_index = index;

		_description.text = getDescription();
		_descriptionTextColor = _description.color;

		_healthHandler = LevelController.Instance.player.GetComponent<HealthHandler>();
	}

	public override float getProgress()
	{
		// Progress is binary: any recorded damage, or an earlier failure, gives 0; otherwise 1.
		return _healthHandler.getTotalDamage() > 0 || _failure ? 0 : 1;
	}

	public override string getDescription()
	{
		return Localizer.text("STAR_CONDITION_AVOID_GETTING_HIT");
	}

	public override void update()
	{
		// The boss may not exist yet, so the lookup repeats on every update while the reference is
		// unset.
		if (_boss == null)
		{
			BossEnemyHandler bossHandler = FindObjectOfType<BossEnemyHandler>();
			_boss = bossHandler ? bossHandler.gameObject : null;
			if (_boss)
				_boss.GetComponent<HealthHandler>().addOnDeathCallback(bossDefeated);
		}
		
		_progressFill.fillAmount = getProgress();

		bool isFailure = (getProgress() < 1);

		// Once the boss is dead, failure is no longer updated, so later hits raise no OnFailure.
		if (!BossAlreadyDefeated)
		{
			// OnFailure fires only on the change from not failed to failed, not on every frame
			// after a hit.
			if (!_failure && isFailure && OnFailure != null)
				OnFailure(_index);

			_failure = isFailure;
		}
	}

	private void bossDefeated()
	{
		// The _successEvaluated guard lets the death callback and GetIsSuccess(true) both call
		// this without evaluating twice.
		if (!_successEvaluated)
		{
			BossAlreadyDefeated = true;
			_success = getProgress() > 0;
			if (_success && OnSuccess != null)
				OnSuccess(_index);	

			_successEvaluated = true;	
		}
	}
	
	public override bool GetIsSuccess(bool CheckSuccessEvaluatedFirst = false)
	{
		if (CheckSuccessEvaluatedFirst)
			bossDefeated();

		return _success;
	}

	public override void overrideValue(float NewValue)
	{
		
	}
}
