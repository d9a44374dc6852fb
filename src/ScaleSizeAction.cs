/*
 * Grows the boss by multiplying its current local scale by Scale with an iTween tween, then ends
 * the action after AnimationTime seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "NewBossAction", menuName = "Config/BossActions/ScaleSizeAction")]
public class ScaleSizeAction : BossAction
{
    public float Scale = 1.5f;
    public float AnimationTime = 1.0f;

    public override void Initialize()
    {
        
    }
    
    public override void StartAction(GameObject parent, GameObject target = null)
    {
        Vector3 newScale = parent.transform.localScale * Scale;
        // The tween always lasts 1 s, while the action's end is timed by AnimationTime alone. A
        // Scale of 1.5 turns a scale of 2 into 3 on each axis.
        iTween.ScaleTo(parent, iTween.Hash("easeType", iTween.EaseType.easeOutSine, "scale", newScale, "time", 1.0f, "islocal", true, "delay", 0.02f));
        // The coroutine is not kept, so StopAction leaves both the tween and the delayed end
        // running.
        LevelController.Instance.StartCoroutine(delayedScaleCompleted());
    }

    private IEnumerator delayedScaleCompleted()
    {
        yield return new WaitForSeconds(AnimationTime);
        callActionEnded();
    }

    public override void AnimationEvent(string param)
    {
        
    }

    public override void StopAction()
    {
        
    }
}
