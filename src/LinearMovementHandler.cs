/*
 * Each physics step, moves the object in a straight line at speed along _direction, which
 * setTarget aims at a point. While locked on a collider, it re-aims at the bounds center every
 * step and snaps onto it rather than overshooting. Friendly bullets without a lock get their
 * vertical direction removed. Queries report the direction, the travel time, and arrival within
 * 0.1 units.
 */
using UnityEngine;

public class LinearMovementHandler : MovementHandler {
	
	[Tooltip("If true, even if setTarget() is called with a GameObject only the direction will be saved")]
	public bool preventTargetLock;
	
	public GameObject target;
	
	protected Collider _targetCollider;
	protected Vector3 _direction;
	
	private BulletHandler bh;
	
	/// <summary>
	/// A target assigned in the inspector is applied here before bh is fetched.
	/// </summary>
	void Start() {
		if(target) {
			setTarget(target);
		}

		bh = gameObject.GetComponent<BulletHandler> ();
	}
	
	public override Vector3 getDirectionVector() {
		if(_targetCollider != null) {
			return (_targetCollider.bounds.center - transform.position).normalized;
		}
		else if(movementVector != null) {
			return (movementVector.Value - transform.position).normalized;
		}
		return Vector3.zero;
	}
	
	public override float getTimeToTarget() {
		if(target == null && movementVector == null) {
			return 0f;
		}
		else if(target != null) {
			// Time is the remaining distance divided by speed: 10 units at speed 5 gives 2
			// seconds.
			return (target.transform.position - transform.position).magnitude / speed;
		}
		else {
			return (movementVector.Value - transform.position).magnitude / speed;
		}
	}
	
	protected virtual void FixedUpdate() {
		move();
	}

	
	private void move() {

		if (_targetCollider) {
			_direction = (_targetCollider.bounds.center - transform.position).normalized;
		} else if (bh != null && bh.type == HealthType.TYPE_FRIENDLY) {
			// The vector is not renormalized, so the step shrinks by the removed vertical part.
			_direction.y = 0f;
		}
		
		Vector3 newPos = transform.position + _direction * Time.fixedDeltaTime * speed;
		
		if(_targetCollider) {
			// If the step would pass the collider's center, the position is clamped onto it.
			if((transform.position - newPos).sqrMagnitude > (transform.position - _targetCollider.bounds.center).sqrMagnitude) {
				newPos = _targetCollider.bounds.center;
			}
		}
		transform.LookAt(newPos);
		transform.position = newPos;
	}
	
	public override void setTarget(GameObject target) {
		
		this.target = target;
		
		if(target == null) {
			_targetCollider = null;
			return;
		}
		
		Vector3 targetPosition = target.transform.position;
		_targetCollider = null;
		if(target.GetComponent<Collider>() != null) {
			_targetCollider = target.GetComponent<Collider>();
			targetPosition = _targetCollider.bounds.center;
		}
		
		setTarget(targetPosition);
		
		// The direction captured toward the target's position at this moment is kept, but per-step
		// re-aiming stops, so the shot flies straight.
		if(preventTargetLock) {
			this.target = null;
			_targetCollider = null;
		}
	}
	
	public override void setTarget(Vector3 target) {
		movementVector = target;
		_direction = (movementVector.Value - transform.position).normalized;
	}
	
	public override bool hasTarget() {
		if(target || movementVector != null) {
			return true;
		}
		
		return false;
	}
	
	public override bool hasReachedTarget() {
		if(target)
		{ 
			return Vector3.Distance(transform.position, target.transform.position) < 0.1f;
		}
		else if(movementVector != null)
		{
			return Vector3.Distance(transform.position, movementVector.Value) < 0.1f;
		}
		return false;
	}
}
