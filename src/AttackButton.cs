using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The attack button of the stick + attack button controls. The player's shooting handler fires
/// while it is held; holding it without a target picks the closest one, as the targeting
/// indicator shows. Each press counts as one attack button use.
/// </summary>
public class AttackButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	private bool _pressed;
	private int _clickCount;

	public bool isPressed()
	{
		return _pressed && isActiveAndEnabled;
	}

	public int getClickCount()
	{
		return _clickCount;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		_pressed = true;
		_clickCount++;
		GameData.Instance.recordAttackButtonUse();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		_pressed = false;
	}

	void OnDisable()
	{
		_pressed = false;
	}

	void Update()
	{
		if (!_pressed || LevelController.Instance == null || LevelController.Instance.player == null)
		{
			return;
		}

		AttackHandler attackHandler = LevelController.Instance.player.GetComponent<AttackHandler>();
		if (attackHandler && attackHandler.getTarget() == null && attackHandler.isTargetingAllowed())
		{
			attackHandler.setClosestTarget();
		}
	}
}
