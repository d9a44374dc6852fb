using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A button whose click runs its onClick listeners after a short delay (real time, so it also works
/// while the game is paused), letting the press feedback play first. Taps while a click is
/// pending are ignored.
/// </summary>
public class DelayedButton : Button, IPointerClickHandler
{
	public float ClickDelay = 0.15f;

	private bool clickPending;

	public new void OnPointerClick(PointerEventData eventData)
	{
		if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable() || clickPending)
			return;
		StartCoroutine(invokeAfterDelay());
	}

	private IEnumerator invokeAfterDelay()
	{
		clickPending = true;
		yield return new WaitForSecondsRealtime(ClickDelay);
		clickPending = false;
		onClick.Invoke();
	}

	void OnDisable()
	{
		// A click pending when the button goes away is dropped with its coroutine.
		clickPending = false;
	}
}
