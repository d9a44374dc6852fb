/*
 * Tracks a star objective that fails as soon as the player's health fraction drops below
 * minimumLifeLevel after a two-second grace period. It succeeds when the boss dies without that
 * having happened. update hooks bossDefeated onto the boss's death and drives the fill bar.
 * OnFailure is raised once, on the first drop, and OnSuccess once, at evaluation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "StarConditions", menuName = "Config/StarConditions/LifeMaintainStarCondition")]
public class LifeMaintainStarCondition : StarConditionScript
{
    private Color _descriptionTextColor;
    private HealthHandler _playerHealthHandler;
    private GameObject _boss;
    private float _checkConditionStartTime;

    public float minimumLifeLevel = 0.5f;

    public override void init(int index, Image star, Image progressFill, Image color, Text desciption)
    {
        _progressFill = progressFill;
        _description = desciption;
        _star = star;
        _color = color;
        _index = index;
        _description.text = getDescription();
        _descriptionTextColor = _description.color;
        _playerHealthHandler = LevelController.Instance.player.GetComponent<HealthHandler>();
        // For the first two seconds, update skips the health check and shows a full bar.
        _checkConditionStartTime = Time.time + 2;
    }

    public override float getProgress()
    {
        if (_failure)
        {
            return 0;
        }
        else
        {
            // With minimumLifeLevel 0.5 and health 0.8, the bar reads (0.8 - 0.5) / 0.5 = 0.6.
            // After success it stays at 1.
            return _success? 1.0f : Mathf.Max((_playerHealthHandler.getHealthPercentage() - minimumLifeLevel) / (1 - minimumLifeLevel), 0);        
        }
    }

    public override string getDescription()
    {
        string description = Localizer.text("STAR_CONDITION_PIONEER_LIFE_MAINTAIN");
        description = description.Replace("{0}", ((int)(minimumLifeLevel * 100)).ToString());
       
        return description;
    }

    private void bossDefeated()
    {
        if (!_successEvaluated)
        {
            // Success simply means no failure was recorded. OnFailure is not raised here because
            // update already raised it at the drop.
            _success = !_failure;

            if (_success)
            {
                if (OnSuccess != null)
                {
                    OnSuccess(_index);
                }
            }
 
            _successEvaluated = true;
        }
    }

    public override void update()
    {
        if (_boss == null)
        {
            // The scene search repeats every frame until a boss is found, and the death callback
            // is added once at that point.
            var bossEnemy = UnityEngine.Object.FindObjectOfType<BossEnemyHandler>();
            _boss = bossEnemy ? bossEnemy.gameObject : null;
            if(_boss)
            {
                _boss.GetComponent<HealthHandler>().addOnDeathCallback(bossDefeated);
            }
        }

        if(Time.time > _checkConditionStartTime)
        {
            if(_playerHealthHandler != null && _playerHealthHandler.getHealthPercentage() < minimumLifeLevel)
            {
                // The guard raises OnFailure only on the first drop. _failure then stays true even
                // if health recovers, so the star cannot be regained.
                if (!_failure)
                {
                    if (OnFailure != null)
                    {
                        OnFailure(_index);
                    }
                }

                _failure = true;
            }
            
            _progressFill.fillAmount = getProgress();
        }
        else
        {
            _progressFill.fillAmount = 1.0f;
        }
    }

    public override bool GetIsSuccess(bool CheckSuccessEvaluatedFirst = false)
    {
        if (CheckSuccessEvaluatedFirst)
        {
            // Settles the result now if the boss death has not done so, using whether a failure
            // was recorded up to this call.
            bossDefeated();
        }

        return _success;
    }

    public override void overrideValue(float NewValue)
    {
        minimumLifeLevel = NewValue;
    }

}
