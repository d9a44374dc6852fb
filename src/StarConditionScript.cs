/*
 * Base asset for star objectives. A subclass is initialised with its index and UI elements, polled
 * through update and getProgress, and reports through OnSuccess and OnFailure with that index. The
 * result flags and UI references live here so the getters below can expose them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class StarConditionScript : ScriptableObject
{
    public Action<int> OnSuccess;
    public Action<int> OnFailure;

    /// <summary>
    /// Subclasses set _success and _failure, and use _successEvaluated so the final result is
    /// settled once.
    /// </summary>
    protected bool _success, _failure, _successEvaluated;
    protected int _index;
    protected Image _progressFill, _star, _color;
    protected Text _description;

    public abstract void init(int Index, Image star, Image progressFill, Image Color, Text description);

    public abstract float getProgress();

    public abstract string getDescription();

    public abstract void update();

    public abstract void overrideValue(float NewValue);

    public abstract bool GetIsSuccess(bool CheckSuccessEvaluatedFirst = false);

    public bool GetIsFailure()
    {
        return _failure;
    }

    public Image GetStarImage()
    {
        return _star;
    }

    public Image GetProgressFillImage()
    {
        return _progressFill;
    }

    public Image GetColorDotImage()
    {
        return _color;
    }

    public Text GetDescriptionText()
    {
        return _description;
    }
}
