/*
 * Slides a localized text box in from the left edge and back out with iTween. Start parks the box
 * one width to the left and prepares the in and out tween arguments. displayTextDelayed fills and
 * reveals the box, and dismissText slides it away again.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class TextBoxHandler : MonoBehaviour
{
	public GameObject textBoxObj;
	public Button confirmButton;
	public Text textBoxText;

	private Hashtable _tipMoveInArgs = new Hashtable();
	private Hashtable _tipMoveOutArgs = new Hashtable();

	private void Start()
	{
		var rectTransform = textBoxObj.GetComponent<RectTransform>();

		var pos = rectTransform.anchoredPosition;
		// Moving left by the box's own width puts its whole body out of view before the first
		// slide-in.
		pos.x = -textBoxObj.GetComponent<RectTransform>().rect.width;
		rectTransform.anchoredPosition = pos;

		_tipMoveInArgs.Add("easeType", iTween.EaseType.easeOutQuad);
		_tipMoveInArgs.Add("x", 0);
		_tipMoveInArgs.Add("time", 0.3f);
		_tipMoveInArgs.Add("isrect", true);
		_tipMoveInArgs.Add("movetopath", false);

		_tipMoveOutArgs.Add("easeType", iTween.EaseType.easeInQuad);
		_tipMoveOutArgs.Add("x", -textBoxObj.GetComponent<RectTransform>().rect.width);
		_tipMoveOutArgs.Add("time", 0.3f);
		_tipMoveOutArgs.Add("isrect", true);
		_tipMoveOutArgs.Add("movetopath", false);

		textBoxObj.SetActive(false);
		confirmButton.gameObject.SetActive(false);
	}

	private IEnumerator displayTextDelayed(string text)
	{
		// Real-time wait, so the half-second delay still passes while the game's time scale is
		// zero.
		yield return new WaitForSecondsRealtime(0.5f);

		textBoxText.text = Localizer.Instance.getLocalizedText(text);
		textBoxObj.SetActive(true);
		iTween.MoveTo(textBoxObj, _tipMoveInArgs);
	}

	public void dismissText()
	{
		// The box is moved off screen but stays active.
		iTween.MoveTo(textBoxObj, _tipMoveOutArgs);
	}

	private void Update()
	{
	}
}
