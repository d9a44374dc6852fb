using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A countdown bar on the in-game canvas, held offsetY above its owner (e.g. the freeze on the
/// player). The fill runs from full to empty over the duration once counting starts; then, or
/// when the owner is gone, the element removes itself.
/// </summary>
public class DurationElement : MonoBehaviour
{
	public Image durationFill;
	public float offsetY;

	private GameObject _owner;
	private float _duration;
	private float _startTimestamp;
	private bool _counting;

	public void assignOwner(GameObject owner)
	{
		_owner = owner;
		gameObject.SetActive(true);
		HealthBarElement.followOwner(transform, _owner, offsetY);
	}

	public void SetDuration(float duration)
	{
		_duration = duration;
	}

	public void StartCounting()
	{
		_counting = true;
		refreshStartTimestamp();
	}

	/// <summary>
	/// Starts the same duration over from now.
	/// </summary>
	public void refreshStartTimestamp()
	{
		_startTimestamp = Time.time;
		if (durationFill)
		{
			durationFill.fillAmount = 1f;
		}
	}

	void LateUpdate()
	{
		if (_owner == null)
		{
			Destroy(gameObject);
			return;
		}

		HealthBarElement.followOwner(transform, _owner, offsetY);

		if (_counting)
		{
			float left = _duration > 0f ? 1f - (Time.time - _startTimestamp) / _duration : 0f;
			if (durationFill)
			{
				durationFill.fillAmount = Mathf.Clamp01(left);
			}
			if (left <= 0f)
			{
				Destroy(gameObject);
			}
		}
	}
}
