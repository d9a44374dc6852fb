using System;
using UnityEngine;

/// <summary>
/// Keeps a row of browsable elements with one of them active, and reports the activated
/// element's index and custom tag through OnActivateElement.
/// </summary>
public class HorizontalBrowser : MonoBehaviour
{
    /// <summary>
    /// Index of the element in the browsable list (-1 for none) and its custom tag.
    /// </summary>
    public Action<int, string> OnActivateElement;

    private IBrowsableElement[] elements = new IBrowsableElement[0];

    public void SetBrowsableElements(IBrowsableElement[] browsableElements)
    {
        elements = browsableElements ?? new IBrowsableElement[0];
    }

    /// <summary>
    /// Makes the element the active one (null: none). A browser that is not shown only changes
    /// the look and does not report the activation.
    /// </summary>
    public void ActivateElement(IBrowsableElement element)
    {
        for (int i = 0; i < elements.Length; i++)
        {
            elements[i].SetActive(elements[i] == element);
        }

        if (OnActivateElement != null && gameObject.activeInHierarchy)
        {
            OnActivateElement(Array.IndexOf(elements, element), element != null ? element.CustomTag : null);
        }
    }

    public void Clear()
    {
        elements = new IBrowsableElement[0];
    }
}
