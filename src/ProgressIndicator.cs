using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Base for a row of browsable markers inside ContentPanel, kept in step with a HorizontalBrowser.
/// </summary>
public class ProgressIndicator : MonoBehaviour
{
	/// <summary>
	/// Reference to panel which will display progress.
	/// </summary>
	[Tooltip("Reference to panel which will display progress")]
	public RectTransform ContentPanel;
	/// <summary>
	/// Reference to horizontal browser.
	/// </summary>
	[Tooltip("Reference to horizontal browser")]
	public HorizontalBrowser Browser;

	[HideInInspector]
	public List<ProgressIndicatorElement> CurrentElements = new List<ProgressIndicatorElement>();

	protected virtual void OnActivateElement(int missionIndex, string customTag) { }

	/// <summary>
	/// Removes every child of ContentPanel, including any non-element children such as connectors,
	/// then empties both lists so old elements cannot be browsed.
	/// </summary>
	public virtual void Clear()
	{
		Utils.RemoveChildren(ContentPanel.gameObject);
		CurrentElements.Clear();
		Browser.Clear();
	}
}
