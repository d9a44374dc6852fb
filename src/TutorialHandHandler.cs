using UnityEngine;

/// <summary>
/// The pointing hand of the tutorials, placed over the UI element the player has to press.
/// </summary>
public class TutorialHandHandler : MonoBehaviour
{
	// The hand picture; hidden when only the indicator itself should show.
	public GameObject HandImage;

	public void setUIPosition(GameObject uiItem, bool hideHand)
	{
		transform.position = uiItem.transform.position;
		if (HandImage != null)
		{
			HandImage.SetActive(!hideHand);
		}
	}
}
