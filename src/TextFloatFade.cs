using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A pooled floating text (e.g. "COINS +5" over a picked-up coin): Animate makes it rise and fade
/// out, then it deactivates itself, which gives it back to its pool.
/// </summary>
public class TextFloatFade : MonoBehaviour {
	public Text text;
	[Tooltip("Seconds from full to invisible")]
	public float duration = 1f;
	[Tooltip("Units per second upwards")]
	public float floatSpeed = 1f;

	// Seconds since Animate; negative while not animating.
	private float _elapsed = -1f;

	/// <summary>
	/// Starts the rise and fade from the current position. The text's color may be set after
	/// this call: only its alpha is animated.
	/// </summary>
	public void Animate() {
		_elapsed = 0f;
	}

	void Update() {
		if(_elapsed < 0f) {
			return;
		}

		_elapsed += Time.deltaTime;
		transform.position += Vector3.up * floatSpeed * Time.deltaTime;

		Color color = text.color;
		color.a = Mathf.Clamp01(1f - _elapsed / duration);
		text.color = color;

		if(_elapsed >= duration) {
			_elapsed = -1f;
			gameObject.SetActive(false);
		}
	}
}
