/*
 * On the first Update after each enable, fires a fan of numberOfHits horizontal raycasts around
 * transform.forward, reaching the weapon's upgraded range. Each ray damages a hostile
 * HealthHandler it hits and shows one pooled hit effect where it stopped. The setTarget overloads
 * store a direction and target the same way the linear handler does, but the rays ignore them.
 * getTimeToTarget returns zero and hasReachedTarget returns false.
 */
using UnityEngine;

public class InstantHitHandler : MovementHandler {

	[Tooltip("If true, even if setTarget() is called with a GameObject only the direction will be saved")]
	public bool preventTargetLock;
	
	public GameObject target;
	public WeaponIds weaponId;
	
	public int numberOfHits = 3;
	public float hitSpreadAngle = 15f;
	
	protected Collider _targetCollider;
	protected Vector3 _direction;
	
	private ParticleSystem[] _hitFx;
	private bool _fired;
	private float _damage;
	private float _range;
	
	/// <summary>
	/// Effects are created once, one per ray, so _hitFx[i] belongs to ray i. Without a prefab,
	/// _hitFx stays null and effects are skipped.
	/// </summary>
	void Awake() {
		ParticleSystem ps = GetComponent<BulletHandler>().hitFxPrefab;
		if(ps) {
			_hitFx = new ParticleSystem[numberOfHits];
			for(int i = 0; i < numberOfHits; i++) {
				_hitFx[i] = (Instantiate(ps.gameObject) as GameObject).GetComponent<ParticleSystem>();
				_hitFx[i].gameObject.SetActive(false);
			}
		}
	}
	
	void OnEnable()
	{
		// Clearing the flag lets each re-enable of the object fire exactly one more volley.
		_fired = false;
	}
	
	void Start() {
		
		PioneerSkills ps = GameData.Instance.getSkills();
		WeaponSpecs ws = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(weaponId);
		// The range upgrade scales the base range: a base of 10 with an upgrade value of 0.5 gives
		// 15.
		_range = ws.range * (1 + ws.getUpgradeValue(ps.WeaponRange, 0));
		_damage = GetComponent<BulletHandler>().damage;
		
		if(target) {
			setTarget(target);
		}
	}
	
	void Update() {
		Vector3 collisionPoint = Vector3.zero;
		if(!_fired) {
			_fired = true;
			for(int i = 0; i < numberOfHits; i++) {
				Vector3 shootDir = new Vector3(transform.forward.x, 0, transform.forward.z);
				//override default spreading radian
				if(numberOfHits > 1) {
					// Rays are spaced evenly from minus half to plus half the spread. With 3 hits
					// and 15 degrees the offsets are -7.5, 0 and 7.5. A single hit skips this step
					// and goes straight.
					shootDir = Quaternion.Euler(0f, (i * (hitSpreadAngle / (numberOfHits - 1))) - (hitSpreadAngle * 0.5f), 0) * shootDir;
				}
				
				RaycastHit hit;
				if(Physics.Raycast(transform.position, shootDir, out hit, _range)) {
					HealthHandler enemyHealthHandler = hit.transform.gameObject.GetComponent<HealthHandler>();
					if(enemyHealthHandler != null && enemyHealthHandler.type == HealthType.TYPE_HOSTILE) {
						enemyHealthHandler.getHit(transform.forward * 1000f, _damage, DamageType.TYPE_CRITICAL, null, false);
					}
					
					// The effect is placed at the hit object's transform position rather than the
					// ray's contact point.
					collisionPoint = hit.transform.position;
				}
				else {
					collisionPoint = transform.position + shootDir.normalized * _range;
				}
				
				//setup hit fx
				if(_hitFx != null) {
					_hitFx[i].transform.position = collisionPoint;
					_hitFx[i].time = 0;
					_hitFx[i].gameObject.SetActive(true);
				}
			}
		}
	}
	
	public override Vector3 getDirectionVector() {
		if(_targetCollider != null) {
			return (_targetCollider.bounds.center - transform.position).normalized;
		}
		
		if(movementVector != null) {
			return (movementVector.Value - transform.position).normalized;
		}
		return Vector3.zero;
	}
	
	public override float getTimeToTarget() {
		return 0f;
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
		
		// With the lock prevented, the direction and movementVector from this call are kept, but
		// homing on the object is cleared.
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
		return false;
	}
}
