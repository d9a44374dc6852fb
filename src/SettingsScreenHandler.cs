/*
 * A settings panel that shows whether sound and music are on, slides and fades itself in and out
 * with iTween, and opens two external pages. Start and openSettings both call init, which runs
 * once to capture the starting colours and build two shared tween tables. openSettings uses those
 * tables to animate the panel in, and closeSettings reuses them to animate it out. The toggle
 * methods flip one flag in GameData and then refresh the button visuals.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingsScreenHandler : MonoBehaviour
{
    const string FACEBOOK_ADDRESS = "http://www.facebook.com";
    const string TWITTER_ADDRESS = "http://www.twitter.com";

    public Image soundDisabledImage;
    public Image musicDisabledImage;
    public Image soundButtonBg;
    public Image musicButtonBg;
    public Image dimmerImage;

    public Color disabledColor;
    public GameObject buttonBase;
    public Text syncStateText;

    /// <summary>
    /// The flag makes sure the colours are captured only once, so a later disabled colour is never
    /// saved as the normal one.
    /// </summary>
    bool _initDone = false;
    Color _soundBgColor;
    Color _musicBgColor;
    Color _dimmerColor;
    Hashtable _colorArgs;
    Hashtable _hideArgs;

    bool _isOpen = false;

    void Start()
    {
        init();

        // If openSettings activated the panel first, _isOpen is already true and the panel stays
        // visible; otherwise it is hidden until opened.
        if (!_isOpen)
        {
            gameObject.SetActive(false);
        }
    }

    void init()
    {
        if (!_initDone)
        {
            _initDone = true;

            _soundBgColor = soundButtonBg.color;
            _musicBgColor = musicButtonBg.color;

            _dimmerColor = dimmerImage.color;

            _colorArgs = new Hashtable();
            // Both tables drive both directions. ColorFrom and MoveFrom animate from these values,
            // while ColorTo and MoveTo animate toward them, so clear colour and x = -250 are the
            // hidden state.
            _colorArgs.Add("easeType", iTween.EaseType.easeOutSine);
            _colorArgs.Add("color", Color.clear);
            _colorArgs.Add("time", 0.3f);
            _colorArgs.Add("isrect", true);
            _colorArgs.Add("movetopath", false);
            _colorArgs.Add("ignoretimescale", true);
            _colorArgs.Add("includechildren", false);

            _hideArgs = new Hashtable();
            _hideArgs.Add("easeType", iTween.EaseType.easeOutSine);
            _hideArgs.Add("x", -250);
            // The time must stay a float because closeSettings casts the boxed value back to
            // float, and an unboxed int would throw.
            _hideArgs.Add("time", 0.3f);
            _hideArgs.Add("isrect", true);
            _hideArgs.Add("movetopath", false);
            _hideArgs.Add("ignoretimescale", true);
        }
    }

    public void openSettings()
    {
        // The activeSelf check blocks reopening while a close is still waiting to deactivate the
        // object.
        if(!_isOpen && !gameObject.activeSelf)
        {
            _isOpen = true;

            init();
            gameObject.SetActive(true);
            setButtonImageStates();

            dimmerImage.color = _dimmerColor;

            // NOTE: We need to reset the position because iTween.MoveFrom requires a reference position
            RectTransform btnTR = buttonBase.GetComponent<RectTransform>();
            // A width of 200 gives x = 100, which is the shown position the panel animates toward.
            btnTR.anchoredPosition = new Vector2(btnTR.rect.width / 2f, btnTR.anchoredPosition.y);

            iTween.ColorFrom(gameObject, _colorArgs);
            iTween.MoveFrom(buttonBase, _hideArgs);
        }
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

    public void openFacebook()
    {
        Application.OpenURL(FACEBOOK_ADDRESS);
    }

    public void openTwitter()
    {
        Application.OpenURL(TWITTER_ADDRESS);
    }

    public void closeSettings()
    {
        if (_isOpen)
        {
            _isOpen = false;
            iTween.ColorTo(gameObject, _colorArgs);
            iTween.MoveTo(buttonBase, _hideArgs);
            // The realtime wait matches ignoretimescale, so the panel still hides when timeScale
            // is 0.
            StartCoroutine(hideOnComplete((float)_hideArgs["time"]));
        }
    }

    IEnumerator hideOnComplete(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        gameObject.SetActive(false);
    }

    public void toggleSounds()
    {
        // The current music value is passed back unchanged, so only sound flips.
        GameData.Instance.setSoundOptions(!GameData.Instance.isSoundEnabled(), GameData.Instance.isMusicEnabled());
        setButtonImageStates();
    }

    public void toggleMusic()
    {
        GameData.Instance.setSoundOptions(GameData.Instance.isSoundEnabled(), !GameData.Instance.isMusicEnabled());
        setButtonImageStates();
    }
}
