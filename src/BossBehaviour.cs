/*
 * Drives a boss by repeatedly picking one of its configured actions and running it against the
 * player. Start clones the config and every action so each boss keeps its own state, binds the
 * containers to this object, stops the running action on death and launches the selection loop.
 * Every tenth of a second the loop chooses among containers whose conditions all pass, weighted by
 * Frequency, and keeps currentBossAction set until that action raises ActionEnded. Animation
 * events and a console command both work through the same config.
 */
using System;
using System.Collections;
using System.Text;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BossBehaviour : MonoBehaviour
{
    public BossFightConfig BossFightConfig;

    /// <summary>
    /// The running action; null means the selection loop may pick a new one.
    /// </summary>
    private BossActionContainer currentBossAction;

    protected virtual void Start()
    {
        ConsoleCommandManager.RegisterConsoleCommand("bossinfo", getBossActionsDescription, "Showing boss' actions info. Syntax: bossinfo [detailed]. If detailed argument is specified additional info about actions and conditions parameters is shown.");

        // Clone the asset so replacing actions below affects only this boss, not the shared
        // config.
        BossFightConfig = Instantiate(BossFightConfig);
        for (int i = 0; i < BossFightConfig.ActionContainers.Count; i++)
        {
            // making sure each boss has its own isolated boss actions so their variables won't influence others
            BossFightConfig.ActionContainers[i].BossAction = Instantiate(BossFightConfig.ActionContainers[i].BossAction);
            // Containers are bound to this boss before the loop first evaluates their conditions.
            BossFightConfig.ActionContainers[i].Initialize(gameObject);
        }

        GetComponent<HealthHandler>().addOnDeathCallback(stopCurrentAction);

        StartCoroutine(actionSelectionCoroutine());
    }

    void OnDisable()
    {
        // Stops the selection loop; Start does not run again on re-enable, so the loop stays
        // stopped.
        StopAllCoroutines();
    }

    IEnumerator actionSelectionCoroutine()
    {
        while (true)
        {
            // Selection pauses while an action is running or the player object is inactive.
            if (currentBossAction == null && LevelController.Instance.player.activeSelf)
            {
                BossActionContainer bossActionContainer = chooseBossAction();
                if (bossActionContainer != null)
                {
                    currentBossAction = bossActionContainer;
                    // Clearing the field when the action ends lets the next pass choose again.
                    bossActionContainer.BossAction.ActionEnded += () => { currentBossAction = null; };
                    bossActionContainer.BossAction.StartAction(gameObject, LevelController.Instance.player);
                    bossActionContainer.NotifyConditions();
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    BossActionContainer chooseBossAction()
    {
        List<BossActionContainer> avaliableBossActions = new List<BossActionContainer>();
        for (int i = 0; i < BossFightConfig.ActionContainers.Count; i++)
        {
            if (BossFightConfig.ActionContainers[i].AreAllConditionsMet(gameObject))
            {
                avaliableBossActions.Add(BossFightConfig.ActionContainers[i]);
            }
        }

        if (avaliableBossActions.Count > 0)
        {
            // pick one of the boss actions avaliable for current condition params state
            int randomActionIndex = pickRandomActionIndex(avaliableBossActions);

            return avaliableBossActions[randomActionIndex];
        }
        return null;
    }

    int pickRandomActionIndex(List<BossActionContainer> bossActions)
    {
        float totalFrequency = 0;

        for (int i = 0; i < bossActions.Count; i++)
        {
            totalFrequency += bossActions[i].Frequency;
        }

        // Weighted roll: frequencies 1 and 3 give a total of 4; a roll of 2.5 passes index 0 (sum
        // 1) and stops at index 1 (sum 4), so the second action wins about three times in four.
        var randomTotalFrequency = UnityEngine.Random.Range(0, totalFrequency);

        var frequencyAccumulator = 0f;
        // Defaults to the first action; with all frequencies zero the roll is 0 and index 0
        // matches at once.
        var foundActionIndex = 0;
        for (int i = 0; i < bossActions.Count; i++)
        {
            frequencyAccumulator += bossActions[i].Frequency;
            if (frequencyAccumulator >= randomTotalFrequency)
            {
                foundActionIndex = i;
                break;
            }
        }

        return foundActionIndex;
    }

    /// <summary>
    /// Lists each action's name and its conditions; the argument must equal detailed exactly to add
    /// every public field of the action with its value.
    /// </summary>
    void getBossActionsDescription(string detailedInfo)
    {
        var stringBuilder = new StringBuilder();
        stringBuilder.AppendLine("===========BOSS INFO===========");
        stringBuilder.AppendLine();
        for (int i = 0; i < BossFightConfig.ActionContainers.Count; i++)
        {
            var bossActionContainer = BossFightConfig.ActionContainers[i];
            stringBuilder.Append("Action name: ");
            stringBuilder.AppendLine(bossActionContainer.BossAction.ToString());

            if (detailedInfo.Equals("detailed"))
            {
                var publicFields = bossActionContainer.BossAction.GetType().GetFields().Where(f => f.IsPublic).ToArray();
                foreach (var field in publicFields)
                {
                    stringBuilder.Append(field.Name).Append(": ");
                    stringBuilder.AppendLine(field.GetValue(bossActionContainer.BossAction).ToString());
                }
            }

            for (int j = 0; j < bossActionContainer.ActionConditions.Count; j++)
            {
                var actionCondition = bossActionContainer.ActionConditions[j];
                stringBuilder.Append(string.Format("Condition {0}: ", j));
                stringBuilder.AppendLine(actionCondition.ToString());
            }
            stringBuilder.AppendLine();
        }

    }

    void stopCurrentAction()
    {
        if (currentBossAction != null)
        {
            currentBossAction.BossAction.StopAction();
        }
    }

    public void AnimationEvent(string param)
    {
        // Passes an animation event's string on to the running action, so an action must be set
        // when it fires.
        currentBossAction.BossAction.AnimationEvent(param);
    }
}
