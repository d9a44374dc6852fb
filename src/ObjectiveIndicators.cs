/*
 * Drives the on-screen arrows that point at the mission's current objectives. Whenever the mission
 * controller reports a status change, the arrows are reassigned by index to the active,
 * non-optional, unfinished objectives that want an arrow. Arrows without an objective are hidden.
 * Each frame Update runs a reminder timer. If the player stays beyond
 * ObjectiveArrow.MaximumDistanceFromObjective of every targeted objective for 60 seconds, the
 * closest of those objectives has its arrow flagged to remind.
 */
using System.Collections.Generic;
using System.Linq;
using Tayx.Graphy;
using UnityEngine;

public class ObjectiveIndicators : MonoBehaviour
{
    /// <summary>
    /// Seconds the player must stay far from every objective before a reminder appears.
    /// </summary>
    const float reminderActivationTime = 60;

    public List<ObjectiveArrow> ObjectiveArrows;

    float timeToActivateReminder = reminderActivationTime;

    protected virtual void Start()
    {
        // Subscribes first, then runs the handler once so the arrows match the objectives that
        // exist at start.
        MissionController.Instance.ObjectivesStatusChanged += objectivesStatusChanged;
        objectivesStatusChanged();
    }

    protected virtual void OnDestroy()
    {
        if (MissionController.Instance != false)
        {
            MissionController.Instance.ObjectivesStatusChanged -= objectivesStatusChanged;
        }
    }

    private void Update()
    {
        // find closest objective
        ObjectiveArrow closestObjective = null;
        float closestDistance = float.PositiveInfinity;
        
        // True when every arrow either has no target or is farther than the maximum distance,
        // meaning the player is near none of them.
        bool arePlayerNearAllObjectives = ObjectiveArrows.All(x => x.getTargetObjective() == null || x.DistanceFromObjective > ObjectiveArrow.MaximumDistanceFromObjective);
        
        // Deactivate all reminders...
        for (int i = 0; i < ObjectiveArrows.Count; i++)
        {
            // Flags are cleared every frame, so at most one arrow ends up reminding on a given
            // frame.
            ObjectiveArrows[i].ShouldRemind = false;
        }
        if (arePlayerNearAllObjectives)
        {
            // Count down till a reminder is activated
            if (timeToActivateReminder > 0)
            {
                timeToActivateReminder -= Time.deltaTime;
            }
            else
            {
                // Once the timer has run out, this search repeats every frame, so the reminder
                // moves to whichever far objective is currently closest.
                for (int i = 0; i < ObjectiveArrows.Count; i++)
                {
                    if (ObjectiveArrows[i].getTargetObjective() != null && ObjectiveArrows[i].DistanceFromObjective > ObjectiveArrow.MaximumDistanceFromObjective &&
                        ObjectiveArrows[i].DistanceFromObjective < closestDistance)
                    {
                        closestObjective = ObjectiveArrows[i];
                        closestDistance = ObjectiveArrows[i].DistanceFromObjective;
                    }
                }

                if (closestObjective != null)
                    closestObjective.ShouldRemind = true;
            }
        }
        else
        {
            // Coming within range of any targeted objective restarts the full 60-second countdown.
            timeToActivateReminder = reminderActivationTime;
        }
    }

    private void objectivesStatusChanged()
    {
        List<Objective> activeObjectives = getActiveObjectives();

        for (int i = 0; i < ObjectiveArrows.Count; i++)
        {
            // True when arrow i has a matching active objective. With 3 arrows and 2 active
            // objectives, arrows 0 and 1 are shown and arrow 2 is hidden.
            bool isMoreObjectivesThanActiveObjectives = i <= activeObjectives.Count - 1;
             
            if (isMoreObjectivesThanActiveObjectives)
            {
                // Point this indicator at its active objective
                ObjectiveArrows[i].SetColor(activeObjectives[i].Handler.GetColor());
                ObjectiveArrows[i].setTargetObjective(activeObjectives[i].ObjectiveGameObject.transform);
            }
            ObjectiveArrows[i].gameObject.SetActive(isMoreObjectivesThanActiveObjectives);
        }
    }

    private List<Objective> getActiveObjectives()
    {
        List<Objective> activeObjectives = new List<Objective>();

        List<Objective> currentObjectives = GameData.Instance.GetCurrentMission().Objectives;
        for (int i = 0; i < currentObjectives.Count; i++)
        {
            // An objective gets an arrow only if it is active, not optional, asks for an arrow and
            // is not finished.
            if (currentObjectives[i].Handler.IsActive() && !currentObjectives[i].IsOptional &&
                currentObjectives[i].Handler.ShowIndicatorArrow() && !currentObjectives[i].Handler.IsFinished() )
                activeObjectives.Add(currentObjectives[i]);
        }

        return activeObjectives;
    }
}
