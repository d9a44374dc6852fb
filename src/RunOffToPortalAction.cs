/*
 * Plays the boss's escape scene. A portal appears 7 units from the boss, the boss walks to it,
 * shrinks and rises into it, and is then killed without its usual death effects. While the
 * coroutine on LevelController runs, fog and camera follow the boss, cutscene bars are shown, and
 * the in-game action panel and boss health bar are hidden. At the end, fog and camera go back to
 * the player and the bars and panel are restored, while the boss health bar stays hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "NewBossAction", menuName = "Config/BossActions/RunOffToPortalAction")]
public class RunOffToPortalAction : BossAction
{
    private Animator animator;
    private Coroutine movementCoroutine;
    private TargetChaseHandler targetChaseHandler;
    private GameObject portal;
    private float LastStepMovementTime;
    private float MinimumTimeToNextMovementStep = 0.35f;
    public override void Initialize()
    {
        
    }
    
    public override void StartAction(GameObject parent, GameObject target = null)
    {
        portal = Instantiate(Resources.Load("Prefabs/Particles/PortalPlanet"), LevelController.Instance.transform) as GameObject;
        // The offset is in world space, so the portal appears 7 units toward positive z whichever
        // way the boss faces.
        portal.transform.position = parent.transform.position + new Vector3(0, 0, 7);
        portal.SetActive(true);
        animator = parent.GetComponent<Animator>();
        
        HealthHandler health = LevelController.Instance.player.GetComponent<HealthHandler>();
        // The minimum is taken from the player's health at the moment the escape starts.
        health.setMinHealth(health.getHealth());
        targetChaseHandler = parent.AddComponent<TargetChaseHandler>();
        targetChaseHandler.speed = 2.0f;
        targetChaseHandler.maxDistance = 1.0f;
        // Here the chase target is the portal itself, with a minimum distance of 0.
        targetChaseHandler.minDistance = 0.0f;
        targetChaseHandler.timeCompensationLimit = 0.5f;
        targetChaseHandler.maxTimeCompensation = 4.0f;
        targetChaseHandler.maxAngleDelta = 45.0f;
        targetChaseHandler.minMovementTime = 0.25f;
        targetChaseHandler.requireLineOfSight = false;
        targetChaseHandler.setTarget(portal);
        movementCoroutine = LevelController.Instance.StartCoroutine(actionCoroutine(parent, portal));
    }

    private IEnumerator actionCoroutine(GameObject parent, GameObject target = null)
    {
        float animDampTime = 0.5f;
        float currentAnimDampTime = 0.0f;
        float startAnimValue = animator.GetFloat("WalkFrontBack");
        float maxPortalMovementTime = 3.0f;

        //removing fog
        LevelController.Instance.GetComponent<FogShaderHelper>().player = parent.transform;
        CameraMain.main.GetComponent<CameraFollow>().player = parent.transform;

        //show stripe bars
        CutsceneController cutsceneController = FindObjectOfType<CutsceneController>();
        cutsceneController.cutscenePanel.SetActive(true);
        cutsceneController.showStripeBars(false);
        // hide ingame buttons
        GameObject ingameActionPanel = FindObjectOfType<IngameActionPanel>().gameObject;
        ingameActionPanel.SetActive(false);
        MissionController.Instance.BossHealthUI.gameObject.SetActive(false);

        // start walk animation in front of danger zone
        while (true)
        {
            currentAnimDampTime = currentAnimDampTime + Time.deltaTime;
            currentAnimDampTime = Mathf.Clamp(currentAnimDampTime, currentAnimDampTime, animDampTime);
            animator.SetFloat("WalkFrontBack", startAnimValue + (currentAnimDampTime / animDampTime) * (1.0f - startAnimValue));
            if (Mathf.Abs(animDampTime - currentAnimDampTime) < 0.0001f)
            {
                animator.SetFloat("WalkFrontBack", 1.0f);
                break;
            }

            yield return new WaitForEndOfFrame();
        }

        // The walk ends when the boss is within 2 units of the portal or after 3 s, whichever
        // comes first. The limit is counted in frame time.
        while (true)
        {
            float distanceToTarget = Vector3.Distance(parent.transform.position, target.transform.position);
            if (distanceToTarget <= 2.0f)
            {
                break;
            }
            maxPortalMovementTime -= Time.deltaTime;
            if (maxPortalMovementTime < 0.0f)
            {
                break;
            }

            yield return new WaitForEndOfFrame();
        }

        // The chase handler is removed first, so from here only the tweens move and scale the
        // boss.
        Destroy(targetChaseHandler);

        // Shrinking and moving both take 2 s with the same cubic ease-in, so the boss is gone as
        // it reaches 3 units above the portal. The 2 s wait below matches that time.
        iTween.ScaleTo(parent, new Hashtable
        {
            {"scale", new Vector3(0f, 0f, 0f) },
            {"time", 2.0f},
            {"islocal", true},
            {"easetype", iTween.EaseType.easeInCubic},
            {"delay", 0.02f}
        });

        //go into portal
        iTween.MoveTo(parent, iTween.Hash("position", target.transform.position + new Vector3(0, 3, 0), "easetype", iTween.EaseType.easeInCubic,"time", 2.0f, "islocal", false));
        yield return new WaitForSeconds(2.0f);

        //turn off portal with animation
        portal.GetComponent<PortalScript>().TurnOffPortal();
        // One second is left for the portal's turn-off before fog and camera return to the player.
        yield return new WaitForSeconds(1f);

        //return fog back to normal
        LevelController.Instance.GetComponent<FogShaderHelper>().player = LevelController.Instance.player.transform;
        CameraMain.main.GetComponent<CameraFollow>().player = LevelController.Instance.player.transform;

        //remove camera shake and default fall down death
        parent.GetComponent<ShakeCameraFX>().shakeOnDisable = false;
        HealthHandler h = parent.GetComponent<HealthHandler>();
        h.useGenericDeath = false;
        h.deathEffect = PoolIds.POOLED_UNNASSIGNED; ;
        h.kill();

        //hide stripe bars again
        cutsceneController.hideStripeBars(false);
        ingameActionPanel.SetActive(true);

        callActionEnded();
    }

    public override void AnimationEvent(string param)
    {
        if (param == "MovementSound")
        {
            float currentTime = Time.realtimeSinceStartup;
            // Footsteps here use a fixed volume of 0.8 and the same 0.35 s real-time gap, with no
            // distance check.
            if (currentTime - LastStepMovementTime > MinimumTimeToNextMovementStep)
            {
                SoundSpecs specs = ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_ULTRA_BOSS_MOVEMENT);
                AudioSource source = specs.getSource(specs.sources[0].clip);
                source.volume = 0.8f;
                AudioManager.Instance.playSound(specs);
                LastStepMovementTime = currentTime;
            }
        }
    }

    public override void StopAction()
    {
        if (movementCoroutine != null)
        {
            // A stop removes the chase handler and halts the coroutine at whatever step it has
            // reached.
            Destroy(targetChaseHandler);
            LevelController.Instance.StopCoroutine(movementCoroutine);
        }
    }
}
