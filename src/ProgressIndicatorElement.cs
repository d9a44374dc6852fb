using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class ProgressIndicatorElement : MonoBehaviour, IBrowsableElement
{
	/// <summary>
	/// Special object to show or animate when this element become active, null if active indication is general.
	/// </summary>
	[Tooltip("Special object to show or animate when this element become active")]
	public RectTransform ObjectToShowWhenActive;
	/// <summary>
	/// Element color, on which blinking is based on
	/// </summary>
	[Tooltip("Current element color")]
	public Color Color = new Color(0.9f, 0.8f, 0.7f);
	/// <summary>
	/// Element enabled color, on which blinking is based on
	/// </summary>
	[Tooltip("Color to be set when element is enabled")]
	public Color EnabledColor = new Color(0.9f, 0.8f, 0.7f);
	/// <summary>
	/// Element disabled color
	/// </summary>
	[Tooltip("Color to be set when element is disabled")]
	public Color DisabledColor = new Color(0.5f, 0.4f, 0.3f);
	/// <summary>
	/// Sets Color variable on every Image component.
	/// </summary>
	[Tooltip("Images, whose color will be changed depending on state (enabled / disabled)")]
	public List<Image> ImageReferences = new List<Image>();
	/// <summary>
	/// Custom label.
	/// </summary>
	[Tooltip("Assign here text UI (optional)")]
	public Text CustomText;
	/// <summary>
	/// Image that extends touch area beyond image size.
	/// </summary>
	[Tooltip("Image that extends touch area beyond image size")]
	public Image TouchAreaExtension;

	[HideInInspector]
	public ProgressIndicator ParentIndicator;

	bool isEnabled;
	IEnumerator blinkCoroutine;
	bool shouldBlink;
	
	void Awake()
	{
		SetActive(false);

		shouldBlink = false;
		Color = EnabledColor;
	}

	/// <summary>
	/// Brightens all images from the red channel of the first image up to 1 at 1.3 per second, then
	/// hands over to blinkOut, so the cycle never ends on its own.
	/// </summary>
	IEnumerator blinkIn()
	{
		// The red channel of the first image drives every image, so ImageReferences must not be
		// empty; Blink checks this before starting.
		float currentValue = ImageReferences[0].color.r;
		while(currentValue < 1)
		{
			currentValue += Time.deltaTime * 1.3f;
			for(int i = 0; i < ImageReferences.Count; i++)
				ImageReferences[i].color = new Color(currentValue, currentValue, currentValue) * Color;
			yield return null;
		}
		// Stored so that StopCoroutine can always reach whichever half of the cycle is running.
		blinkCoroutine = blinkOut();
		StartCoroutine(blinkCoroutine);
	}

	/// <summary>
	/// Dims down to 0.3 at the same rate; from 1 that takes about 0.54 seconds, then blinkIn starts
	/// again.
	/// </summary>
	IEnumerator blinkOut()
	{
		while(ImageReferences[0].color.r > 0.3)
		{
			float currentValue = ImageReferences[0].color.r - Time.deltaTime * 1.3f;
			for(int i = 0; i < ImageReferences.Count; i++)
				ImageReferences[i].color = new Color(currentValue, currentValue, currentValue) * Color;
			yield return null;
		}
		blinkCoroutine = blinkIn();
		StartCoroutine(blinkCoroutine);
	}

	public void UpdateColors()
	{
		for(int i = 0; i < ImageReferences.Count; i++)
			ImageReferences[i].color = Color;
	}

	public void SetActive(bool active)
	{
		if(ObjectToShowWhenActive != null)
			ObjectToShowWhenActive.gameObject.SetActive(active);

		// An active element grows to 1.7 times its size over half a second; inactive ones return
		// to 1.
		Vector3 scale = active ? Vector3.one * 1.7f : Vector3.one;
		iTween.ScaleTo(gameObject, new Hashtable() {
			{ "scale", scale },
			{ "time", 0.5f },
			{ "islocal", true }
		});

		// The touch extension is switched off while the element is active, so the enlarged marker
		// does not catch touches meant for its neighbours.
		if (TouchAreaExtension)
			TouchAreaExtension.enabled = !active;
	}
		
	#region IBrowsableElement MEMEBERS

	/// <summary>
	/// Sets Color to a copy of the enabled or disabled color and repaints at once, which ends any
	/// blink tint until the next blink step.
	/// </summary>
	public void SetBrowsable(bool enabled)
	{
		isEnabled = enabled;
		if (isEnabled)
			Color = new Color(EnabledColor.r, EnabledColor.g, EnabledColor.b, EnabledColor.a);
		else 
			Color = new Color(DisabledColor.r, DisabledColor.g, DisabledColor.b, DisabledColor.a);

		UpdateColors();
	}

	public bool IsBrowsable()
	{
		return isEnabled;
	}

	#endregion

	public void SetLabel(string text)
	{
		if (CustomText != null)
			CustomText.text = text;
	}

	#region IBrowsableElement MEMEBERS

	/// <summary>
	/// Custom tag associated with element.
	/// </summary>
	public string CustomTag {
		get;		
		set;
	}

	#endregion

	/// <summary>
	/// Coroutines stop when the object is disabled, so blinking restarts here if it was requested
	/// before.
	/// </summary>
	void OnEnable()
	{
		if (shouldBlink)
			Blink();
	}

	/// <summary>
	/// Stops any running half before starting again, so repeated calls never run two loops at once.
	/// </summary>
	public void Blink()
	{
		shouldBlink = true;
		if (blinkCoroutine != null)
			StopCoroutine(blinkCoroutine);

		if (ImageReferences.Count > 0)
		{
			blinkCoroutine = blinkOut();
			StartCoroutine(blinkCoroutine);
		}
	}

	/// <summary>
	/// Leaves the images at whatever tint the blink had reached; call UpdateColors to restore them.
	/// </summary>
	public void StopBlinking()
	{
		shouldBlink = false;
		if (blinkCoroutine != null)
		{
			StopCoroutine(blinkCoroutine);
		}
	}
}
