using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

/// <summary>
/// Moves the player's character. With the tap controls a tap on the ground walks there and a tap
/// on an enemy makes it the attack target; with the stick controls a touch on the left half of the
/// screen drives the joystick and the character runs the way it points (relative to the camera).
/// Scripts can also send it to a position or after an object (setTarget). It runs slower while the
/// weapon fires, and turns to face the nearest target while it stands.
/// </summary>
public class TapToMove : MovementHandler
{
	[Tooltip("Speed multiplier while the weapon fires")]
	public float shootingMovementModifier = 0.5f;

	protected ThirdPersonCharacter _controller;
	protected AttackHandler _attackHandler;

	/// <summary>
	/// How long the current stick drag has lasted; 0 while not dragging.
	/// </summary>
	protected float _draggingTime;

	/// <summary>
	/// The way the character was last sent; it turns there when it stops without a target.
	/// </summary>
	protected Vector3 _facingDirection;

	// A walk to a position ends this close to it.
	private const float ArriveDistance = 0.5f;
	// Degrees per second the standing character turns.
	private const float TurnSpeed = 360f;
	// A touch held longer than this is not a tap.
	private const float TapTime = 0.3f;

	private GameObject _target;
	private bool _inputEnabled = true;
	private bool _movedThisFrame;
	private Vector3 _stickDirection;
	private JoystickHandler _joystick;
	private int _stickFingerId = -1;
	private int _tapFingerId = -1;
	private float _tapStart;

	protected virtual void Start()
	{
		_controller = GetComponent<ThirdPersonCharacter>();
		_attackHandler = GetComponent<AttackHandler>();
		_joystick = FindObjectOfType<JoystickHandler>();
		_facingDirection = transform.forward;
	}

	protected virtual void Update()
	{
		_movedThisFrame = false;
		if (_inputEnabled)
		{
			readInput();
		}
		moveTowardsTarget();
		lookAtTheNearestTarget();
	}

	protected virtual void LateUpdate()
	{
		if (!_movedThisFrame && _draggingTime <= 0f && !(_attackHandler && _attackHandler.getTarget() != null))
		{
			turnTowards(_facingDirection);
		}
		// Cleared here as well, for subclasses with an Update of their own.
		_movedThisFrame = false;
	}

	/// <summary>
	/// Enables or disables the player's input; disabling also stops the character.
	/// </summary>
	public void setEnabled(bool enabled)
	{
		_inputEnabled = enabled;
		if (!enabled)
		{
			stop(true);
		}
	}

	/// <summary>
	/// Stops walking and forgets the destination. resetInput also releases the joystick, so a
	/// held touch has to start again.
	/// </summary>
	public void stop(bool resetInput)
	{
		movementVector = null;
		_target = null;
		_stickDirection = Vector3.zero;
		_draggingTime = 0f;
		_facingDirection = transform.forward;
		if (_controller)
		{
			_controller.Stop();
		}
		if (resetInput)
		{
			if (_joystick && _stickFingerId != -1)
			{
				_joystick.OnPointerUp(Vector2.zero);
			}
			_stickFingerId = -1;
			_tapFingerId = -1;
		}
	}

	public override void setTarget(GameObject target)
	{
		_target = target;
		movementVector = target != null ? (Vector3?)target.transform.position : null;
	}

	public override void setTarget(Vector3 target)
	{
		_target = null;
		movementVector = target;
	}

	private void readInput()
	{
		bool stickControls = GameData.Instance.getControlsType() != ControlsType.CONTROLS_TAP;
		_stickDirection = Vector3.zero;

		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (stickControls)
			{
				readStickTouch(touch);
			}
			else
			{
				readTapTouch(touch);
			}
		}

		if (stickControls && _joystick && _stickFingerId != -1)
		{
			Vector2 stick = _joystick.stickDirection;
			if (stick != Vector2.zero)
			{
				float cameraYaw = CameraMain.main ? CameraMain.main.transform.eulerAngles.y : 0f;
				_stickDirection = Quaternion.Euler(0f, cameraYaw, 0f) * new Vector3(stick.x, 0f, stick.y);
			}
		}
	}

	private void readStickTouch(Touch touch)
	{
		if (!_joystick)
		{
			return;
		}
		if (touch.phase == TouchPhase.Began && _stickFingerId == -1 && touch.position.x < Screen.width * 0.5f)
		{
			_stickFingerId = touch.fingerId;
			_joystick.OnPointerDown(touch.position);
		}
		else if (touch.fingerId == _stickFingerId)
		{
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				_joystick.OnPointerUp(touch.position);
				_stickFingerId = -1;
				_draggingTime = 0f;
			}
			else
			{
				_joystick.OnDrag(touch.position);
			}
		}
	}

	private void readTapTouch(Touch touch)
	{
		if (touch.phase == TouchPhase.Began && _tapFingerId == -1)
		{
			_tapFingerId = touch.fingerId;
			_tapStart = Time.unscaledTime;
		}
		else if (touch.fingerId == _tapFingerId && (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled))
		{
			_tapFingerId = -1;
			if (touch.phase == TouchPhase.Ended && Time.unscaledTime - _tapStart <= TapTime)
			{
				tapAt(touch.position);
			}
		}
	}

	/// <summary>
	/// A tap on an enemy targets it; a tap anywhere else walks there.
	/// </summary>
	private void tapAt(Vector2 screenPosition)
	{
		if (CameraMain.main == null)
		{
			return;
		}
		RaycastHit hit;
		if (!Physics.Raycast(CameraMain.main.ScreenPointToRay(screenPosition), out hit))
		{
			return;
		}

		HealthHandler health = hit.collider.GetComponent<HealthHandler>();
		if (health && health.type == HealthType.TYPE_HOSTILE && !health.isDead())
		{
			if (_attackHandler)
			{
				_attackHandler.setTarget(hit.collider.gameObject);
			}
		}
		else
		{
			setTarget(hit.point);
		}
	}

	/// <summary>
	/// Runs the stick direction, else walks to the destination; stops on arrival.
	/// </summary>
	protected virtual void moveTowardsTarget()
	{
		if (_stickDirection != Vector3.zero)
		{
			movementVector = null;
			_target = null;
			Move(_stickDirection, true);
			return;
		}
		_draggingTime = 0f;

		if (_target != null && _target.activeInHierarchy)
		{
			movementVector = _target.transform.position;
		}

		if (movementVector != null)
		{
			Vector3 offset = movementVector.Value - transform.position;
			offset.y = 0f;
			if (offset.magnitude > ArriveDistance)
			{
				Move(offset, false);
				return;
			}
			movementVector = null;
			_target = null;
		}

		if (_controller)
		{
			_controller.Stop();
		}
	}

	/// <summary>
	/// Moves one frame in the direction (on the ground plane). dragging: the move comes from the
	/// stick, so it adds to the drag time.
	/// </summary>
	public void Move(Vector3 direction, bool dragging)
	{
		direction.y = 0f;
		if (direction == Vector3.zero || _controller == null)
		{
			return;
		}
		direction.Normalize();

		if (dragging)
		{
			_draggingTime += Time.deltaTime;
		}
		_facingDirection = direction;
		_movedThisFrame = true;

		float modifier = (_attackHandler && _attackHandler.isFiring()) ? shootingMovementModifier : 1f;
		if (speed > 0f)
		{
			_controller.Move(direction, false, false, true, speed * modifier * Time.deltaTime);
		}
		else
		{
			_controller.Move(direction * modifier, false, false);
		}
	}

	/// <summary>
	/// While standing, turns to the attack target, or else to the closest target in range.
	/// </summary>
	public void lookAtTheNearestTarget()
	{
		if (_movedThisFrame || _attackHandler == null || !_attackHandler.isTargetingAllowed())
		{
			return;
		}
		GameObject target = _attackHandler.getTarget();
		if (target == null && LevelInfo.Instance)
		{
			target = _attackHandler.getClosestTarget();
		}
		if (target != null)
		{
			turnTowards(target.transform.position - transform.position);
		}
	}

	private void turnTowards(Vector3 direction)
	{
		direction.y = 0f;
		if (direction.sqrMagnitude < 0.0001f)
		{
			return;
		}
		transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(direction), TurnSpeed * Time.deltaTime);
	}

	public override bool isMoving()
	{
		return _controller != null && _controller.GetSpeed() > 0f;
	}

	public override bool hasTarget()
	{
		return movementVector != null || (_target != null && _target.activeInHierarchy);
	}

	public override bool hasReachedTarget()
	{
		if (movementVector == null)
		{
			return false;
		}
		Vector3 offset = movementVector.Value - transform.position;
		offset.y = 0f;
		return offset.magnitude <= ArriveDistance;
	}

	public override Vector3 getDirectionVector()
	{
		return isMoving() ? _controller.getMovementVector().normalized : Vector3.zero;
	}

	public override float getTimeToTarget()
	{
		if (movementVector == null || speed <= 0f)
		{
			return 0f;
		}
		Vector3 offset = movementVector.Value - transform.position;
		offset.y = 0f;
		return offset.magnitude / speed;
	}
}
