using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Menu tile of one live event: its name and the time until it ends (running) or starts
/// (upcoming). It opens the event's info panel, and the entrance popup of a running event.
/// </summary>
public class LiveEventsTileHandler : MonoBehaviour
{
	public Text TitleText;
	public Text TimeText;
	public LiveEventsInfoPanelHandler InfoPanel;
	public LiveEventsEntrancePopupHandler EntrancePopup;

	protected LiveEvent _liveEvent;
	public LiveEvent LiveEvent { get { return _liveEvent; } }

	public virtual void Setup(LiveEvent liveEvent)
	{
		_liveEvent = liveEvent;
		TitleText.text = Localizer.text(_liveEvent.eventType);
		TimeText.text = GetTimeText();
	}

	void Update()
	{
		if (_liveEvent != null)
		{
			TimeText.text = GetTimeText();
		}
	}

	public bool IsRunning()
	{
		long now = Utils.getSystemTimestamp();
		return now >= _liveEvent.startTimestamp && now < _liveEvent.endTimestamp;
	}

	/// <summary>
	/// Seconds until a running event ends, or until an upcoming one starts.
	/// </summary>
	public long GetRemainingTime()
	{
		long now = Utils.getSystemTimestamp();
		return IsRunning() ? _liveEvent.endTimestamp - now : _liveEvent.startTimestamp - now;
	}

	public string GetTimeText()
	{
		return string.Format(Localizer.text(IsRunning() ? "ENDS_IN" : "STARTS_IN"), Utils.timeInSecondsToHMS(GetRemainingTime()));
	}

	public void InfoClicked()
	{
		InfoPanel.Show(this);
	}

	/// <summary>
	/// Only a running event can be entered; the entrance popup charges its fee.
	/// </summary>
	public void PlayClicked()
	{
		if (!IsRunning())
			return;
		EntrancePopup.Setup(_liveEvent);
		EntrancePopup.gameObject.SetActive(true);
	}
}
