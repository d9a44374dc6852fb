using System;
using UnityEngine;
using UnityEngine.UI;

public class LocalizeThis : MonoBehaviour
{
	[HideInInspector]
	public string StringId;
	public bool HasBeenLocalized { get; private set; }

	/// <summary>
	/// Keeps the text's original content as the key, then replaces it with the localized text.
	/// </summary>
	protected virtual void Awake()
	{
		var text = GetComponent<Text>();
		if (text)
		{
			StringId = text.text;

			text.text = Localizer.Instance.getLocalizedText(text.text);

			// found the "\N" cant make it work within the XML for localization
			text.text = text.text.Replace("\\N", "\n");

			HasBeenLocalized = true;
		}
	}
}
