using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The big horde countdown text (object tagged "CountDownText"). Each AnimateCounter shows a text
/// that pops in from the start scale to the standard scale, holds, then moves to the end scale
/// while fading out.
/// </summary>
[RequireComponent(typeof(Text))]
public class FullScreenCountDownHandler : MonoBehaviour
{
	public float PopInTime = 0.2f;
	public float HoldTime = 0.5f;
	public float FadeOutTime = 0.25f;

	private float startScale = 1f;
	private float standardScale = 1f;
	private float endScale = 1f;
	private Text counterText;
	private Coroutine animationRoutine;

	void Awake()
	{
		counterText = GetComponent<Text>();
		setAlpha(0f);
	}

	public void SetStartScale(float scale)
	{
		startScale = scale;
	}

	public void SetStandardScale(float scale)
	{
		standardScale = scale;
	}

	public void SetEndScale(float scale)
	{
		endScale = scale;
	}

	/// <summary>
	/// A new counter replaces the one still animating.
	/// </summary>
	public void AnimateCounter(string text)
	{
		counterText.text = text;
		if (animationRoutine != null)
		{
			StopCoroutine(animationRoutine);
		}
		animationRoutine = StartCoroutine(animate());
	}

	private IEnumerator animate()
	{
		setAlpha(1f);
		for (float time = 0f; time < PopInTime; time += Time.deltaTime)
		{
			setScale(Mathf.Lerp(startScale, standardScale, time / PopInTime));
			yield return null;
		}
		setScale(standardScale);

		yield return new WaitForSeconds(HoldTime);

		for (float time = 0f; time < FadeOutTime; time += Time.deltaTime)
		{
			setScale(Mathf.Lerp(standardScale, endScale, time / FadeOutTime));
			setAlpha(1f - time / FadeOutTime);
			yield return null;
		}
		setScale(endScale);
		setAlpha(0f);
		animationRoutine = null;
	}

	private void setScale(float scale)
	{
		transform.localScale = Vector3.one * scale;
	}

	private void setAlpha(float alpha)
	{
		Color color = counterText.color;
		color.a = alpha;
		counterText.color = color;
	}
}
