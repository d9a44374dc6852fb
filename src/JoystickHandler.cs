/*
 * Turns pointer positions passed to OnPointerDown, OnDrag and OnPointerUp into stickDirection,
 * which is a unit vector or zero inside a dead zone. It also moves the inner circle image toward
 * the drag and fades both images in and out with iTween. Start caches the images and UI camera, so
 * it must run before any pointer call.
 */
using UnityEngine;
using UnityEngine.UI;

public class JoystickHandler : MonoBehaviour {
	
	public Vector2 stickDirection;
	
	private Image _joystickImage;
	private Image _joystickInnerCircle;
	
	private Camera uiCamera;
	
	void Start () {
		uiCamera = LevelController.Instance.uiCamera;
		
		_joystickImage = GetComponent<Image>();
		_joystickInnerCircle = transform.GetChild(0).GetComponent<Image>();
		
		stickDirection = Vector2.zero;
	}
	
	void Update () {
	}
	
	private void setAlpha(float alpha) {
		_joystickImage.color = new Color(1f, 1f, 1f, alpha);
		_joystickInnerCircle.color = new Color(1f, 1f, 1f, alpha);
	}
	
	private float getAlpha() {
		return _joystickImage.color.a;
	}
	
	private void setAlphaTween(float alpha, float time) {
		// The tween runs from the nudged current alpha and calls setAlpha on each update, which
		// recolors both images white at that alpha.
		_joystickImage.color = new Color(_joystickImage.color.r, _joystickImage.color.g, 
		                                 _joystickImage.color.b, getAlpha() + 0.001f);
		iTween.Stop(this.gameObject);
		iTween.ValueTo(this.gameObject, iTween.Hash("from", getAlpha(), "to", alpha, "time", time,
		                                            "onupdate", "setAlpha"));
	}
	
	public void OnDrag(Vector2 pointerPosition) {
		Vector2 pos;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(_joystickImage.rectTransform, pointerPosition, uiCamera, out pos);
		
		// The local point is measured from the pivot, and the shift of plus or minus one depends
		// on whether the pivot sits on that axis's far edge.
		stickDirection.x = _joystickImage.rectTransform.pivot.x == 1f ? pos.x * 2 + 1 : pos.x * 2 - 1;
		stickDirection.y = _joystickImage.rectTransform.pivot.y == 1f ? pos.y * 2 + 1 : pos.y * 2 - 1;
		
		// Offsets of 20 units or less count as a dead zone and give zero direction.
		if(stickDirection.sqrMagnitude > 20.0f*20.0f) {
			// The inner circle moves at most 0.4 of the image size. For example, width 200 with
			// magnitude 100 gives 0.2, so direction (1,0) places it 40 units right.
			float normalizedMagnitude = Mathf.Clamp(
				0.4f * (stickDirection.magnitude / _joystickImage.rectTransform.sizeDelta.x), 0, 0.4f);
			stickDirection.Normalize();
			
			_joystickInnerCircle.rectTransform.anchoredPosition = new Vector2(
						stickDirection.x * _joystickImage.rectTransform.sizeDelta.x, 
						stickDirection.y * _joystickImage.rectTransform.sizeDelta.y) * normalizedMagnitude;
		}
		else {
			stickDirection = Vector2.zero;
		}
		
		if(getAlpha() == 0f) {
			setAlphaTween(1f, .5f);
		}
	}
	
	public void OnPointerDown(Vector2 pointerPosition) {
		OnDrag (pointerPosition);
		
		if (getAlpha () < 1f) {
			setAlphaTween(1f, .5f);	
		}
	}
	
	public void OnPointerUp(Vector2 pointerPosition) {
		stickDirection = Vector2.zero;
		_joystickInnerCircle.rectTransform.anchoredPosition = Vector2.zero;
		
		// Fading out only happens once the first gameplay tutorial is completed.
		if (getAlpha() > 0f && GameData.Instance.tutorialFirstGameplayCompleted) {
			setAlphaTween(0f, 1f);
		}
	}
	
	public void OnDisable() {
		stickDirection = Vector2.zero;
	}
}
