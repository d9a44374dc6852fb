/*
 * Moves the horizontally scrolling shop content so a chosen section's first element lines up with
 * the start of the crystals section. It jumps there on enable and tweens there on request.
 * Enabling also sets the black backdrop's opacity and forces the shop to initialize.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseShpPanelSnapHandler : MonoBehaviour {

	public BaseController BaseController;
	public ScrollRect scrollRect;
	public GameObject BlackBackgroundClickable;
	public RectTransform contentPanel;
	public RectTransform CrystalsFirstElement;
	public RectTransform GemsFirstElement;

	void OnEnable() {
		RectTransform item = CrystalsFirstElement;
		Canvas.ForceUpdateCanvases();
		Vector2 oldPos = contentPanel.anchoredPosition;
		// Because item is CrystalsFirstElement, the difference is zero, so the content snaps to
		// anchored position zero.
		Vector2 newPos =  -((Vector2)scrollRect.transform.InverseTransformPoint(item.position) - (Vector2)scrollRect.transform.InverseTransformPoint(CrystalsFirstElement.position));
		newPos.y = 0;
		MoveGuiElement(newPos);
		Image blackBackground = BlackBackgroundClickable.GetComponent<Image>();
		Color c = blackBackground.color;
		if (BaseController.GetGemsShopBackgroundFullBlack()) {
			c.a = 1f;
		} else {
			c.a = 0.7f;
		}
		blackBackground.color = c;
		ShopManager.Instance.ForceShopInitialize();
	}

	public void SnapTo(int Section)
	{
		RectTransform item = null;
		// Only sections 1 and 2 move the panel; any other value leaves item null and does nothing.
		if (Section == 1) {
			item = CrystalsFirstElement;
		} else if (Section == 2) {
			item = GemsFirstElement;
		}
		if (item != null) {
			Canvas.ForceUpdateCanvases();
			Vector2 oldPos = contentPanel.anchoredPosition;
			// This is the target's offset from the crystals element in scroll-rect space, negated.
			// For example, a gems element 800 units to the right gives x = -800.
			Vector2 newPos = -((Vector2)scrollRect.transform.InverseTransformPoint(item.position) - (Vector2)scrollRect.transform.InverseTransformPoint(CrystalsFirstElement.position));
			newPos.y = 0;
			// iTween interpolates over one second and passes each intermediate value to
			// MoveGuiElement.
			iTween.ValueTo(contentPanel.gameObject, iTween.Hash("from", oldPos, "to", newPos, "time", 1.0f, "easetype", iTween.EaseType.easeOutSine, "onupdatetarget", this.gameObject, "onupdate", "MoveGuiElement"));
		}
	}

	public void MoveGuiElement(Vector2 position) {
		contentPanel.anchoredPosition = position; 
	}
}
