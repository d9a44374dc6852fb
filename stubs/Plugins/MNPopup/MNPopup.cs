// Stand-in for Stan's Assets Mobile Native Popups (MNPopup): a native dialog. There is no user
// here to press a button, so Show only logs the dialog and nothing is ever chosen.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MNPopup
{
    private readonly string title, message;
    private readonly List<string> actions = new List<string>();

    public MNPopup(string title, string message)
    {
        this.title = title;
        this.message = message;
    }

    public void AddAction(string title, Action callback) { actions.Add(title); }

    public void AddDismissListener(Action callback) { }

    public void Show()
    {
        Debug.Log("MNPopup stand-in: [" + title + "] " + message + " (" + string.Join(" / ", actions) + ")");
    }
}
