/*
 * Tracks a star condition that requires defeating the boss within timeLimit seconds of the first
 * update. Progress is the fraction of time remaining, shown on the fill bar. When progress hits 0,
 * update raises OnFailure once. bossDefeated, registered as the boss's death callback, raises
 * OnSuccess if time remained and no timeout failure occurred.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "StarConditions",
	menuName = "Config/StarConditions/DefeatBossUnderGivenTime")]
public class DefeatBossUnderGivenTime : StarConditionScript
{
	public float timeLimit = 120;
	private Color _descriptionTextColor;
	private float _startTime;
	private GameObject _boss;

	public override void init(int index, Image star, Image progressFill, Image color, Text desciption)
	{
		_progressFill = progressFill;
		_description = desciption;
		_star = star;
		_color = color;
		_index = index;

		_description.text = getDescription();
		_descriptionTextColor = _description.color;
		// -1 is a sentinel telling update to stamp the start time on its first call.
		_startTime = -1.0f;
		_success = false;
		_failure = false;
	}

	public override float getProgress()
	{
		if (_success)
			return 1;

		// Example: timeLimit 120, start 10, now 70 gives (120 + 10 - 70) / 120 = 0.5. After 130,
		// the result is clamped to 0.
		return Mathf.Max((timeLimit + _startTime - Time.time) / timeLimit, 0);
	}

	public override string getDescription()
	{
		string desctiption = Localizer.text("STAR_CONDITION_BOSS_DEFEAT_TIME");
		desctiption = desctiption.Replace("{0}", timeLimit.ToString());

		return desctiption;
	}

	private void bossDefeated()
	{
		if (!_successEvaluated)
		{
			// After a timeout, this returns without setting _successEvaluated, so _success stays
			// false on every later call.
			if (_failure)
				return;
			
			_success = getProgress() > 0;
			if (_success && OnSuccess != null)
				OnSuccess(_index);	

			_successEvaluated = true;	
		}
	}

	public override void update()
	{
		if (_startTime < 0)
			_startTime = Time.time;
		
		if (_boss == null)
		{
			BossEnemyHandler bossHandler = FindObjectOfType<BossEnemyHandler>();
			_boss = bossHandler ? bossHandler.gameObject : null;
			if (_boss)
				_boss.GetComponent<HealthHandler>().addOnDeathCallback(bossDefeated);		
		}

		_progressFill.fillAmount = getProgress();
		
		// The _failure check makes OnFailure fire once when time runs out, not on every later
		// update.
		if (getProgress() == 0 && !_failure)
		{
			_failure = true;
			if (OnFailure != null)
				OnFailure(_index);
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
		// A new limit takes effect in the next progress calculation; the description set in init
		// still shows the old value.
		timeLimit = NewValue;
	}
}
