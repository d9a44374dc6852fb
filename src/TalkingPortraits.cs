/*
 * Fades a top and bottom stripe in and out together with an iTween value tween that calls
 * updateStripes by name each frame. Showing cancels any pending hide and running tween, activates
 * both stripes, and fades from the current alpha to 1 over 0.5 seconds. Hiding waits the delay in
 * real time, then fades to 0 and deactivates the stripes when the tween completes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TalkingPortraits : MonoBehaviour
{
    public CanvasGroup BottomStripe;
    public CanvasGroup TopStripe;
    public Text BottomFadeText;

    private Coroutine delayedHideCoroutine;

    private const float animTime = 0.5f;

    public void Awake()
    {
        BottomStripe.alpha = 0f;
        TopStripe.alpha = 0f;
    }

    public void SetText(string text)
    {
        BottomFadeText.text = text;
    }

    public void ShowTalkingHead()
    {
        if (this.delayedHideCoroutine != null)
        {
            StopCoroutine(this.delayedHideCoroutine);
        }

        iTween.Stop(this.gameObject);

        this.BottomStripe.gameObject.SetActive(true);
        this.TopStripe.gameObject.SetActive(true);

        // Starting from the current alpha lets a show reverse a hide midway without a jump.
        iTween.ValueTo(this.gameObject, iTween.Hash(new object[]
        {
            "from",
            BottomStripe.alpha,
            "to",
            1f,
            "time",           
            animTime,
            "onupdate",
            "updateStripes",
            "easetype",
            iTween.EaseType.easeOutCubic
        }));
    }

    public void HideTalkingHead(float delay = 1f)
    {
        if (this.delayedHideCoroutine != null)
        {
            StopCoroutine(this.delayedHideCoroutine);
        }
        // A new hide replaces any pending one, so only the last delay counts.
        this.delayedHideCoroutine = StartCoroutine(hideCoroutine(delay));
    }

    IEnumerator hideCoroutine(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        // Stops a show tween that is still running, so the two do not fight over alpha.
        iTween.Stop(this.gameObject);
        iTween.ValueTo(this.gameObject, iTween.Hash(new object[]
        {
            "from",
            BottomStripe.alpha,
            "to",
            0f,
            "time",
            animTime,
            "onupdate",
            "updateStripes",
            "easetype",
            iTween.EaseType.easeInCubic,
            "oncomplete",
            "hideAnimationCompleted"
        }));
    }

    protected void hideAnimationCompleted()    
    {
        this.TopStripe.gameObject.SetActive(false);
        this.BottomStripe.gameObject.SetActive(false);
    }

	protected void updateStripes(float value)
	{
		this.BottomStripe.alpha = value;
		this.TopStripe.alpha = value;
	}
}
