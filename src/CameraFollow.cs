using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Follows the player from an offset, shakes, keeps the view inside level limits and spins down
/// when the player dies.
/// </summary>
public class CameraFollow : MonoBehaviour {
	public float xOffset;
	public float yOffset;
	public float yEndOffset;
	public float zOffset;
	public float forwardOffset; // How far behind the player is the camera

	public float endRotPerSecond; // How fast it rotates after the player dies
	public float endDescendPerSecond;

	public LevelGenerator levelGen;

	public Transform player;
	public GameObject playerObject;

	private bool isIntroFinished;

	private float _rotation;
	private Vector3 _wantedOffset = new Vector3(0, 0, 0);
	private Vector3 _limitedOffset = Vector3.zero;

	private const float INTRO_OFFSET_Y = 10f;
	private const float GAME_OFFSET_Y = 17.5f;

	private const float INTRO_OFFSET_X = -4f;
	private const float GAME_OFFSET_X = -12f;

	// Shake variables
	public float shaking = 0.0f;
	private Vector3? _shakeOrigin = null;
	private Coroutine _shakeRoutine;

	// Player stuff
	private HealthHandler _playerHealth;

	// Camera limit
	private List<Vector2> _limits = null;
	private Vector2 _playerLastPos;

	// Camera on player or camera at specific place
	private bool _lookAtPlayer = false;
	private Vector3 _lookAtPosition;

	// Camera zoom
	private float _cameraZoom;

	void Start()
	{
		// Both sizes are set so either projection mode starts at the intro framing.
		GetComponent<Camera>().orthographicSize = INTRO_OFFSET_Y;
		GetComponent<Camera>().fieldOfView = 32.5f;

		xOffset = INTRO_OFFSET_X;
		yOffset = INTRO_OFFSET_Y;

		_playerHealth = player.gameObject.GetComponent<HealthHandler>();

		// Set camera rotation to original
		_rotation = 0;

		if (levelGen != null)
			_limits = levelGen.getCameraLimits();

		setLookAtPlayer();
	}

	/// <summary>
	/// A new shake replaces the previous one and restarts its timer; a null origin shakes at full
	/// strength everywhere.
	/// </summary>
	public void shake(float time, float amount, Vector3? shakeOrigin)
	{
		_shakeOrigin = shakeOrigin;
		shaking = amount;
		if (_shakeRoutine != null)
			StopCoroutine(_shakeRoutine);
		_shakeRoutine = StartCoroutine(stopShaking(time));
	}

	public void shake(float time, float amount)
	{
		shake(time, amount, null);
	}

	private IEnumerator stopShaking(float delay)
	{
		// Realtime wait so the shake still ends while the game is paused or slowed.
		yield return new WaitForSecondsRealtime(delay);
		shaking = 0.0f;
	}

	/// <summary>
	/// Moves the offsets from the intro values to the game values, then enables forward following.
	/// </summary>
	public IEnumerator SetCameraGameOffset()
	{
		yield return new WaitForSecondsRealtime(0.5f);
		float stepX = 0;
		float stepY = 0;

		Vector3 targetOffset = player.forward * forwardOffset;
		_wantedOffset = targetOffset;


		// The loop ends once stepY passes 1, because Lerp clamps yOffset at GAME_OFFSET_Y; at 0.8
		// per second that takes about 1.25 seconds.
		while (yOffset < GAME_OFFSET_Y)
		{
			yield return null;
			xOffset = Mathf.Lerp(INTRO_OFFSET_X, GAME_OFFSET_X, stepX);
			yOffset = Mathf.Lerp(INTRO_OFFSET_Y, GAME_OFFSET_Y, stepY);
			stepX += 0.8f * Time.deltaTime;
			stepY += 0.8f * Time.deltaTime;
		}

		yield return new WaitForSecondsRealtime(0.5f);
		isIntroFinished = true;
		yield break;
	}

	void Update()
	{
		// Set camera position
		Vector3 playerPos = (_lookAtPlayer) ? player.position : player.position + _lookAtPosition;

		// Rotate the camera if the player died
		if (_playerHealth.isDead())
		{
			forwardOffset = 0;
			if (yOffset > yEndOffset)
			{
				// Offset and spin run at twice the configured per-second rates.
				yOffset -= Time.deltaTime * endDescendPerSecond * 2;
			}
			_rotation += Time.deltaTime * endRotPerSecond * 2;
		}

		float _shaking = shaking;
		if (_shakeOrigin != null)
		{
			float relativeDistance = ((player.GetComponent<Transform>().position - (Vector3)_shakeOrigin).sqrMagnitude);
			// Shake fades with squared distance and reaches zero at 25 units from the origin, e.g.
			// 15 units gives 1 - 225/625 = 0.64.
			_shaking *= Mathf.Max(1 - (relativeDistance / 625f), 0);
		}
		// No shake while time is nearly stopped.
		if (Time.timeScale <= 0.1f) _shaking = 0;

		float posX = playerPos.x + xOffset + UnityEngine.Random.Range(-_shaking, _shaking);
		float posZ = playerPos.z + zOffset + UnityEngine.Random.Range(-_shaking, _shaking);

		// Calculate wanted offset based from the player's rotation
		if (isIntroFinished)
		{
			Vector3 targetOffset = player.forward * forwardOffset;
			_wantedOffset = targetOffset;
		}

		// Calculate camera when limited		
		Vector2 target = new Vector2(playerPos.x + _wantedOffset.x, playerPos.z + _wantedOffset.z);
		Vector2 newTarget = Vector2.zero;

		int segmentInside = -1;
		float shortestDistance = float.MaxValue;
		// Limits form a polyline; each pair of neighbours is a segment, and only points within
		// INTRO_OFFSET_Y of the player on both axes are tested.
		for (int i = 1; _limits != null && i < _limits.Count; i++)
		{
			if (Mathf.Abs(_limits[i].x - playerPos.x) > INTRO_OFFSET_Y ||
			    Mathf.Abs(_limits[i].y - playerPos.z) > INTRO_OFFSET_Y)
				continue;

			Vector2 near = getPointOnSegment(_limits[i - 1], _limits[i], target);
			var b = (target - near);
			float distance = b.sqrMagnitude;
			if (distance < shortestDistance)
			{
				newTarget = near;
				shortestDistance = distance;
				segmentInside = i;
			}
		}

		float direction = 1;
		// Index 0 never wins, so a value of zero or less means no nearby segment was found.
		if (segmentInside > 0)
		{
			// If the camera is leaving zone
			// vector from player to segment point (should point towards segment to make result positive)
			Vector2 playerToPointVector = (target - _limits[segmentInside]).normalized;
			// vector from segment point to the next segment point (should point outside to make result negative)
			Vector2 segmentToNextPointVector = (_limits[segmentInside - 1] - _limits[segmentInside]).normalized;

			// 2D Cross product
			direction = playerToPointVector.x * -segmentToNextPointVector.y + playerToPointVector.y * segmentToNextPointVector.x;
		}

		if (Mathf.Sign(direction) < 0) // left (should be negative if leaving zone)
		{
			Vector2 startPosition = new Vector2(playerPos.x, playerPos.z);

			Vector3 newWantedOffset = new Vector3((newTarget.x - startPosition.x), _wantedOffset.y, (newTarget.y - startPosition.y));
			// Step size scales with the remaining distance, so the move eases in instead of
			// snapping.
			_limitedOffset = Vector3.MoveTowards(_limitedOffset, newWantedOffset, Time.smoothDeltaTime * Vector3.Distance(_limitedOffset, newWantedOffset));

			// If the player is trying to go outside the cage, automatically return him towards the cage by projecting his position to the segment
			Vector2 segmentToTarget = newTarget - target;
			Vector2 movementDir = startPosition - _playerLastPos;

			// 2D Dot product
			float dotProduct = (segmentToTarget.x * movementDir.x + segmentToTarget.y * movementDir.y) / segmentToTarget.magnitude;

			// If the movement points towards the outside of the segment
			if (dotProduct < 0)
			{
				// Project the vector to the segment point
				_limitedOffset -= Utils.v2To3(segmentToTarget.normalized) * dotProduct;
			}
		}
		else // inside or outside but "pointing" inside
		{
			_limitedOffset = Vector3.MoveTowards(_limitedOffset, _wantedOffset, 2 * Time.smoothDeltaTime * Vector3.Distance(_limitedOffset, _wantedOffset));
		}

		// Stored after use so the next frame can tell which way the player moved.
		_playerLastPos = Utils.v3To2(playerPos);

		// Apply
		transform.position = new Vector3(posX + _limitedOffset.x, playerPos.y + yOffset, posZ + _limitedOffset.z);
		Vector3 lookPosition = new Vector3(playerPos.x + _limitedOffset.x, playerPos.y, playerPos.z + _limitedOffset.z);

		transform.LookAt(lookPosition);
		// Zoom slides the camera along its view direction after aiming, so it never changes the
		// look target.
		transform.position += transform.forward * _cameraZoom;
	}

	// Returns a point on exact segment closest to the given point
	private Vector2 getPointOnSegment(Vector2 s1, Vector2 s2, Vector2 p)
	{
		// Squared length; a zero-length segment returns its start point to avoid dividing by zero.
		float segmentlength = (s1 - s2).sqrMagnitude;
		if (segmentlength == 0)
		{
			return s1;
		}
		// t is clamped to 0..1 so the result stays on the segment rather than its extended line.
		float t = Mathf.Max(0, Mathf.Min(1, Vector2.Dot(p - s1, s2 - s1) / segmentlength));
		Vector2 projection = s1 + t * (s2 - s1);
		return projection;
	}

	/// <summary>
	/// Set camera zoom
	/// </summary>
	public void setCameraZoom(float zoom)
	{
		this._cameraZoom = zoom;
	}

	/// <summary>
	/// Camera is looking at player position
	/// </summary>
	public void setLookAtPlayer()
	{
		this._lookAtPlayer = true;
	}

	/// <summary>
	/// Camera is looking at specific position
	/// </summary>
	public void setLookAtPosition(Vector3 position)
	{
		this._lookAtPlayer = false;
		this._lookAtPosition = position;
	}
}
