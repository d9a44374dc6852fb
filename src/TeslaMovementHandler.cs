/*
 * Steers a tesla gun shot. Start applies any inspector target, then passes the beam its width from
 * weapon specs and its damage from this object's BulletHandler. setTarget(GameObject) records the
 * target's collider and stores its center through setTarget(Vector3). With preventTargetLock set,
 * only that fixed point is kept. getDirectionVector prefers the live collider center, then the
 * stored point, otherwise zero. This handler never reports arrival and always returns zero time to
 * target.
 */
using UnityEngine;

public class TeslaMovementHandler : MovementHandler
{	
	// VARIABLES ----------------------------------------------------------------
	
	[Tooltip("If true, even if setTarget() is called with a GameObject only the direction will be saved")]
	public bool preventTargetLock = false;
	public GameObject target;
	public GameObject mainBeam;
	
	// target info
	protected Collider _targetCollider;
	protected Vector3 _direction;


	// STANDARD METHODS ---------------------------------------------------------

	private void Start()
	{
		if(target)
		{
			setTarget(target);
		}
		
		// setup beam
		WeaponSpecs specs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds.WEAPON_PLAYER_TESLA_GUN);
		float beamWidth = specs.radius;
		float beamDamage = GetComponent<BulletHandler>().damage;
		mainBeam.GetComponent<TeslaBeamHandler>().setBeamParams(beamDamage, beamWidth, 5);
	}
	

	// GETTERS & SETTERS --------------------------------------------------------

	public override Vector3 getDirectionVector()
	{
		// target takes priority
		if(_targetCollider != null)
		{
			// Read on every call, so the direction follows a moving target.
			return (_targetCollider.bounds.center - transform.position).normalized;
		}
		if(movementVector != null)
		{
			return (movementVector.Value - transform.position).normalized;
		}
		return Vector3.zero;
	}

	public override float getTimeToTarget()
	{
		return 0;
	}
	
	public override void setTarget(GameObject target)
	{
		this.target = target;
		if(target == null)
		{
			_targetCollider = null;
			return;
		}

		Vector3 position = target.transform.position;
		// Clearing first means a target without a collider cannot keep an earlier target's
		// collider.
		_targetCollider = null;

		Collider collider = target.GetComponent<Collider>();
		if(collider != null)
		{
			_targetCollider = target.GetComponent<Collider>();
			position = _targetCollider.bounds.center;
		}
		setTarget(position);

		if(preventTargetLock)
		{
			this.target = null;
			_targetCollider = null;
		}
	}
	
	public override void setTarget(Vector3 target)
	{
		movementVector = target;
		_direction = (movementVector.Value - transform.position).normalized;
	}
	
	public override bool hasTarget()
	{
		// Still true after preventTargetLock clears target, because the stored point remains.
		if(target || movementVector != null)
		{
			return true;
		}
		return false;
	}
	
	public override bool hasReachedTarget()
	{
		return false;
	}
}
