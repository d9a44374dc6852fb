/*
 * Mirrors this object's enabled state onto every listed component, toggling them together on
 * enable and disable.
 */
using UnityEngine;

public class SwitchScriptsEnable : MonoBehaviour
{
	public MonoBehaviour[] ComponentsToSwitch;

	public void OnEnable()
	{
		EnableComponents(true);
	}

	public void OnDisable()
	{
		EnableComponents(false);
	}

	void EnableComponents(bool Enable)
	{
		for (int i = 0; i < ComponentsToSwitch.Length; i++)
		{
			ComponentsToSwitch[i].enabled = Enable; 
		}
	}
}
