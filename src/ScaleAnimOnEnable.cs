/*
 * Each time the object is enabled, resets it to unit scale, cancels its tweens and springs it in
 * from 1.5× over 0.3 real-time seconds after a 0.02 s delay.
 */
using UnityEngine;

public class ScaleAnimOnEnable : MonoBehaviour {

    protected virtual void OnEnable(){
        transform.localScale = Vector3.one;
        iTween.Stop(gameObject);
        iTween.ScaleFrom(gameObject,
                         iTween.Hash("easeType", iTween.EaseType.easeOutBack,
                                     "scale", new Vector3(1.5f, 1.5f, 1.5f),
                                     "time", 0.3f,
                                     "islocal", true,
                                     "movetopath", false,
                                     "ignoretimescale", true,
                                     "delay", 0.02f));
    }
}
