/*
 * Plays the loading animation and shows a localized text picked by Utils.randomFromArray through
 * the typewriter. It swaps in another pick every five seconds.
 */
using System.Collections;
using UnityEngine;

public class LoadingScreenRobot : MonoBehaviour
{
	public AnimationClip LoadingAnimation;
	public Typewriter Typewriter;

	[Tooltip("Type here last ID's number, e.g.: 29")]
	public int LastIdNumber = 29;

	string IdPrefix = "ROBO_COMMENTS_";

	private string[] _texts;

	protected virtual void Start()
	{
		var animation = GetComponentInChildren<Animation>();
		animation.Play(LoadingAnimation.name);

		// The keys run from ROBO_COMMENTS_0 to ROBO_COMMENTS_LastIdNumber inclusive, which is why
		// the array has one extra slot: a value of 29 gives 30 texts.
		_texts = new string[LastIdNumber + 1];
		for (int i = 0; i <= LastIdNumber; i++)
		{
			_texts[i] = Localizer.Instance.getLocalizedText(IdPrefix + i);
		}

		Typewriter.setText(Utils.randomFromArray(_texts));

		StartCoroutine(changeLoadingText());
	}

	IEnumerator changeLoadingText()
	{
		while (true)
		{
			yield return new WaitForSeconds(5);
			Typewriter.setText(Utils.randomFromArray(_texts));
		}
	}
}
