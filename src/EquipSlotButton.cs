/*
 * Rocks the slot icon between -30 and +30 degrees while the button is enabled, and stops the tween
 * on disable; SetSkill shows a skill's icon and name.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EquipSlotButton : MonoBehaviour
{
	public Image Icon;
	public Text NameText;

	protected virtual void OnEnable()
	{
		var rotation = 30f;
		// Presets the opposite tilt so that each 0.8 second ping-pong leg swings through 60
		// degrees.
		Icon.transform.rotation = Quaternion.Euler(0, 0, -rotation);
		iTween.RotateTo(Icon.gameObject, new Hashtable {
			{ "z", rotation },
			{ "time", .8f },
			{ "islocal", true },
			{ "looptype", iTween.LoopType.pingPong },
			{ "easeType", iTween.EaseType.easeInOutSine }
		});
	}

	protected virtual void OnDisable()
	{
		iTween.Stop(Icon.gameObject);
	}

	public void SetSkill(Skill skill)
	{
		Icon.sprite = skill.Icon;
		NameText.text = skill.GetName();
	}
}
