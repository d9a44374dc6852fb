using System.Collections.Generic;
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
	// Which of the events the player may see (LiveEventsController's running and upcoming ones, in
	// schedule order, whose RequiredPlayerLevel the player has) this tile shows.
	public int EventIndex;

	protected LiveEvent _liveEvent;
	public LiveEvent LiveEvent { get { return _liveEvent; } }

	/// <summary>
	/// A tile with no event to show is hidden.
	/// </summary>
	void Start()
	{
		List<LiveEvent> events = LiveEventsController.Instance.getEvents(false).FindAll(e => e.requiredPlayerLevel <= GameData.Instance.getPlayerLevel());
		if (EventIndex < events.Count)
			Setup(events[EventIndex]);
		else
			gameObject.SetActive(false);
	}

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
