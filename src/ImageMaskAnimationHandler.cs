/*
 * Animates an Image's fill amount so it works as a reveal or hide mask. Each public fade method
 * sets the starting fill and the fill origin and raises one flag. Update then changes fill by
 * fadeSpeed every frame until it reaches 1 or drops below 0. Both outward fades deactivate this
 * GameObject when they finish. hideMenu hides a separate object after hidetime seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ImageMaskAnimationHandler : MonoBehaviour
{
	public Image MaskImage;
	private float fill = 1;
	public float fadeSpeed = 0.025f;

	private bool FadeIn = false, FadeOut = false, InvertFadeIn = false, InvertFadeOut = false;

	public GameObject ObjectToHide;
	public float hidetime = 0.025f;

	private void Start()
	{
		MaskImage.fillAmount = fill;
	}

	private void Update()
	{
		// With fadeSpeed 0.025, fill goes from 0 to 1 in 40 frames. The step is applied per frame,
		// so the real duration depends on frame rate.
		if (FadeIn == true)
		{
			if (fill < 1)
			{
				fill += fadeSpeed;

			}
			else
			{
				FadeIn = false;
			}

		}


		if (FadeOut == true)
		{
			if (fill < 0)
			{
				FadeOut = false;
				gameObject.SetActive(false);

			}
			else
			{
				fill -= fadeSpeed;

			}
		}

		if (InvertFadeIn == true)
		{
			if (fill < 1f)
			{
				fill += fadeSpeed;
			}
			else
			{
				InvertFadeIn = false;
			}
		}

		if (InvertFadeOut == true)
		{
			if (fill < 0f)
			{
				InvertFadeOut = false;
				gameObject.SetActive(false);
			}
			else
			{
				fill -= fadeSpeed;
			}
		}

		MaskImage.fillAmount = fill;
	}

	private IEnumerator HideMenuObj(float time)
	{
		yield return new WaitForSeconds(time);
		if (ObjectToHide)
		{
			ObjectToHide.SetActive(false);
		}
	}

	public void hideMenu()
	{
		StartCoroutine("HideMenuObj", hidetime);

	}

	public void FadeMaskIn()
	{
		fill = 0;
		FadeIn = true;
		FadeOut = false;
		MaskImage.fillOrigin = 1;
	}

	public void FadeMaskOut()
	{
		fill = 1;
		FadeOut = true;
		FadeIn = false;
		MaskImage.fillOrigin = 0;
	}

	public void InvertFadeMaskIn()
	{
		fill = 0;
		InvertFadeIn = true;
		InvertFadeOut = false;
		MaskImage.fillOrigin = 0;
	}

	public void InvertFadeMaskOut()
	{
		fill = 1;
		InvertFadeOut = true;
		InvertFadeIn = false;
		MaskImage.fillOrigin = 1;
	}
}
