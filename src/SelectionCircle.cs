/*
 * Shows and hides a selection ring with paired scale and alpha tweens. Select shrinks it from 1.3×
 * to normal while fading it in. Deselect grows it back to 1.3× while fading it out, then
 * deactivates the object. isSelected makes repeated calls no-ops. If animateFirstTime starts
 * false, the first Select only activates the ring and sets the flag, so later selects animate.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectionCircle : MonoBehaviour {

    public bool animateFirstTime;

    private Image circleImage;
    private bool isSelected = false;

    private float showAnimLength = 0.6f;
    private float hideAnimLength = 0.4f;
    private Vector3 maxAnimScale = new Vector3(1.3f, 1.3f, 1.3f);

    protected virtual void Awake()
    {
        circleImage = GetComponent<Image>();
    }

    public void Select()
    {
        if (!isSelected)
        {
            gameObject.SetActive(true);
            if (!animateFirstTime)
            {
                animateFirstTime = true;
            }
            else
            {
                transform.localScale = maxAnimScale;
                // Stopping cancels a running hide, including its pending deactivation, before the
                // show starts.
                iTween.Stop(gameObject);
                iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f),
                                                  "time", showAnimLength,
                                                  "islocal", true,
                                                  "easetype", iTween.EaseType.easeOutCubic,
                                                  "delay", 0.02f));

                // Fading from the current alpha lets an interrupted hide reverse without a jump.
                iTween.ValueTo(gameObject, iTween.Hash("from", circleImage.color.a,
                                                      "to", 1f,
                                                      "time", showAnimLength,
                                                      "easeType", iTween.EaseType.easeOutCubic,
                                                       "onupdate", "updateAlpha"));
            }

            isSelected = true;
        }
    }

    public void Deselect()
    {
        if (isSelected)
        {
            iTween.Stop(gameObject);
            iTween.ScaleTo(gameObject, iTween.Hash("scale", maxAnimScale,
                                                   "time", hideAnimLength,
                                                   "islocal", true,
                                                   "easetype", iTween.EaseType.easeOutCubic,
                                                   "delay", 0.02f));

            iTween.ValueTo(gameObject, iTween.Hash("from", circleImage.color.a,
                                                   "to", 0f,
                                                   "time", hideAnimLength,
                                                   "easeType", iTween.EaseType.easeOutCubic,
                                                   "onupdate", "updateAlpha",
                                                   "oncomplete", "disableObject"));

            isSelected = false;
        }
    }

    protected virtual void updateAlpha(float a){
        // Forces the colour to white, so any tint is replaced and only alpha varies.
        circleImage.color = new Color(1, 1, 1, a);
    }

    protected virtual void disableObject() {
        gameObject.SetActive(false);
    }
}
