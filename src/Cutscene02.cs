/*
 * Runs an intro cutscene. Start hides the pause button, the gameplay camera, the first actor and
 * the gameplay boss, then starts a typewriter through four localized intro texts. ActionOfNewStep
 * and SoundEventToTrigger map step numbers and event names to animator parameters and sounds. The
 * player is left active at first so its materials load, and Update hides it a moment later. Either
 * step 8 or a second skip tap ends the cutscene through TheEnd, which restores what was hidden and
 * hands control to CutsceneController.startGame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Cutscene02 : MonoBehaviour
{
    [Header ("Cutscene Settings")]
    public System.Collections.Generic.List<GameObject> CutsceneActors = new System.Collections.Generic.List<GameObject>();
    public System.Collections.Generic.List<GameObject> CutsceneEnvironment = new System.Collections.Generic.List<GameObject>();

    public Typewriter IntroTypewriter;
    public Text SkipIntroText;
    /// <summary>
    /// Time of the first skip tap; 0 means no tap yet, and −1 means the tap window has expired.
    /// </summary>
    private float SkipIntroStamp;
    private Hashtable IntroArgs;

    private System.Collections.Generic.List<MovementHandler> actorsMovementHandler = new System.Collections.Generic.List<MovementHandler>();
    private System.Collections.Generic.List<Vector3> actorsOrigin = new System.Collections.Generic.List<Vector3>();
    /// <summary>
    /// Suffix of the intro text key, counting from 1 up to 4.
    /// </summary>
    private int currentIntText = 1;
    [Tooltip("Orgin of all cutscene")]
    public Vector3 SceneOrigin;
    private int stepNr;
    private GameObject gameplayBoss;
    private GameObject pauseButton;

    private float cutsceneStartTime;
    private bool isInitialiationDone;
    /// <summary>
    /// After this many seconds, Update hides the player again.
    /// </summary>
    private const float DELAY_TIME_BEFORE_CUTSCENE_START = 0.05f;

    private void Start()
    {
        cutsceneStartTime = Time.time;

        transform.position = SceneOrigin;
        pauseButton = GameObject.Find("PauseButton");
        // Requires an object named PauseButton and a BossBehaviour in the scene; TheEnd
        // reactivates both.
        pauseButton.SetActive(false);

        LevelController levelController = LevelController.Instance;

        // The player has to be active at the beginning to properly load materials
        levelController.player.SetActive(true);

        ((Component)CutsceneController.Instance.cameraScript).gameObject.SetActive(false);
        CutsceneActors[0].SetActive(false);

        gameplayBoss = FindObjectOfType<BossBehaviour>().gameObject;
        gameplayBoss.SetActive(false);

        IntroTypewriter.setText(Localizer.Instance.getLocalizedText("XELDAR_INTRO_TEXT_" + currentIntText.ToString()));
        // Each finished text schedules the next one 2.2 seconds later; SetNextText stops after key
        // 4, which ends the chain.
        IntroTypewriter.onCompletionEnded = () => { this.Invoke("SetNextText", 2.2f); };

        SkipIntroText.gameObject.SetActive(false);

        // Shared tween arguments that fade the skip text's alpha from or to 0 over 0.3 seconds,
        // used both to show and to hide it.
        IntroArgs = new Hashtable();
        IntroArgs.Add("easeType", iTween.EaseType.linear);
        IntroArgs.Add("a", 0);
        IntroArgs.Add("time", 0.3f);
    }

    private void Update()
    {
        // Runs once; the flag stops later frames from hiding the player again.
        if (!isInitialiationDone && Time.time > cutsceneStartTime + DELAY_TIME_BEFORE_CUTSCENE_START)
        {
            // Temporary fix for CutsceneController hiding of player and camera
            isInitialiationDone = true;
            LevelController.Instance.player.SetActive(false);
        }
    }

    private void SetNextText()
    {
        currentIntText += 1;

        if (currentIntText <= 4)
            IntroTypewriter.setText(Localizer.Instance.getLocalizedText("XELDAR_INTRO_TEXT_" + currentIntText.ToString()));
    }

    public void ActionOfNewStep(int nrOfEvent)
    {
        // Step numbers outside 1 to 8 are ignored.
        switch (nrOfEvent)
        {
            case 1: //explosion xeldar start step
                CutsceneActors[1].GetComponent<Animator>().SetBool("Death", true);
                CutsceneActors[2].GetComponent<Animator>().SetBool("Death", true);
                break;
            case 2: //victory step
                CutsceneActors[0].GetComponent<Animator>().SetTrigger("VICTORY");
                break;
            case 3: //rotation right start step
                CutsceneActors[0].GetComponent<Animator>().SetBool("RotateRight", true);
                break;
            case 4: //rotation right end step
                CutsceneActors[0].GetComponent<Animator>().SetBool("RotateRight", false);
                break;
            case 5: //eye shoot
                CutsceneActors[0].GetComponent<Animator>().SetTrigger("EYE_SHOOT");
                break;
            case 6: //mortar shoot
                CutsceneActors[0].GetComponent<Animator>().SetTrigger("MORTAR_SHOOT");
                break;
            case 7: //walk forward start
                CutsceneActors[0].GetComponent<Animator>().SetBool("WalkForward", true);
                break;
            case 8: // the_end
                TheEnd();
                break;
            default:
                break;
        }
    }

    public void SoundEventToTrigger(string EventName)
    {
        // Names must match exactly; an unknown name plays nothing.
        switch (EventName)
        {
            case "Footstep":
                AudioManager.Instance.playSound(SoundIds.SOUND_ULTRA_BOSS_MOVEMENT);                
                break;
            case "Landing_Blowup":
                AudioManager.Instance.playSound(SoundIds.SOUND_BOSS_MECHANICAL_BLOWUP);
                break;
            case "Laser_Shot":
                AudioManager.Instance.playSound(SoundIds.SOUND_PLAYER_LASER_GUN);                
                break;
            case "Building_Blowup":
                AudioManager.Instance.playSound(SoundIds.SOUND_EXPLOSION);
                AudioManager.Instance.playSound(SoundIds.SOUND_ULTRA_BOSS_SINGLETOMULTI_BLOWUP);                
                break;
            case "Mortar_Shot":
                AudioManager.Instance.playSound(SoundIds.SOUND_ULTRA_BOSS_MORTAR_SHOT);
                break;
            case "Mortar_Blowup":
                AudioManager.Instance.playSound(SoundIds.SOUND_EXPLOSION);
                AudioManager.Instance.playSound(SoundIds.SOUND_ULTRA_BOSS_SINGLETOMULTI_BLOWUP);                  
                break;
            case "Barrel_Blowup":
                AudioManager.Instance.playSound(SoundIds.SOUND_ULTRA_BOSS_SINGLETOMULTI_BLOWUP);                
                break;
            case "Typerwriter":
                AudioManager.Instance.playSound(SoundIds.SOUND_ULTRA_BOSS_INTRO_TYPER);                
                break;
            case "Lab_Background":
                AudioManager.Instance.playSound(SoundIds.SOUND_ULTRA_BOSS_INTRO_LAB_BACKGROUND);
                break;
            case "Alarm":
                AudioManager.Instance.playSound(SoundIds.SOUND_ULTRA_BOSS_INTRO_ALARM);
                break;
            case "Rumble":
                AudioManager.Instance.playSound(SoundIds.SOUND_ULTRA_BOSS_INTRO_RUMBLE);
                break;
            case "Main_Impact":
                AudioManager.Instance.playSound(SoundIds.SOUND_ULTRA_BOSS_INTRO_IMPACT);
                break;
            case "Laughter":
                AudioManager.Instance.playSound(SoundIds.SOUND_ULTRA_BOSS_INTRO_LAUGHTER);
                break;
        }
    }

    public void SkipIntro()
    {
        SkipIntroText.gameObject.SetActive(true);
        // The first tap, with the stamp at 0 or −1, records the time and fades the hint in, and
        // the check below fails on that tap because no time has passed. A later tap more than 0.5
        // seconds after it ends the intro. After 3 seconds, HideIntroTap sets the stamp to −1, so
        // the next tap starts over.
        if (SkipIntroStamp <= 0f) //click for first time
        {
            SkipIntroStamp = Time.time;
            SkipIntroText.color = Color.white;
            iTween.ColorFrom(SkipIntroText.gameObject, IntroArgs);
            StartCoroutine(HideIntroTap());
        }

        if (SkipIntroStamp > 0f && (Time.time - SkipIntroStamp) > 0.5f) //click for second time
        {
            SkipIntroText.gameObject.SetActive(false);
            StartCoroutine(EndIntro(0f));
        }
    }

    private IEnumerator HideIntroTap()
    {
        // Realtime wait, so the window runs out even when the time scale is 0.
        yield return new WaitForSecondsRealtime(3f);

        SkipIntroStamp = -1f; //invalidate skiping
        iTween.ColorTo(SkipIntroText.gameObject, IntroArgs);
    }

    private IEnumerator EndIntro(float waitTime)
    {
        // Scaled-time wait; even with 0 from SkipIntro, TheEnd runs on a later frame.
        yield return new WaitForSeconds(waitTime);
        TheEnd();
    }

    /// <summary>
    /// Reactivates what Start hid, then deactivates this cutscene object, which also stops its
    /// coroutines, before CutsceneController restores its own hidden objects.
    /// </summary>
    private void TheEnd()
    {
        ((Component)CutsceneController.Instance.cameraScript).gameObject.SetActive(true);
        pauseButton.SetActive(true);
        gameplayBoss.SetActive(true);

        this.gameObject.SetActive(false);

        CutsceneController.Instance.startGame();
    }
}
