/*
 * On hitting the player, this bullet disables movement, the attack button and every skill slot for
 * freezeDuration seconds, and shows a freeze effect tracked by a duration element. The effect
 * object, the duration element and the running coroutine are static, so all freezing bullets share
 * a single freeze. A hit while the player is already frozen stops the running coroutine and starts
 * a new one that refreshes the existing element rather than spawning another effect. The
 * coroutines run on LevelController because the bullet deactivates itself right after the hit.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FreezingBulletHandler : BulletHandler
{
    public GameObject FreezeEffect;

    private static GameObject freezeEffectGameobject;
    private static DurationElement durationElement;
    private static Coroutine freezingCoroutine;
    private float freezeDuration = 2f;

    protected override void collidedWith(GameObject obj)
    {
        base.collidedWith(obj);

        if (obj.tag == "Player")
        {
            // The stopped coroutine never reaches its cleanup. The new coroutine reuses the same
            // effect and restores the controls when it ends.
            if (freezingCoroutine != null)
            {
                LevelController.Instance.StopCoroutine(freezingCoroutine);
                freezingCoroutine = LevelController.Instance.StartCoroutine(freezePlayer(obj, true));
            }
            else
            {
                freezingCoroutine = LevelController.Instance.StartCoroutine(freezePlayer(obj, false));
            }

            gameObject.SetActive(false);
        }
    }

    public void SetFreezeDuration(float duration)
    {
        freezeDuration = duration;
    }

    IEnumerator freezePlayer(GameObject target, bool isAlreadyFrozen)
    {
        var tapToMove = target.GetComponent<TapToMove>();
        // The controls are looked up by scene object name on every freeze. Only children of
        // ActionButtons that carry a SkillSlot are collected.
        var attackButton = GameObject.Find("AttackButton").GetComponent<Button>();
        var actionButtonsContainer = GameObject.Find("ActionButtons");
        var skillSlots = new System.Collections.Generic.List<SkillSlot>();
        for (int i = 0; i < actionButtonsContainer.transform.childCount; i++)
        {
            var skillSlot = actionButtonsContainer.transform.GetChild(i).GetComponent<SkillSlot>();
            if (skillSlot)
            {
                skillSlots.Add(skillSlot);
            }
        }

        for (int i = 0; i < skillSlots.Count; i++)
        {
            skillSlots[i].setButtonInteractable(false);
        }

        attackButton.interactable = false;

        tapToMove.stop(true);
        tapToMove.enabled = false;

        if (!isAlreadyFrozen)
        {
            freezeEffectGameobject = Instantiate(FreezeEffect, target.transform, false);

            durationElement = LevelController.Instance.RequestDurationElement();
            durationElement.assignOwner(freezeEffectGameobject);
            durationElement.SetDuration(freezeDuration);
            durationElement.StartCounting();
        }
        else
        {
            durationElement.refreshStartTimestamp();
        }

        // The wait counts from the latest hit, so hitting a frozen player extends the freeze to
        // freezeDuration after that hit.
        yield return new WaitForSeconds(this.freezeDuration);

        // This is cleared before cleanup so that the next hit starts a fresh freeze with a new
        // effect and a new duration element.
        freezingCoroutine = null;

        Destroy(freezeEffectGameobject);
        freezeEffectGameobject = null;

        tapToMove.enabled = true;
        attackButton.interactable = true;

        for (int i = 0; i < skillSlots.Count; i++)
        {
            skillSlots[i].setButtonInteractable(true);
        }
    }
}
