/*
 * Each enable fades the CanvasGroup in over FadeTime unscaled seconds. If DisableAfter is
 * positive, it then fades out and deactivates the object. DisableAfter is timed from the start of
 * the fade-in, so with FadeTime 1 and DisableAfter 4, the group is fully visible for about 3
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FadeOnEnable : MonoBehaviour 
{
	private CanvasGroup canvasGroup;
	public float FadeTime = 1;

	[Tooltip ("Seconds to disable automatically. Set negative to not use.")]
	public float DisableAfter = 4;
	
	public void Awake()
	{	
		canvasGroup = GetComponent<CanvasGroup>();
	}

	void OnEnable ()
	{
        FadeEnable();
	}

    public void FadeEnable()
    {
        StartCoroutine(FadeEnableRoutine());
    }

	IEnumerator FadeEnableRoutine() 
	{
		float time = Time.unscaledTime;
		while (canvasGroup.alpha < 1) 
		{
			canvasGroup.alpha += Time.unscaledDeltaTime / FadeTime;
			yield return null;
		}
		canvasGroup.alpha = 1;

		if (DisableAfter > 0) 
		{
			// Checks every 0.1 real-time seconds until DisableAfter seconds have passed since the
			// fade began.
			while (Time.unscaledTime < time + DisableAfter)
            {
                yield return new WaitForSecondsRealtime(0.1f);
            }

            FadeDisable();
		}
	}

    public void FadeDisable()
    {
		StartCoroutine(FadeDisableRoutine());
    }

	IEnumerator FadeDisableRoutine()
	{
        while (canvasGroup.alpha > 0)
        {
            canvasGroup.alpha -= Time.unscaledDeltaTime / FadeTime;
            yield return null;
        }
        canvasGroup.alpha = 0;
        // Deactivating ends the fade, and the next enable starts the cycle again.
        gameObject.SetActive(false);
	}

}
