using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Keeps a row of browsable elements with one of them active, and reports the activated
/// element's index and custom tag through OnActivateElement. A tap on an element activates it.
/// </summary>
public class HorizontalBrowser : MonoBehaviour, IPointerClickHandler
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
    /// Makes the element the active one (null: none). An element that is not browsable leaves the
    /// selection as it was. A browser that is not shown only changes the look and does not report
    /// the activation.
    /// </summary>
    public void ActivateElement(IBrowsableElement element)
    {
        if (element != null && !element.IsBrowsable())
            return;

        for (int i = 0; i < elements.Length; i++)
        {
            elements[i].SetActive(elements[i] == element);
        }

        if (OnActivateElement != null && gameObject.activeInHierarchy)
        {
            OnActivateElement(Array.IndexOf(elements, element), element != null ? element.CustomTag : null);
        }
    }

    // The tap reaches the browser from the element (or its touch area extension) under it.
    public void OnPointerClick(PointerEventData eventData)
    {
        var element = eventData.rawPointerPress ? eventData.rawPointerPress.GetComponentInParent<IBrowsableElement>() : null;
        if (element != null)
            ActivateElement(element);
    }

    public void Clear()
    {
        elements = new IBrowsableElement[0];
    }
}
