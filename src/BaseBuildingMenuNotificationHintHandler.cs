/*
 * Holds a notification hint object and writes text into the first Text component found under it,
 * starting empty.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class BaseBuildingMenuNotificationHintHandler : MonoBehaviour
{
	public GameObject NotificationHint;

	private Text NotificationHintText;

	private bool IsShown;

	public void Awake()
	{
		NotificationHintText = NotificationHint.GetComponentInChildren<Text>();
		NotificationHintText.text = string.Empty;
	}

	public void SetText(string TextToSet)
	{
		NotificationHintText.text = TextToSet;
	}
}
