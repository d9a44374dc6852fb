using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared overlay of the menu tutorials: a dark background that blocks the menu, the highlighted
/// UI elements raised above it, the pointing hand and the hint box.
/// </summary>
public class TutorialManager : MonoBehaviour
{
	public Image BackgroundFade;
	public TutorialHandHandler TutorialHandHandler;
	public RectTransform TutorialHint;
	public Text TutorialHintText;

	// Background alpha when faded in, and the time each fade takes.
	public float BackgroundFadeAlpha = 0.75f;
	public float BackgroundFadeTime = 0.3f;
	// Highlighted elements draw with this order, above the background.
	public int HighlightSortingOrder = 100;

	private class Highlight
	{
		public GameObject Element;
		public Canvas AddedCanvas;
		public GraphicRaycaster AddedRaycaster;
	}

	private List<Highlight> highlights = new List<Highlight>();
	private Coroutine backgroundFadeRoutine;

	static TutorialManager instance;
	public static TutorialManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<TutorialManager>();
			}
			return instance;
		}
	}

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public void FadeBackgroundIn()
	{
		startBackgroundFade(BackgroundFadeAlpha, false);
	}

	public void FadeBackgroundOut()
	{
		startBackgroundFade(0f, false);
	}

	/// <summary>
	/// Clears the background and darkens it again, marking the change of step.
	/// </summary>
	public void FadeBackgroundOutIn()
	{
		startBackgroundFade(BackgroundFadeAlpha, true);
	}

	private void startBackgroundFade(float targetAlpha, bool fadeOutFirst)
	{
		if (backgroundFadeRoutine != null)
		{
			StopCoroutine(backgroundFadeRoutine);
			backgroundFadeRoutine = null;
		}
		// The background catches taps meant for the menu while it is visible.
		BackgroundFade.raycastTarget = targetAlpha > 0f;

		if (gameObject.activeInHierarchy)
		{
			backgroundFadeRoutine = StartCoroutine(fadeBackground(targetAlpha, fadeOutFirst));
		}
		else
		{
			// No coroutine runs on an inactive object, so the fade ends at once.
			setBackgroundAlpha(targetAlpha);
		}
	}

	private IEnumerator fadeBackground(float targetAlpha, bool fadeOutFirst)
	{
		if (fadeOutFirst)
		{
			yield return fadeBackgroundAlpha(0f);
		}
		yield return fadeBackgroundAlpha(targetAlpha);
		backgroundFadeRoutine = null;
	}

	private IEnumerator fadeBackgroundAlpha(float targetAlpha)
	{
		float startAlpha = BackgroundFade.color.a;
		float time = 0f;
		while (time < BackgroundFadeTime)
		{
			time += Time.unscaledDeltaTime;
			setBackgroundAlpha(Mathf.Lerp(startAlpha, targetAlpha, time / BackgroundFadeTime));
			yield return null;
		}
		setBackgroundAlpha(targetAlpha);
	}

	private void setBackgroundAlpha(float alpha)
	{
		Color color = BackgroundFade.color;
		color.a = alpha;
		BackgroundFade.color = color;
	}

	/// <summary>
	/// Draws the element above the background and lets it take taps. Highlights add up until
	/// RemoveAllUIElementsFromHightlight.
	/// </summary>
	public void HighlightUIElement(GameObject element)
	{
		if (highlights.Exists(x => x.Element == element))
			return;

		Highlight highlight = new Highlight() { Element = element };
		Canvas canvas = element.GetComponent<Canvas>();
		if (canvas == null)
		{
			canvas = element.AddComponent<Canvas>();
			highlight.AddedCanvas = canvas;
		}
		canvas.overrideSorting = true;
		canvas.sortingOrder = HighlightSortingOrder;
		if (element.GetComponent<GraphicRaycaster>() == null)
		{
			highlight.AddedRaycaster = element.AddComponent<GraphicRaycaster>();
		}
		highlights.Add(highlight);
	}

	public void RemoveAllUIElementsFromHightlight()
	{
		for (int i = 0; i < highlights.Count; i++)
		{
			Highlight highlight = highlights[i];
			if (highlight.Element == null)
				continue;
			if (highlight.AddedRaycaster != null)
			{
				DestroyImmediate(highlight.AddedRaycaster);
			}
			if (highlight.AddedCanvas != null)
			{
				DestroyImmediate(highlight.AddedCanvas);
			}
			else
			{
				Canvas canvas = highlight.Element.GetComponent<Canvas>();
				if (canvas != null)
					canvas.overrideSorting = false;
			}
		}
		highlights.Clear();
	}

	public void SetTutorialHand(GameObject target)
	{
		TutorialHandHandler.setUIPosition(target, false);
	}

	public void SetHintText(string text)
	{
		TutorialHintText.text = text;
	}

	/// <summary>
	/// Places the hint next to the target; the offset is in target sizes, so (0, -1.5) is one and a
	/// half heights below its centre.
	/// </summary>
	public void SetTutorialHintRelativePosition(RectTransform target, Vector2 relativeOffset)
	{
		Rect rect = target.rect;
		Vector3 scale = target.lossyScale;
		Vector3 offset = new Vector3(relativeOffset.x * rect.width * scale.x, relativeOffset.y * rect.height * scale.y, 0f);
		TutorialHint.position = target.position + offset;
	}

	/// <summary>
	/// Fades the object in from transparent through its CanvasGroup (added when missing).
	/// </summary>
	public static IEnumerator FadeIn(GameObject target, float duration)
	{
		CanvasGroup canvasGroup = target.GetComponent<CanvasGroup>();
		if (canvasGroup == null)
		{
			canvasGroup = target.AddComponent<CanvasGroup>();
		}
		canvasGroup.alpha = 0f;
		float time = 0f;
		while (time < duration)
		{
			time += Time.unscaledDeltaTime;
			canvasGroup.alpha = Mathf.Clamp01(time / duration);
			yield return null;
		}
		canvasGroup.alpha = 1f;
	}
}
