using UnityEngine;

/// <summary>
/// Receives the custom action of a button in a Swrve in-app message; the action is a deep link
/// (e.g. "addcoins 100;menushop") and runs through Deeplink.
/// </summary>
public class SwrveButtonListener : ISwrveCustomButtonListener
{
	public void OnAction(string customAction)
	{
		if (Deeplink.Instance != null)
		{
			Deeplink.Instance.execute(customAction);
		}
		else
		{
			Debug.Log("SwrveButtonListener: no Deeplink to run " + customAction);
		}
	}
}
