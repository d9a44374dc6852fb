/*
 * Scales the object from its Awake-time local scale by the last setScale factor, reapplied on
 * enable and restored on disable.
 */
using UnityEngine;

public class ScaleableEffect : MonoBehaviour {
	
	private Vector3 _initialScale;
	
	private float _scale = 1;
	
	void Awake () {
		_initialScale = transform.localScale;
	}
	
	void OnEnable() {
		setScale(_scale);
	}
	
	void OnDisable() {
		transform.localScale = _initialScale;
	}
	
	public void setScale(float scale) {
		
		_scale = scale;
		transform.localScale = _initialScale * _scale;
	}
}
