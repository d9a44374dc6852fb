/*
 * Steers the inherited _direction toward the locked collider's bounds center by at most
 * AngularSpeed degrees per second, but only while that target is within MaxHomingAngle of the
 * heading. It then advances at speed along _direction, facing the new position.
 */
using UnityEngine;

public class HomingMovementHandler : LinearMovementHandler {
	
	public float AngularSpeed = 45f;
	public float MaxHomingAngle = 60f;
	
	protected override void FixedUpdate() {
		Move();
	}
	
	private void Move() {
		if(_targetCollider) {
			
			Vector3 dir = _direction;
			Vector3 targetPos = (_targetCollider.bounds.center - transform.position).normalized;
			
			float maxRadiansDeltaCosinuis = AngularSpeed * Mathf.Deg2Rad * Time.deltaTime;
			
			float angle = Vector3.Angle(dir, targetPos);
			
			if(angle < MaxHomingAngle) {
				dir = Vector3.RotateTowards(dir, targetPos, maxRadiansDeltaCosinuis, 0f);
				
				_direction = dir.normalized;
			}
		}
		
		Vector3 newPos = transform.position + _direction * Time.deltaTime * speed;
		
		if(_targetCollider) {
			// If this step is longer than the remaining distance, the object snaps onto the center
			// instead of passing it. For example, speed 20 over 0.02 s gives a 0.4 step, and at
			// 0.3 away it snaps.
			if((transform.position - newPos).sqrMagnitude > (transform.position - _targetCollider.bounds.center).sqrMagnitude) {
				newPos = _targetCollider.bounds.center;
			}
		}
		transform.LookAt(newPos);
		transform.position = newPos;
	}
	
}
