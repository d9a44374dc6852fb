using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// One step of a menu tutorial: Execute runs the step's actions, and the step ends when the player
/// presses its end button, which runs the end action (usually the next step's Execute).
/// </summary>
public class TutorialStep
{
	private List<Action> onExecuteActions = new List<Action>();
	private Button endButton;
	private UnityAction endButtonListener;

	public void AddOnExecuteAction(Action action)
	{
		onExecuteActions.Add(action);
	}

	/// <summary>
	/// The button keeps its own listeners; the end action runs once, on its first press after this
	/// call.
	/// </summary>
	public void SetEndButton(Button button, Action onStepEnd)
	{
		removeEndButtonListener();
		endButton = button;
		endButtonListener = () =>
		{
			removeEndButtonListener();
			if (onStepEnd != null)
				onStepEnd();
		};
		endButton.onClick.AddListener(endButtonListener);
	}

	public void Execute()
	{
		for (int i = 0; i < onExecuteActions.Count; i++)
		{
			onExecuteActions[i]();
		}
	}

	private void removeEndButtonListener()
	{
		if (endButton != null)
		{
			endButton.onClick.RemoveListener(endButtonListener);
		}
		endButton = null;
		endButtonListener = null;
	}
}
