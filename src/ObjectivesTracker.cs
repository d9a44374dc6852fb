/*
 * Builds one display row per objective of the current mission, grouping mandatory rows under one
 * header and optional rows under the other, then keeps them in step with mission progress. Start
 * creates the rows, subscribes updateObjectivesStatus to the mission controller's change event and
 * runs it once; OnDestroy removes that subscription. The list collapses on its own three seconds
 * after start unless it has already been toggled. ToggleHidingObjectives flips between collapsed
 * and expanded and rotates the arrow to match.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectivesTracker : MonoBehaviour
{
	public GameObject TemplateDisplay;
	public ObjectiveDisplay MandatoryObjectivesHeader;
	public ObjectiveDisplay OptionalObjectivesHeader;
	public RectTransform HideArrow;

	protected Mission _currentMisison;
	protected List<Objective> _mandatoryObjectives;
	protected List<Objective> _optionalObjectives;
	protected List<ObjectiveDisplay> _objectivesDisplays;
	protected bool _objectivesHidden;
	/// <summary>
	/// Counts every toggle, automatic or not; hideListAfterDelay only collapses the list while this
	/// is still zero.
	/// </summary>
	protected int _toggleCalledCount;
	protected Coroutine _hideListAfterDelayCoroutine;

	protected virtual void Start()
	{
		_currentMisison = GameData.Instance.GetCurrentMission();
		_mandatoryObjectives = new List<Objective>();
		_optionalObjectives = new List<Objective>();
		_objectivesDisplays = new List<ObjectiveDisplay>();

		// Rows go right after their header. Inserting a mandatory row also pushes the optional
		// header down one place, so optionalIndex advances in both branches. Example: headers at 0
		// and 1 give indices 1 and 2; after one mandatory row the optional header sits at 2, so
		// the next optional row goes to 3.
		var mandatoryIndex = MandatoryObjectivesHeader.transform.GetSiblingIndex() + 1;
		var optionalIndex = OptionalObjectivesHeader.transform.GetSiblingIndex() + 1;

		for (int i = 0; i < _currentMisison.Objectives.Count; ++i)
		{
			// Instantiate appends the copy as the last child; SetSiblingIndex below moves it into
			// its group.
			var objectiveDisplayObject = Instantiate(TemplateDisplay, transform);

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

		if (_optionalObjectives.Count == 0 && OptionalObjectivesHeader != null)
		{
			Destroy(OptionalObjectivesHeader.gameObject);
		}


		// Hidden only after the loop, so every copy is made from an active template.
		TemplateDisplay.SetActive(false);

		_hideListAfterDelayCoroutine = StartCoroutine(hideListAfterDelay());

		MissionController.Instance.ObjectivesStatusChanged += updateObjectivesStatus;
		updateObjectivesStatus();
	}

	protected IEnumerator hideListAfterDelay()
	{
		yield return new WaitForSeconds(3f);
		if(_toggleCalledCount == 0)
		{
			ToggleHidingObjectives();
		}
	}

	protected virtual void OnDestroy()
	{
		if (MissionController.Instance)
		{ 
			MissionController.Instance.ObjectivesStatusChanged -= updateObjectivesStatus;
		}
	}

	protected void updateObjectivesStatus()
	{
		for (int i = 0; i < _objectivesDisplays.Count; ++i)
		{
			_objectivesDisplays[i].UpdateObjectiveStatus();
		}

		// While collapsed, rows are asked to show only if active, and the optional header takes
		// its finished state once every optional objective is done; while expanded, every row is
		// set to its open state.
		if (_objectivesHidden)
		{
			for (int i = 0; i < _objectivesDisplays.Count; ++i)
			{
				_objectivesDisplays[i].ShowIfActive();
			}

			if (allOptionalObjectivesFinished())
			{
				OptionalObjectivesHeader.ChangeState(true, false, true);
			}
		}
		else
		{
			for (int i = 0; i < _objectivesDisplays.Count; ++i)
			{
				_objectivesDisplays[i].ChangeState(false, false, false);
			}
		}

		// The arrow appears only when there is more than one row to collapse.
		HideArrow.gameObject.SetActive(_objectivesDisplays.Count > 1);
	}

	public void ToggleHidingObjectives()
	{
		_objectivesHidden = !_objectivesHidden;

		float z = 180f;
		if (_objectivesHidden)
		{
			z = 0f;
		}
		// An event is reported only when the list is opened.
		if(!_objectivesHidden)
		{
			SWRVE.SendEvent("mission.objectiveList", null);
			SWRVE.SendUserAttributes(false);
		}
		// Stopping the running tween first keeps a quick second toggle from fighting the first
		// rotation; the arrow ends at 0 degrees when collapsed and 180 when expanded, over half a
		// second.
		iTween.Stop(HideArrow.gameObject);
		iTween.RotateTo(HideArrow.gameObject, new Hashtable() { { "z", z }, { "time", 0.5f } });

		for (int i = 0; i < _objectivesDisplays.Count; ++i)
		{
			_objectivesDisplays[i].ChangeState(_objectivesHidden, false, false);
		}
		if (allOptionalObjectivesFinished())
		{
			OptionalObjectivesHeader.ChangeState(_objectivesHidden, false, false);
		}

		_toggleCalledCount++;
	}

	private bool allOptionalObjectivesFinished()
	{
		// False when the mission has no optional objectives, so the header is left alone in that
		// case; otherwise true only if every handler reports finished.
		return _optionalObjectives.Count > 0
			&& !_optionalObjectives.ConvertAll(obj => obj.Handler.IsFinished()).Contains(false);
	}
}
