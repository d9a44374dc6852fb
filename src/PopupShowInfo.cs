using UnityEngine;

/// <summary>
/// A popup with a priority, an optional show condition and an optional action run after it appears.
/// </summary>
public class PopupShowInfo
{
    public int Priority;
    public System.Func<bool> ShowConditioner;
    public System.Action AdditionalAction;
    public GameObject PopupGameObject;

    public bool TryShow()
    {
        // if ShowConditioner is not null, then evaluates the condition, Else directly shows the popup
        if (ShowConditioner != null)
        {
            if (ShowConditioner())
            {
                Show();
                return true;
            }
        }
        else
        {
            Show();
            return true;
        }
        // Returns false only when a condition exists and fails.
        return false;
    }

    private void Show()
    {
        PopupGameObject.SetActive(true);
        
        // If there is an additional action, provide it.
        if (AdditionalAction != null)
        {
            AdditionalAction();
        }
    }
}
