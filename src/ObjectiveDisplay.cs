using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the objectives list: the objective's name, progress and colour, with a mark once it
/// is finished. The section headers are rows without an objective. Hidden rows fold to zero height;
/// while the list is collapsed, rows of running objectives stay open.
/// </summary>
public class ObjectiveDisplay : MonoBehaviour
{
	public Text NameText;
	public Text ProgressText;
	public Graphic ColorMarker;
	public GameObject FinishedMark;

	private const float FoldTime = 0.3f;

	private Objective _objective;
	private bool _hidden;

	public void SetObjective(Objective objective)
	{
		_objective = objective;
		UpdateObjectiveStatus();
	}

	public void UpdateObjectiveStatus()
	{
		if (_objective == null || _objective.Handler == null)
		{
			return;
		}

		IObjectiveHandler handler = _objective.Handler;
		bool finished = handler.IsFinished();

		if (NameText)
		{
			NameText.text = handler.GetLocalizedName();
		}
		if (ProgressText)
		{
			// Whole percent, e.g. 3 of 5 kills shows 60%.
			ProgressText.text = finished ? string.Empty : Mathf.FloorToInt(Mathf.Clamp01(handler.GetProgress()) * 100f) + "%";
		}
		if (ColorMarker)
		{
			ColorMarker.color = handler.GetColor();
		}
		if (FinishedMark)
		{
			FinishedMark.SetActive(finished);
		}
	}

	/// <summary>
	/// Opens the row if its objective is running (active and not finished).
	/// </summary>
	public void ShowIfActive()
	{
		if (isRunning())
		{
			ChangeState(false, false, false);
		}
	}

	/// <summary>
	/// hide: fold the row, or open it. instant: no animation. force: fold even the row of a running
	/// objective, which otherwise stays open while the list is collapsed.
	/// </summary>
	public void ChangeState(bool hide, bool instant, bool force)
	{
		if (hide && isRunning() && !force)
		{
			hide = false;
		}
		if (hide == _hidden && !instant)
		{
			return;
		}
		_hidden = hide;

		Vector3 scale = hide ? new Vector3(1f, 0f, 1f) : Vector3.one;
		iTween.Stop(gameObject);
		if (instant)
		{
			transform.localScale = scale;
		}
		else
		{
			iTween.ScaleTo(gameObject, scale, FoldTime);
		}
	}

	private bool isRunning()
	{
		return _objective != null && _objective.Handler != null && _objective.Handler.IsActive() && !_objective.Handler.IsFinished();
	}
}
