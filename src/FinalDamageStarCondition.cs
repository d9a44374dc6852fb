/*
 * Judges a star objective at the moment the boss dies, on one of three tests: the player's health
 * fraction is below value, the fraction is at or above value, or the boss's gear damage rose since
 * it was last recorded. update searches for the boss until one is found, hooks bossDefeated onto
 * its death and refreshes the fill bar each frame. bossDefeated, or GetIsSuccess(true), settles
 * the result once and raises either OnSuccess or OnFailure with the star index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "StarConditions", menuName = "Config/StarConditions/FinalDamageStarCondition")]
public class FinalDamageStarCondition : StarConditionScript
{
    private Color _descriptionTextColor;
    private HealthHandler _healthHandler;
    private HealthHandler _bossHealthHandler;
    private bool _bossDefeated;
    private float _totalGearDamage;
    private float _checkConditionStartTime;

    // Final damage condition can be:
    public enum FinalDamageConditionType
    {
        HAVING_LESS_THAN_X_HP,
        HAVING_MORE_THAN_X_HP,
        FINAL_DAMAGE_WITH_GEAR
    }

    public FinalDamageConditionType finalDamageCondition;
    /// <summary>
    /// Health fraction in the range 0 to 1 for the two HP tests. The gear test ignores it apart
    /// from the description text.
    /// </summary>
    public float value = 0.5f;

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
        _bossDefeated = false;
        // Sets a two-second grace period. Inside it the less-than test counts as unmet and the
        // more-than test counts as met, whatever the health.
        _checkConditionStartTime = Time.time + 2;
    }

    private bool checkCondition()
    {
        switch (finalDamageCondition)
        {
            case FinalDamageConditionType.HAVING_LESS_THAN_X_HP:
                if (_healthHandler.getHealthPercentage() < value && Time.time >= _checkConditionStartTime)
                {
                    return true;
                }
                break;
            case FinalDamageConditionType.HAVING_MORE_THAN_X_HP:
                if (_healthHandler.getHealthPercentage() >= value || Time.time < _checkConditionStartTime)
                {
                    return true;
                }
                break;
            case FinalDamageConditionType.FINAL_DAMAGE_WITH_GEAR:
                // _totalGearDamage holds the total from the last update before death. If it read
                // 40 and the boss now reports 55, the test passes; an unchanged 40 fails.
                if (_bossHealthHandler && _bossHealthHandler.getTotalDamageFromGear() > _totalGearDamage)
                {
                    return true;
                }
                break;
        }

        return false;
    }

    public override float getProgress()
    {
        if(_bossDefeated)
        {
            // Once the boss is dead, progress freezes at the settled result instead of tracking
            // live health.
            return _success ? 1.0f : 0.0f; 
        }
        else
        {
            if (finalDamageCondition == FinalDamageConditionType.HAVING_MORE_THAN_X_HP)
            {
                // Rescales health above the threshold onto 0 to 1. With value 0.5, health 0.75
                // gives 0.25 / 0.5 = 0.5, and health 0.4 gives a negative number, which is clamped
                // to 0.
                return Mathf.Max((_healthHandler.getHealthPercentage() - value) / (1 - value), 0);
            }
            else
            {
                return checkCondition() ? 1.0f : 0.0f;
            }
        }
    }

    public override string getDescription()
    {
        string description = string.Empty;

        switch (finalDamageCondition)
        {
            case FinalDamageConditionType.HAVING_LESS_THAN_X_HP:
                description = Localizer.text("STAR_CONDITION_FINAL_DAMAGE_HAVING_LESS_HP");
                break;
            case FinalDamageConditionType.HAVING_MORE_THAN_X_HP:
                description = Localizer.text("STAR_CONDITION_FINAL_DAMAGE_HAVING_MORE_HP");
                break;
            case FinalDamageConditionType.FINAL_DAMAGE_WITH_GEAR:
                description = Localizer.text("STAR_CONDITION_FINAL_DAMAGE_WITH_GEAR");
                break;
        }

        // Multiplying by 100.1 lifts the product a little before the int cast truncates it. For
        // example 0.5 gives 50.05 and prints 50.
        description = description.Replace("{0}", ((int)(value * 100.1f)).ToString());

        return description;
    }

    private void bossDefeated()
    {
        // Both the death callback and GetIsSuccess(true) can reach this method, so the flag makes
        // the outcome and its event happen only once.
        if (!_successEvaluated)
        {
            _bossDefeated = true;
            _success = checkCondition();
            // _failure is the exact opposite of _success, so exactly one of the two events is
            // raised.
            _failure = !_success;

            if (_success)
            {
                if (OnSuccess != null)
                {
                    OnSuccess(_index);
                }
            }
            else if (_failure)
            {
                if (OnFailure != null)
                {
                    OnFailure(_index);
                }
            }

            _successEvaluated = true;
        }
    }

    public override void update()
    {
        // FindObjectOfType runs every frame until a boss exists. After that the cached handler is
        // used.
        if (_bossHealthHandler == null)
        {
            var bossEnemy = UnityEngine.Object.FindObjectOfType<BossEnemyHandler>();
            var _boss = bossEnemy ? bossEnemy.gameObject : null;
            if (_boss)
            {
                _bossHealthHandler = _boss.GetComponent<HealthHandler>();
                _bossHealthHandler.addOnDeathCallback(bossDefeated);          
            }
        }

        // The total stops updating after death, so the gear test compares against the value from
        // before the killing blow.
        if(!_bossDefeated && _bossHealthHandler)
        {
            _totalGearDamage = _bossHealthHandler.getTotalDamageFromGear();
        }
        
        _progressFill.fillAmount = getProgress();
    }

    public override bool GetIsSuccess(bool CheckSuccessEvaluatedFirst = false)
    {
        if (CheckSuccessEvaluatedFirst)
        {
            // Forces the result to be settled now if the boss death has not done so. The current
            // health or gear state is used, and _bossDefeated is set as a side effect.
            bossDefeated();
        }

        return _success;
    }

    public override void overrideValue(float NewValue)
    {
        // init reads value for the description, so a change made after init shows only in checks
        // and progress.
        value = NewValue;
    }
}
