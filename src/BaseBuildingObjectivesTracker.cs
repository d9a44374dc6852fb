using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Objectives tracker of the base defence: the mission is made anew for every attack, so the rows
/// are rebuilt by Restart instead of once in Start.
/// </summary>
public class BaseBuildingObjectivesTracker : ObjectivesTracker
{
    private bool subscribed;
    private bool collapsePending;

    protected override void Start()
    {
    }

    void OnEnable()
    {
        if (collapsePending)
        {
            collapsePending = false;
            _hideListAfterDelayCoroutine = StartCoroutine(hideListAfterDelay());
        }
    }

    public void Restart()
    {
        if (_objectivesDisplays != null)
        {
            for (int i = 0; i < _objectivesDisplays.Count; ++i)
            {
                Destroy(_objectivesDisplays[i].gameObject);
            }
        }

        _currentMisison = GameData.Instance.GetCurrentMission();
        _mandatoryObjectives = new List<Objective>();
        _optionalObjectives = new List<Objective>();
        _objectivesDisplays = new List<ObjectiveDisplay>();
        _objectivesHidden = false;
        _toggleCalledCount = 0;

        var mandatoryIndex = MandatoryObjectivesHeader.transform.GetSiblingIndex() + 1;
        var optionalIndex = OptionalObjectivesHeader.transform.GetSiblingIndex() + 1;

        for (int i = 0; i < _currentMisison.Objectives.Count; ++i)
        {
            // The template is inactive after the first build, so each row is switched on.
            var objectiveDisplayObject = Instantiate(TemplateDisplay, transform);
            objectiveDisplayObject.SetActive(true);

            var objectiveDisplay = objectiveDisplayObject.GetComponent<ObjectiveDisplay>();
            _objectivesDisplays.Add(objectiveDisplay);
            objectiveDisplay.SetObjective(_currentMisison.Objectives[i]);

            if (_currentMisison.Objectives[i].IsOptional)
            {
                _optionalObjectives.Add(_currentMisison.Objectives[i]);
                objectiveDisplayObject.transform.SetSiblingIndex(optionalIndex);
                ++optionalIndex;
            }
            else
            {
                _mandatoryObjectives.Add(_currentMisison.Objectives[i]);
                objectiveDisplayObject.transform.SetSiblingIndex(mandatoryIndex);
                ++mandatoryIndex;
                ++optionalIndex;
            }
        }

        // Hidden rather than destroyed, so the next Restart still finds the header.
        OptionalObjectivesHeader.gameObject.SetActive(_optionalObjectives.Count > 0);
        TemplateDisplay.SetActive(false);

        if (!subscribed)
        {
            subscribed = true;
            MissionController.Instance.ObjectivesStatusChanged += updateObjectivesStatus;
        }
        updateObjectivesStatus();

        // The list collapses a few seconds after it is shown, as in missions.
        if (gameObject.activeInHierarchy)
        {
            _hideListAfterDelayCoroutine = StartCoroutine(hideListAfterDelay());
        }
        else
        {
            collapsePending = true;
        }
    }
}
