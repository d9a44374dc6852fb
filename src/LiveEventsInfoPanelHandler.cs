using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Details of the live event behind a tile: name and time left; subclasses add what their event
/// type shows. The Android back button closes it.
/// </summary>
public class LiveEventsInfoPanelHandler : MonoBehaviour
{
	[Header( "Info Panel" )]
	public Text TitleText;
	public Text TimeLeftText;
	// Chest shown for the event's chest rewards.
	public TokenCurrencyChest RewardChest;

	protected LiveEventsTileHandler LiveEventsTileHandlerReference;
	protected LiveEvent _liveEvent;

	public void Show(LiveEventsTileHandler tile)
	{
		LiveEventsTileHandlerReference = tile;
		_liveEvent = tile.LiveEvent;
		gameObject.SetActive(true);
		SetUpInfo();
	}

	protected virtual void SetUpInfo()
	{
		TitleText.text = Localizer.text(_liveEvent.eventType);
		TimeLeftText.text = LiveEventsTileHandlerReference.GetTimeText();
	}

	void Update()
	{
		if (_liveEvent != null)
		{
			TimeLeftText.text = LiveEventsTileHandlerReference.GetTimeText();
		}
	}

	void OnEnable()
	{
		GameData.Instance.setAndroidBackButtonAction(Close);
	}

	void OnDisable()
	{
		if (GameData.Instance)
			GameData.Instance.setAndroidBackButtonAction(null);
	}

	public void PlayClicked()
	{
		Close();
		LiveEventsTileHandlerReference.PlayClicked();
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}
}
