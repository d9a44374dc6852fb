/*
 * Runs the in-game pause overlay: it freezes and resumes the level, fades and slides its buttons
 * in and out with iTween, and toggles the sound and music settings. init runs once and caches the
 * starting colors and tween arguments. Both pausing and resuming reuse those arguments, as From
 * tweens on pause and To tweens on resume. While it is active, the overlay is pushed onto
 * GameData's window stack, and it is popped when the overlay is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PauseScreenHandler : MonoBehaviour
{
    public LevelController controller;

    public Image soundDisabledImage;
    public Image musicDisabledImage;
    public Image soundButtonBg;
    public Image musicButtonBg;
    public Image dimmerImage;
    public Color disabledColor;

    public GameObject buttonBase;
    public GameObject debugButton;

    /// <summary>
    /// Start may not have run before the first togglePause, because the object starts inactive. For
    /// that reason init is guarded and called from both places.
    /// </summary>
    private bool _initDone = false;
    private bool _isPaused = false;
    private Color _soundBgColor;
    private Color _musicBgColor;
    private Color _dimmerColor;

    private Hashtable _colorArgs;
    private Hashtable _hideArgs;

    // Use this for initialization
    void Start()
    {
        init();
        // The object is hidden at startup unless something has already set it paused through
        // SetIsPaused.
        if (!_isPaused)
        {
            gameObject.SetActive(false);
        }

        if (Debug.isDebugBuild)
        {
            debugButton.SetActive(true);
        }
    }

    void OnEnable()
    {
        GameData.Instance.pushWindowOnStack(gameObject);
    }

    void OnDisable()
    {
        if (GameData.Instance != null)
        {
            GameData.Instance.popLastWindowFromStack();
        }

    }

    private void init()
    {
        if (!_initDone)
        {
            _initDone = true;
            _soundBgColor = soundButtonBg.color;
            _musicBgColor = musicButtonBg.color;
            _dimmerColor = dimmerImage.color;

            // The same table drives ColorFrom on pause and ColorTo on resume, so the overlay fades
            // in from clear and out to clear. ignoretimescale keeps it animating while the game is
            // frozen.
            _colorArgs = new Hashtable()
          {
            {"easeType", iTween.EaseType.easeOutSine},
            {"color", Color.clear},
            {"time", 0.3f},
            {"isrect", true},
            {"movetopath", false},
            {"ignoretimescale", true},
            {"includechildren", false}
            };

            // An x of -250 is the off-screen point the button base slides in from and back to.
            _hideArgs = new Hashtable(){
            {"easeType", iTween.EaseType.easeOutSine},
            {"x", -250},
            {"time", 0.3f},
            {"isrect", true},
            {"movetopath", false},
            {"ignoretimescale", true}
            };
        }
    }


    public bool isPaused()
    {
        return _isPaused;
    }

    public void SetIsPaused(bool NewIsPaused)
    {
        _isPaused = NewIsPaused;
    }

    public void togglePause()
    {
        // Opening a pause is refused while time is already stopped by something else. Closing an
        // open pause still proceeds.
        if (!_isPaused && Time.timeScale == 0)
        {
            return;
        }

        init();

        _isPaused = !_isPaused;

        if (_isPaused)
        {
            pauseGame();
        }
        else
        {
            resumeGame();
        }
    }

    public void pauseGame()
    {
        gameObject.SetActive(true);
        if (controller != null)
        {
            controller.pauseGame();
        }
        setButtonImageStates();
        // The cached dimmer color is restored before the fade-in plays.
        dimmerImage.color = _dimmerColor;

        RectTransform baseRect = buttonBase.GetComponent<RectTransform>();
        // The button base is placed at its shown position first, so that MoveFrom has a target to
        // slide toward.
        baseRect.anchoredPosition = new Vector2(baseRect.rect.width / 2, baseRect.anchoredPosition.y);

        iTween.ColorFrom(gameObject, _colorArgs);
        iTween.MoveFrom(buttonBase, _hideArgs);

        SWRVE.SendEvent("mission.optionScreen");
        SWRVE.SendUserAttributes();
    }

    public void setButtonImageStates()
    {
        if (GameData.Instance.isSoundEnabled())
        {
            soundDisabledImage.gameObject.SetActive(false);
            soundButtonBg.color = _soundBgColor;
        }
        else
        {
            soundDisabledImage.gameObject.SetActive(true);
            soundButtonBg.color = disabledColor;
        }

        if (GameData.Instance.isMusicEnabled())
        {
            musicDisabledImage.gameObject.SetActive(false);
            musicButtonBg.color = _musicBgColor;
        }
        else
        {
            musicDisabledImage.gameObject.SetActive(true);
            musicButtonBg.color = disabledColor;
        }
    }

    public void resumeGame()
    {
        // The coroutine's 0.3-second realtime wait matches the 0.3-second tweens, so deactivation
        // happens after the fade-out ends.
        StartCoroutine(gameResumed());

        iTween.ColorTo(gameObject, _colorArgs);
        iTween.MoveTo(buttonBase, _hideArgs);
    }

    public void debugResumeGame()
    {
        // Unlike resumeGame, this skips the tweens and the null check on controller.
        controller.resumeGame();
        gameObject.SetActive(false);
    }

    IEnumerator gameResumed()
    {
        yield return new WaitForSecondsRealtime(0.3f);

        if (controller != null)
        {
            controller.resumeGame();
        }
        gameObject.SetActive(false);
    }

    public void exitGame()
    {
        // Resuming first unfreezes the level before control passes to the menu.
        resumeGame();
        GameData.Instance.SetMainCampainActive();
        GalaxyManager.PerformAnimationAfterSystemComplete = false;
        GameData.Instance.exitToMenu();
    }

    public void toggleSounds()
    {
        GameData.Instance.setSoundOptions(!GameData.Instance.isSoundEnabled(), GameData.Instance.isMusicEnabled());

        setButtonImageStates();
    }

    public void toggleMusic()
    {
        GameData.Instance.setSoundOptions(GameData.Instance.isSoundEnabled(), !GameData.Instance.isMusicEnabled());

        setButtonImageStates();
    }

}
