/*
 * Makes a UI element pulse in scale and fade its alpha every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScalePulse : MonoBehaviour {

	public float amount;

	public float alpha;
	public float alphaSpeed;
	public float alphaOffset;

	private Image _image;
	private Text _text;
	private Color _color;
	
	Vector3 originalScale;
	// Use this for initialization
	void Start () {
		originalScale = transform.localScale;
		_image = GetComponent<Image>();
		_text = GetComponent<Text>();
		if(_image) {
			_color = _image.color;
		}

		// With both an Image and a Text present, the Text colour is the one applied to both.
		if(_text) {
			_color = _text.color;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// The scale factor is 1 ± amount/(2π), at 5 radians per second. With amount 1 it swings
		// between about 0.84 and 1.16.
		float size = 1.0f + Mathf.Sin(Time.time * 5) / (Mathf.PI * 2) * amount;

			transform.localScale = originalScale * size;

		if(_image || _text) {
          	 // Alpha ranges from 1 down to 1 − alpha. With alpha 0.5 it stays between 0.5 and 1.
          	 _color.a = 1 - Mathf.Abs(
				
				 Mathf.Sin(Time.time * alphaSpeed + alphaOffset) 
				 * alpha

				 );

				if(_image) {
					_image.color = _color;
				}

				if(_text) {
					_text.color = _color;
				}
		}
	}
}
