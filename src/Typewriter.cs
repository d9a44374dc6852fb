using UnityEngine;
using UnityEngine.UI;
using System;

public class Typewriter : MonoBehaviour
{
    public Text targetText;

    [Tooltip("If set, we'll wait at the end of the sentence until confirmed() is called. Callback will be added to this button.")]
    public Button confirmButton;
    private float _sanityCheck;
    private bool _waiting;
    private bool _isReady;
    private float _charsPerFrame;
    private float _charsNow;

    public Action onCompletionEnded;

    //characters per second
    public int charsPerSecond = 50;

    private string _oldText = string.Empty;

    protected virtual void Awake()
    {
        // Starts true so the first '.' or '!' reached pauses for confirmation.
        _waiting = true;
        _isReady = false;

        //we'll always make sure to hide + refresh our confirm button.
        if (confirmButton != null)
        {
            confirmButton.onClick.AddListener(() =>
            {
                confirmed();
            });

            confirmButton.gameObject.SetActive(false);
        }
    }

    //completely refresh the text, if it has changed.
    public virtual void setText(string text)
    {
        _oldText = text;
        targetText.text = string.Empty;
        _sanityCheck = Time.realtimeSinceStartup;
        _isReady = false;
        _charsNow = 0;
    }

    public bool isReady()
    {
        return _isReady;
    }

    //get the old text (dialogue history)
    public string getText()
    {
        return _oldText;
    }

    //show off the letters over time.
    protected virtual void LateUpdate()
    {
        // Uses scaled frame time, so typing stops while Time.timeScale is 0.
        _charsPerFrame = Time.deltaTime * charsPerSecond;

        //has it changed?
        if (targetText.text.Length > 0)
        {
            //if the text does not match, we'll set the text again.
            if (_oldText.Length < targetText.text.Length ||
                _oldText.Substring(0, targetText.text.Length) != targetText.text)
            {
                // Any text written into targetText that is not a prefix of the full text becomes
                // the new full text, and typing restarts from zero. This is how new dialogue gets
                // fed in.
                setText(targetText.text);
            }
        }

        //we're not done showing the text yet!
        if (!_isReady)
        {
            //wait a second! is the text done typing?
            if (_oldText.Length != targetText.text.Length)
            {
                //show off our confirm button!
                if (confirmButton != null)
                {
                    confirmButton.gameObject.SetActive(true);
                }

                //we still have some letters to go.
                //your text ended with a ".", and are we waiting on a confirmation from the player?
                //if we're awaiting a confirmation, we'll wait! we're done typing tho, so we won't bother updating it.
                if (confirmButton == null || targetText.text.Length == 0 || ((targetText.text[targetText.text.Length-1] != '.' && targetText.text[targetText.text.Length-1] != '!')) || !_waiting)
                {
                    //add some letters.
                    _charsNow += _charsPerFrame;
                    // The fraction carries over between frames. At 50 chars per second and 60 fps,
                    // the count goes 0.83 then 1.67, which rounds to 1 then 2 letters.
                    int amt = Mathf.RoundToInt(_charsNow);

                    //we're done here!
                    if (amt > _oldText.Length)
                    {
                        // Rounding can push amt past the length, so clamp to the full text.
                        targetText.text = _oldText.Substring(0, _oldText.Length);
                    }
                    //otherwise, add some letters.
                    else
                    {
                        targetText.text = _oldText.Substring(0, amt);
                    }

                    //ok, if we were waiting, it doesn't matter anymore.
                    _waiting = true;
                }
            }
            //ok, text is not changing anymore
            else
            {
                // Stays true until the next setText, so the callback runs once per text.
                _isReady = true;

                //report completion if we have set it.
                if (onCompletionEnded != null)
                {
                    onCompletionEnded();
                }

                //hide our confirm button since it's useless.
                if (confirmButton != null)
                {
                    confirmButton.gameObject.SetActive(false);
                }
            }
        }

        //this should never happen because the player can tap on the screen. but to be safe...
        if (Time.realtimeSinceStartup - _sanityCheck > 10)
        {
            // Measured in unscaled time from the last setText. Once 10 seconds pass, _waiting is
            // cleared every frame, so sentence-end pauses no longer hold for this text.
            _waiting = false;
        }
    }

    //reset old text so you can display text again.
    public void reset()
    {
        _oldText = string.Empty;
    }

    //confirm that we can move to the next dialogue!
    public void confirmed()
    {
        //we are no longer waiting.
        _waiting = false;

        //if the text did not end in a proper sentence, let's just find the end of the string
        if (targetText.text.Length > 0 && targetText.text[targetText.text.Length-1] != '.' && targetText.text[targetText.text.Length-1] != '!')
        {
            //find the first . after the target.
            int index = _oldText.IndexOf('.', targetText.text.Length);
            int index2 = _oldText.IndexOf('!', targetText.text.Length);

            //check if the ! is closer first.
            if (index == -1 || (index2 != -1 && index2 < index))
            {
                // A '!' before the next '.' wins, giving the nearer sentence end.
                index = index2;
            }

            // No sentence end left: the whole text.
            if (index == -1)
            {
                index = _oldText.Length - 1;
            }

            //show the whole statement.
            targetText.text = _oldText.Substring(0, index+1);
            // Typing goes on from there.
            _charsNow = targetText.text.Length;
        }
    }
}
