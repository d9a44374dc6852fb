using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One entry of a boss's action list: the action, its weight in the random pick and the
/// conditions that must all hold before it can be picked.
/// </summary>
[Serializable]
public class BossActionContainer
{
    public BossAction BossAction;
    public float Frequency;
    public List<ActionCondition> ActionConditions = new List<ActionCondition>();

    public void Initialize(GameObject self)
    {
        BossAction.Initialize();
        for (int i = 0; i < ActionConditions.Count; i++)
        {
            ActionConditions[i].Init(self);
        }
    }

    public bool AreAllConditionsMet(GameObject self)
    {
        for (int i = 0; i < ActionConditions.Count; i++)
        {
            if (!ActionConditions[i].IsConditionMet(self))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Tells every condition that the action has just been used (e.g. a cooldown starts now).
    /// </summary>
    public void NotifyConditions()
    {
        for (int i = 0; i < ActionConditions.Count; i++)
        {
            ActionConditions[i].ActionUsed();
        }
    }
}
