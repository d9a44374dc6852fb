/*
 * Drives the alpha of a black Image. On Start it fades from opaque to clear at 3 alpha per
 * unscaled second, about a third of a second. Fade darkens over fadeTime, runs midFadeAction while
 * fully black, then lightens again, calling endFadeAction once as alpha passes below 0.5. The
 * fading flag queues overlapping Fade calls.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FadeInOut : MonoBehaviour {
	bool fading;

	Image image;

	// Use this for initialization
	void Start () {
		image = GetComponent<Image>();

		image.color = new Color(0, 0, 0, 1);
		StartCoroutine(FadeIn());
	}

	IEnumerator FadeIn() {
		image.color = new Color(0, 0, 0, 1);

		yield return null;
		yield return null;

		while (image.color.a > 0)
		{
			image.color = new Color(0, 0, 0, image.color.a - Time.unscaledDeltaTime * 3);

			yield return null;
		}

		image.color = new Color(0, 0, 0, 0);
	}

	/// <summary>
	/// With an invoker, the routine runs on that behaviour, so the behaviour's lifetime, not this
	/// one's, decides whether the routine finishes.
	/// </summary>
	public void Fade(float fadeTime, System.Action midFadeAction, System.Action endFadeAction, MonoBehaviour couroutineInvoker = null)
	{
		if (couroutineInvoker != null)
		{
			couroutineInvoker.StartCoroutine(FadeRoutine(fadeTime, midFadeAction, endFadeAction));
		}
		else
		{
			StartCoroutine(FadeRoutine(fadeTime, midFadeAction, endFadeAction));
		}
	}

	IEnumerator FadeRoutine(float fadeTime, System.Action midFadeAction, System.Action endFadeAction)
	{
		// Waits for any running fade to end before starting.
		while (fading)
		{
			yield return null;
		}

		fading = true;
		while (image.color.a < 1)
		{
			// Alpha rises by delta/fadeTime, so a fadeTime of 0.5 reaches black in about half a
			// second of real time.
			image.color = new Color(0, 0, 0, image.color.a + Time.unscaledDeltaTime / fadeTime);
			yield return null;
		}
		image.color = new Color(0, 0, 0, 1);

		yield return null;
		if (midFadeAction != null)
		{
			midFadeAction();
		}
		yield return null;
		yield return null;

		while (image.color.a > 0)
		{
			image.color = new Color(0, 0, 0, image.color.a - Time.unscaledDeltaTime / fadeTime);

			if (image.color.a < 0.5 && endFadeAction != null)
			{
				endFadeAction();
				// Set to null so the callback fires only once while the fade continues.
				endFadeAction = null;
			}
			yield return null;
		}
		image.color = new Color(0, 0, 0, 0);

		fading = false;
	}
}
