/*
 * Tracks a star condition that fails if the player overheats before the boss dies. init caches the
 * player's OverheatHandler. Each update checks the overheat state, looks for the boss until it is
 * found and registers bossDefeated on the boss's HealthHandler death callback. When bossDefeated
 * runs, success is the negation of the failure flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityTimer;

[CreateAssetMenu(fileName = "StarConditions",
	menuName = "Config/StarConditions/AvoidOverheatStarCondition")]
public class AvoidOverheatStarCondition : StarConditionScript
{
	private Color _descriptionTextColor;
	private OverheatHandler _overheatHandler;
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
		
		_overheatHandler = LevelController.Instance.player.GetComponent<OverheatHandler>();
	}

	public override float getProgress()
	{
		// Progress comes only from the failure flag, so the bar shows full until the first
		// overheat, then empty.
		return _failure ? 0 : 1;
	}

	public override string getDescription()
	{
		return Localizer.text("STAR_CONDITION_AVOID_OVERHEAT");
	}

	public override void update()
	{
		// Overheating before the boss dies fails the condition for good; overheating after the
		// boss dies is ignored.
		if (_overheatHandler.IsOverheat && !BossAlreadyDefeated)
		{
			// OnFailure is raised only the first time, because _failure is set to true right
			// after.
			if (!_failure && OnFailure != null)
				OnFailure(_index);

			_failure = true;
		}

		if (_boss == null)
		{
			BossEnemyHandler bossHandler = FindObjectOfType<BossEnemyHandler>();
			_boss = bossHandler != null ? bossHandler.gameObject : null;
			if (_boss)
				_boss.GetComponent<HealthHandler>().addOnDeathCallback(bossDefeated);
		}
		
		_progressFill.fillAmount = getProgress();
	}

	private void bossDefeated()
	{
		if (!_successEvaluated)
		{
			BossAlreadyDefeated = true;
			
			_success = !_failure;
			if (_success && OnSuccess != null)
				OnSuccess(_index);	
			
			_successEvaluated = true;
		}
	}
	
	public override bool GetIsSuccess(bool CheckSuccessEvaluatedFirst = false)
	{
		// Passing true forces evaluation if the death callback has not run; afterwards the cached
		// _success is returned.
		if (CheckSuccessEvaluatedFirst)
			bossDefeated();
		
		return _success;
	}

	public override void overrideValue(float NewValue)
	{
		
	}
}
