/*
 * Menu navigation button that tracks an activated flag, computes a ribbon width from its label
 * length, and fades its colored icon in or out with iTween. Fading in also plays a short scale
 * bounce. Colorize starts the animations, and iTween reports each alpha step back through
 * UpdateColorAnimation.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class NavigationButton : MonoBehaviour {
	public Text SectionName;
	public Image ColoredIconImage;

	private bool isActivated = false;

	public void Activate() {
		if(!this.isActivated) {
			this.isActivated = true;
		}
	}

	public void Deactivate() {
		if(this.isActivated) {
			this.isActivated = false;
		}
	}


	public float GetRibbonWidth() {
		// Width grows 25 units per label character on top of a 190 base. For example, a
		// 4-character label gives 4 * 25 + 190 = 290.
		return SectionName.text.Length * 25f + 190f;
	}

	public void Colorize(bool state) {
		// Stops every running tween on this object, including a jump in progress, before the icon
		// null check.
		iTween.Stop(gameObject);

		if (ColoredIconImage == null) {
			return;
		}

		float from = ColoredIconImage.color.a;
		float to;
		float time;
		if (state) {
			to = 1f;
			time = 0.2f;
			// Fading in also plays the bounce: the button snaps to 0.85 scale, grows to 1.1 over
			// 0.15 s, then settles to 1 over 0.2 s.
			MakeItJump();
		} else {
			to = 0f;
			time = 0.35f;
		}

		iTween.ValueTo(
			gameObject,
			iTween.Hash(
				"from", from,
				"to", to,
				"time", time,
				"onupdate", "UpdateColorAnimation"
			)
		);
	}
	

	private void MakeItJump() {
		gameObject.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
		iTween.ScaleTo(gameObject, new Hashtable { { "scale", new Vector3(1.1f, 1.1f, 1.1f) }, { "time", 0.15f }, { "easetype", iTween.EaseType.easeInCubic } });
		iTween.ScaleTo(gameObject, new Hashtable { { "scale", new Vector3(1f, 1f, 1f) }, { "time", 0.2f }, { "delay", 0.15f }, { "easetype", iTween.EaseType.easeOutCubic } });
	}

	private void UpdateColorAnimation(float value) {
		Color currentColor = ColoredIconImage.color;
		currentColor.a = value;
		ColoredIconImage.color = currentColor;
	}
}
