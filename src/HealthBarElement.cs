using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A health bar (with optional timer and reload bars) on the in-game canvas, held offsetY above the
/// object it was assigned to. The owner drives the fills; the element removes itself once the owner
/// is destroyed.
/// </summary>
public class HealthBarElement : MonoBehaviour
{
	public float offsetY;

	public Image timerFill;
	public Image healthFill;
	public Image reloadFill;

	public GameObject healthBase;
	public GameObject reloadBase;

	private GameObject _owner;

	public void assignOwner(GameObject owner)
	{
		_owner = owner;
		gameObject.SetActive(true);
		followOwner(transform, _owner, offsetY);
	}

	void LateUpdate()
	{
		if (_owner == null)
		{
			Destroy(gameObject);
			return;
		}
		followOwner(transform, _owner, offsetY);
	}

	// Also holds DurationElement above its owner.
	public static void followOwner(Transform element, GameObject owner, float offsetY)
	{
		LevelController levelController = LevelController.Instance;
		if (CameraMain.main == null || levelController == null || levelController.uiCamera == null)
		{
			return;
		}
		// Through the viewport from the game camera into the UI camera, as the crystal counter does.
		Vector3 viewportPosition = CameraMain.main.WorldToViewportPoint(owner.transform.position);
		Vector3 position = levelController.uiCamera.ViewportToWorldPoint(viewportPosition);
		position.z = element.position.z;
		element.position = position;
		element.localPosition += Vector3.up * offsetY;
	}
}
