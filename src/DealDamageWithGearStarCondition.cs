/*
 * Tracks a star condition that requires dealing a set share of the boss's maximum health as gear
 * damage. Each update finds the boss's HealthHandler until it is cached, stores its max health and
 * registers bossDefeated as its death callback. It then updates the fill bar and raises OnSuccess
 * when progress reaches 1. If the threshold has not been reached by the time the boss dies,
 * bossDefeated marks failure and raises OnFailure.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "StarConditions",
	menuName = "Config/StarConditions/DealDamageWithGearStarCondition")]
public class DealDamageWithGearStarCondition : StarConditionScript
{
	/// <summary>
	/// Expressed as a fraction of boss max health: 0.5 means half the boss's health must come from
	/// gear.
	/// </summary>
	public float minimumGearDamage = .5f;
	private Color _descriptionTextColor;
	private HealthHandler _bossHealthHandler;
	private float _bossMaxHealth;

	public override void init(int index, Image star, Image progressFill, Image color, Text desciption)
	{
		_progressFill = progressFill;
		_description = desciption;
		_star = star;
		_color = color;
		_index = index;

		_description.text = getDescription();
		_descriptionTextColor = _description.color;
	}

	public override float getProgress()
	{
		if (_bossHealthHandler == null)
			return 0.0f;

		// Example: with max health 1000 and 250 gear damage, the raw share is 0.25, and 0.25 / 0.5
		// gives progress 0.5. At 500 or more, progress is capped at 1.
		float rawValue = (_bossHealthHandler.getTotalDamageFromGear()/_bossMaxHealth);
		return Mathf.Min(rawValue/minimumGearDamage,1.0f);
	}

	public override string getDescription()
	{
		string desctiption = Localizer.text("STAR_CONDITION_GEAR_DAMAGE");
		// The {0} placeholder gets the integer percentage, so 0.5 becomes "50".
		desctiption = desctiption.Replace("{0}",((int)(minimumGearDamage*100)).ToString());

		return desctiption;
	}

	public override void update()
	{
		if (_bossHealthHandler == null)
		{
			BossEnemyHandler bossHandler = FindObjectOfType<BossEnemyHandler>();
			GameObject boss = bossHandler != null ? bossHandler.gameObject : null;
			if (boss != null)
			{
				_bossHealthHandler = boss.GetComponent<HealthHandler>();
				_bossMaxHealth = _bossHealthHandler.getMaxHealth();
				_bossHealthHandler.addOnDeathCallback(bossDefeated);	
			}
		}
		
		_progressFill.fillAmount = getProgress();

		bool newStatus = (getProgress() >= 1);
		// OnSuccess fires only on the change to success. _success is then overwritten each update
		// with the current status.
		if (!_success && newStatus && OnSuccess != null)
			OnSuccess(_index);

		_success = newStatus;
	}

	private void bossDefeated()
	{
		if (!_successEvaluated)
		{
			// At the boss's death, reaching the threshold earlier counts; otherwise the condition
			// fails.
			if (!_success)
			{
				_failure = true;
				if (OnFailure != null)
					OnFailure(_index);
			}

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
		// This changes the threshold used by later progress checks, but the description text set
		// in init is not rebuilt.
		minimumGearDamage = NewValue;
	}
}
