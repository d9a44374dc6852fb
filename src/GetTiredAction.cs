/*
 * Makes the boss look tired for TimeSeconds. The coroutine sets TiredOn and grows a confused
 * effect on the Spine4 bone from zero to 0.1 scale over 0.5 s. It then waits, sets TiredOff,
 * shrinks the effect back over 0.5 s, hides it and ends the action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewBossAction", menuName = "Config/BossActions/GetTiredAction")]
public class GetTiredAction : BossAction
{

    public float TimeSeconds = 4;

    private Animator animator;
    private GameObject confusedBossEffect;
    private Coroutine tiredCoroutine;

    public override void Initialize()
    {
    }

    public override void StartAction(GameObject parent, GameObject target = null)
    {
        animator = parent.GetComponent<Animator>();
        // The effect is loaded and instantiated only on the first start, then reused.
        if (confusedBossEffect == null)
        {
            Transform boneToParent = parent.transform.FindDeepChild("Spine4");
            confusedBossEffect = Instantiate(Resources.Load("Effects/Particles/ConfusedBossEffect"), boneToParent) as GameObject;
        }

        tiredCoroutine = LevelController.Instance.StartCoroutine(actionCoroutine(parent, target));
    }

    private IEnumerator actionCoroutine(GameObject parent, GameObject target = null)
    {
        animator.SetTrigger("TiredOn");

        confusedBossEffect.SetActive(true);
        confusedBossEffect.transform.localScale = Vector3.zero;
        iTween.ScaleTo(confusedBossEffect.gameObject, new Hashtable() { { "scale", new Vector3(0.1f, 0.1f, 0.1f) }, { "time", 0.5f }, { "islocal", true } });

        yield return new WaitForSeconds(TimeSeconds);
        animator.SetTrigger("TiredOff");

        iTween.ScaleTo(confusedBossEffect.gameObject, new Hashtable() { { "scale",new Vector3(0f, 0f, 0f) }, { "time", 0.5f }, { "islocal", true } });

        // Waits out the 0.5 s shrink before hiding the effect.
        yield return new WaitForSeconds(0.5f);
        confusedBossEffect.SetActive(false);
        callActionEnded();
    }

    public override void AnimationEvent(string param)
    {
    }

    /// <summary>
    /// Stopping skips the rest of the coroutine, including TiredOff, hiding the effect and
    /// callActionEnded.
    /// </summary>
    public override void StopAction()
    {
        if (tiredCoroutine != null)
        {
            LevelController.Instance.StopCoroutine(tiredCoroutine);
        }
    }
}
