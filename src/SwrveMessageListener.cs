using UnityEngine;

/// <summary>
/// Shows the popup canvas while a Swrve in-app message is on screen and hides it when the message
/// is dismissed.
/// </summary>
public class SwrveMessageListener : ISwrveMessageListener
{
	private Canvas popupCanvas;

	public SwrveMessageListener(Canvas popupCanvas)
	{
		this.popupCanvas = popupCanvas;
	}

	public void OnShow(SwrveMessageFormat format)
	{
		if (popupCanvas != null)
			popupCanvas.gameObject.SetActive(true);
	}

	public void OnShowing(SwrveMessageFormat format)
	{
	}

	public void OnDismiss(SwrveMessageFormat format)
	{
		if (popupCanvas != null)
			popupCanvas.gameObject.SetActive(false);
	}
}
