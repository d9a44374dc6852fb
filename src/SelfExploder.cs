using UnityEngine;
using System.Collections.Generic;

/* Instructions to create a new script for bullet reaction. 
1) Copy the SelfExploder script and rename the class and filename to what you want. 
2) In the new script, add the behavior after the "if(hit.transform != null)" block in the bool tryHit(RaycastHit hit) function. This behavior must act when the bullet hits something. 
3) In the Start function of the bullet's component you want to react to the bullets, add BulletHandler.setHitHandler<YourNewBehaviorClassName>(); Call this function will always remove any previous hit handler. 
4) That's it; your new behavior will add all the behavior before the "<YourNewBehaviorClassName>(); " call.
 
*/

/*  This bullet hit reaction creates an area of effect affecting health and/or status immediately after being fired, or upon collision.
 *  Note: effectTime, dps are only used if effect field is something other than StatusEffectIds.STATUS_NONE 
 *  scaleExplodeEffect is only used if pooledExplodeEffect is enabled 
 *  to trigger effect diretly on fire = triggerOnCollide disabled, explodeOnCollision disabled. 
 *  to trigger immediately on first collision = triggerOnCollide disabled, explodeOnCollision enabled.
 *  to trigger after first collision = triggerOnCollision enabled, explodeOnCollision enabled.
 *  to trigger only on destroyed: explodeOnDeath enabled
 *  if none of the above, by default explodeOnCollision is true, triggerOnCollide false, explodeOnDeath false.
 *  To set drawLifeWarning to true, passed explodeOnCollision or triggerOnCollision must be true to work
 */

/* This bullet hit reaction creates an area of effect affecting health and/or status immediately after being fired, or upon collision.
   Note: effectTime, dps are only used if effect field is something other than StatusEffectIds.STATUS_NONE 
   scaleExplodeEffect is only used if pooledExplodeEffect is enabled 
   to trigger effect diretly on fire = triggerOnCollide disabled, explodeOnCollision disabled. 
   to trigger immediately on first collision = triggerOnCollide disabled, explodeOnCollision enabled.
   to trigger after first collision = triggerOnCollision enabled, explodeOnCollision enabled.
   to trigger only on destroyed: explodeOnDeath enabled
   if none of the above, by default explodeOnCollision is true, triggerOnCollide false, explodeOnDeath false.
   To set drawLifeWarning to true, passed explodeOnCollision or triggerOnCollision must be true to work
 */

/// <summary>
/// Self explode the bullet to do damage to an area. Used for grenades and brokk's missiles
/// </summary>
public class SelfExploder : BulletHitReaction, IResetable {
	[Tooltip("If enabled, also add a HealthHandler")]
	public bool 		explodeOnDeath;//explode when destroyed
	public bool 		explodeOnCollision;//explode on any collision
	[Tooltip("If enabled, lifeTime will start after we collide")]
	public bool 		triggerOnCollision; // after a collision, a lifetime countdonw will start counting down, and once it hits 0, we explode with our area of effect
	public float 		lifeTime; // what is the self esplode life time
	/// <summary>
	/// Overwritten in init() from damageSkill or damageBase, so any serialized value is discarded.
	/// </summary>
	[HideInInspector]
	public float 		dmg;
	public float damageBase;
	public bool damageScalesWithDifficulty;
	/// <summary>
	/// Read once in init() as the base radius, then replaced with getDamageRadius(); after that it
	/// holds the effective radius.
	/// </summary>
	public float		dmgRadius;
	[Tooltip("<= 0 to disable, normal strength is ~1")]
	public float 		cameraShakeStrength;  // camera shake effect if there is any
	public bool drawAtTarget; // if true, draw the life bar effect at the target object, otherwise at the bullet
	public bool drawLifeWarning;  // if true, show the life bar effect
	public HealthType[] targetTypes; // what are the traget types? eg enemies, friendlies , player
	[Tooltip("If damage is done to TYPE_FRIENDLY, this will adjust how much damage is reduced.")]
	[Range(0, 1)]
	public float friendlyFireReduction;  // some explosive can cause friendly fire, but might be to a different degree than the actual enemies
	[Tooltip("If true, effect will be scaled (scale = radius x 2)")]
	public bool scaleExplodeEffect;  // should we scale the detect range - determins the size of the explode range
	public PoolIds explodeEffect; // the actual explode effect
	public SoundIds soundEffect; // sound for the explode effec
	public StatusEffectIds effect; // what status effect do we apply when we hit? eg ice, firr etc
	public float effectDuration; // what is the status effect duration?
	/// <summary>
	/// Computed in init() from dpsBase.
	/// </summary>
	[HideInInspector]
	public float effectDps; // whatstatus effect damage over time
	public float dpsBase;
	public bool dpsScalesWithDifficulty;

	public LineRenderer lifeLineRenderer; // linerenderer used to draw the detection life bar
	public Skill damageSkill;
	public Skill radiusSkill;
	public bool isDamageFromGear;

	protected HealthHandler _healthHandler;
	protected MovementHandler _movementHandler;

	protected bool _hasExploded;
	protected float _lifeStart;
	protected bool _isActive;

	private GameObject _owner;
	private LineRenderer _lineRenderer;  // line renderer used to draw the detection range and explosive area
	private float _lineRadius; // line radius used to bind our detection circle
	private float _baseDmg;
	private float _baseDmgRadius;
	private bool _initDone;
	private bool isPoolCreated;  // have we finished checking our pool is created

	/// <summary>
	/// Multiplies dmg on every hit in explode(); ProximityExploder sets it from the live-event
	/// bonus.
	/// </summary>
	public float damageLiveEventModifier = 1f;

	/// <summary>
	/// reset() runs before init(), so the life timer starts at Start. reset() can be called again
	/// later without repeating init().
	/// </summary>
	protected virtual void Start() {
		// Get components
		_healthHandler = GetComponent<HealthHandler>();
		_lineRenderer = GetComponent<LineRenderer>();
		if(_lineRenderer) {
			_lineRenderer.enabled = false;
			_lineRenderer.numPositions = 37;

			// _movementHandler is fetched only when there is a line renderer and drawAtTarget is
			// set. Otherwise every ring is drawn at the bullet's own position.
			if(drawAtTarget) {
				_movementHandler = GetComponent<MovementHandler>();
			}
		}

		if(lifeLineRenderer) {
			lifeLineRenderer.enabled = false;
			lifeLineRenderer.numPositions = 37;
		}

		reset();
		init();

		// create pool if not earlier, so that we can use it to show our object pool VFX
		if(isPoolCreated == false && explodeEffect != PoolIds.POOLED_UNNASSIGNED) {
				PoolSpecs poolSpec = ListConfig<PoolSpecs, PoolIds>.getSpecs(explodeEffect);
				poolSpec.poolSize = poolSpec.initialPoolSize;
				ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(poolSpec);
				isPoolCreated = true;
		}		
	}

	private void init() {
		// Guarded so getDamage() or getDamageRadius() can trigger it before Start. Running it
		// twice would take the already replaced dmgRadius as the base.
		if(_initDone) {
			return;
		}
		_initDone = true;
		float damageMultiplier = damageScalesWithDifficulty ? GameData.Instance.getDamageDifficultyMultiplier() : 1f;
		// Example: damageBase 50 with a multiplier of 1.2 gives 60, used only when damageSkill is
		// unset.
		_baseDmg = damageBase * damageMultiplier;
		_baseDmgRadius = dmgRadius;
		float dpsMultiplier = dpsScalesWithDifficulty ? GameData.Instance.getDamageDifficultyMultiplier() : 1f;
		effectDps = dpsBase * dpsMultiplier;

		// If we don't derive from the class, initialise the damages
		dmg = getDamage();
		dmgRadius = getDamageRadius();
	}

	public float getDamage() {
		if(!_initDone) {
			init();
		}
		// A damageSkill replaces the base damage entirely, so difficulty scaling does not apply to
		// it.
		return damageSkill ? GameData.Instance.getSkillValue(damageSkill.Id, 0, GameData.Instance.getSkills().DamageIncreaseUpgrade) : _baseDmg;
	}

	public float getDamageRadius() {
		if (!_initDone) {
			init();
		}

		return radiusSkill ? GameData.Instance.getSkillValue(radiusSkill.Id, 0, GameData.Instance.getSkills().RadiusIncreaseUpgrade) : _baseDmgRadius;

	}
		
	protected virtual void Update() {
		// draw life line effect
		if (lifeLineRenderer && Time.time - _lifeStart > 0 && _isActive) {
			// The life ring grows linearly from 0 to dmgRadius over lifeTime. Example: with
			// lifeTime 2 and radius 4, it is 2 after one second.
			float temp = ((Time.time - _lifeStart)/lifeTime) * dmgRadius;
			lifeLineRenderer.SetPositions(Utils.getCirclePoints(
				_movementHandler && _movementHandler.movementVector.HasValue
					? _movementHandler.movementVector.Value
					: transform.position,
				temp,
				36));
			lifeLineRenderer.enabled = true;
		}

		// A negative lifeTime never times out. A lifeTime of 0 fires on the first frame where time
		// has moved past _lifeStart.
		bool timeout = lifeTime >= 0f && Time.time - _lifeStart > lifeTime;
		bool shouldExplodeOnDeath = explodeOnDeath && _healthHandler && _healthHandler.isDead();
		if (timeout || shouldExplodeOnDeath) {
			// Inactive bombs waiting for a collision never explode here, even when dead or past
			// lifeTime.
			if(_isActive) {
				explode();
			}
		}

		// Draw line radius
		if(_isActive && _lineRenderer) {
			// Increase radius
			if(_lineRadius < dmgRadius) {
				// Grows at twice dmgRadius per second, reaching full size in half a second.
				_lineRadius += dmgRadius * Time.deltaTime * 2f;
				_lineRadius = Mathf.Min(_lineRadius, dmgRadius);
			}
			_lineRenderer.SetPositions(Utils.getCirclePoints(
				_movementHandler && _movementHandler.movementVector.HasValue
					? _movementHandler.movementVector.Value
					: transform.position,
				_lineRadius,
				36));
			_lineRenderer.enabled = true;
		}
	}

	public void reset() {
		_hasExploded = false;
		_lifeStart = Time.time;
		_lineRadius = 0f;

		// Handle auto triggerable explodes
		if(triggerOnCollision) {
			_isActive = false;
		} else {
			_isActive = true;
		}

		// Deactivate line renderer
		if(_lineRenderer) {
			_lineRenderer.enabled = false;
		}
		if(lifeLineRenderer) {
			lifeLineRenderer.enabled = false;
		}
	}

	public void explode()	{
		// Timeout, death, react and collisions can all call this; only the first call has any
		// effect until reset().
		if(_hasExploded) {
			return;
		}
		_hasExploded = true;

		// Camera shake
		if(cameraShakeStrength > 0f) {
			GameObject.FindWithTag("MainCamera").GetComponent<CameraFollow>().shake(0.25f, cameraShakeStrength, gameObject.transform.position);
		}
		
		// Show explode effect
		if(explodeEffect != PoolIds.POOLED_UNNASSIGNED && isPoolCreated) {
			GameObject obj = ListConfig<PoolSpecs, PoolIds>.getFromPool(explodeEffect);
			if(obj != null) {
				// The effect is raised 0.2 units. Scaling uses the diameter, so radius 3 gives
				// scale 6.
				obj.transform.position = transform.position + Vector3.up * 0.2f;
				if(scaleExplodeEffect) {
					obj.transform.localScale = Vector3.one * dmgRadius*2;
				}
			}
		}
		
		// Do damage and status effects
		List<ObjectInfo> objects = LevelInfo.Instance.getObjectsInArea(transform.position, dmgRadius);
		foreach(ObjectInfo o in objects) {
			// Do damage
			bool shouldApplyEffect = true;
			// Objects without a health handler still get the status effect. Objects with one get
			// it only if their type is in targetTypes.
			if(o.healthHandler) {
				if (Utils.isHealthTypeInArray(o.healthHandler.type, targetTypes)) {
					// Knockback points away from the blast centre; an object exactly at the centre
					// gets a zero vector and no push.
					Vector3 pushDir = (o.obj.transform.position - transform.position).normalized;
					float dmgToApply = dmg * this.damageLiveEventModifier;
					if (o.healthHandler.type == HealthType.TYPE_FRIENDLY) {
						// Example: dmg 100, modifier 1 and friendlyFireReduction 0.25 give 75 to a
						// friendly.
						dmgToApply *= 1f-friendlyFireReduction;
					}
					o.healthHandler.getHit(
						pushDir*1000f,
						dmgToApply, 
						DamageType.TYPE_DEFAULT,
						_owner,
						isDamageFromGear);
				} else {
					shouldApplyEffect = false;
				}
			}

			if(o.statusEffectHandler && shouldApplyEffect) {
				o.statusEffectHandler.applyStatusEffect(effect, effectDuration, effectDps, _owner);
			}
		}

		// Play sound effect
		if(soundEffect != SoundIds.SOUND_NONE) {
			AudioManager.Instance.playSound(soundEffect);
		}

		// Deactivated rather than destroyed; _hasExploded stays true until reset() is called.
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Damage and status effects pass this owner; it stays null if this is never called.
	/// </summary>
	public void assignOwner(GameObject owner) {
		_owner = owner;
	}
	public override void react(GameObject target) {
		// Any hit explodes at this object's position, not at the target's.
		explode();
	}

	// check for a self explode collider within range , so that we may trigger our explode
	protected virtual void OnCollisionEnter(Collision collision) {
		// Don't explode on player
		if(collision.gameObject.CompareTag("Player")) {
			// Player collisions neither explode nor start the trigger fuse.
			return;
		}

		// Should we get triggered by the collider?
		if(explodeOnCollision) {
			explode();
		}

		// If trigger on collision, mark as active
		if(triggerOnCollision && !_isActive) {
			// Only the first collision starts the fuse; later ones do not restart it.
			_isActive = true;
			_lifeStart = Time.time;
		}		
	}

}
