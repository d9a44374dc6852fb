using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Attacks a target with the weapon named by weaponId. Every firerate seconds, while the target is
/// alive, in range and within maxAngleDelta of the facing, an attack starts: sound, attack clip,
/// and after the contact delay delayedAttack hits (melee here, bullets in ShootingHandler).
/// </summary>
public class AttackHandler : MonoBehaviour
{
	public WeaponIds weaponId;
	public SoundIds attackSound = SoundIds.SOUND_NONE;
	public AnimationClip attackAnimation;

	[Tooltip("Optional. The part that turns towards the target, e.g. a turret head. By default the object itself")]
	public Transform rotatedTransform;

	[Tooltip("Attacks only when the target is within this many degrees of the facing. -1 for no limit")]
	public float maxAngleDelta = -1f;

	public float dmgModifier = 1f;
	public float damageLiveEventModifier = 1f;

	[HideInInspector]
	public bool allowAttack = true;
	[HideInInspector]
	public bool preventAttacks;

	[Tooltip("Seconds from the start of an attack to the hit")]
	[SerializeField]
	protected float _contactDelay;

	protected WeaponSpecs _specs;
	protected GameObject _attackTarget;
	protected float _attackStamp;
	protected bool _isAttackStarted;
	protected float currentAttackDuration;
	protected Action attackCallback;

	// Degrees per second that rotatedTransform turns towards the target.
	private const float TurnSpeed = 360f;

	private float _attackStartStamp;
	private Animation _animation;
	private HealthHandler _healthHandler;

	protected virtual void Awake()
	{
		if (rotatedTransform == null)
		{
			rotatedTransform = transform;
		}
		// Far in the past, so the first attack does not wait a fire interval.
		_attackStamp = -1000f;
	}

	protected virtual void Start()
	{
		_animation = GetComponentInChildren<Animation>();
		_healthHandler = GetComponent<HealthHandler>();
		equipWeapon(ListConfig<WeaponSpecs, WeaponIds>.getSpecs(weaponId));
	}

	public virtual void reset()
	{
		StopAllCoroutines();
		_attackTarget = null;
		_attackStamp = -1000f;
		_isAttackStarted = false;
		currentAttackDuration = 0f;
		preventAttacks = false;
	}

	public virtual void equipWeapon(WeaponSpecs specs)
	{
		_specs = specs;
		weaponId = specs.id;
	}

	public WeaponSpecs getSpecs()
	{
		return _specs;
	}

	protected virtual void Update()
	{
		// A target that died or went back to its pool is dropped, so a new one can be picked.
		if (_attackTarget != null && !isTargetAlive())
		{
			setTarget(null);
		}

		if (_isAttackStarted)
		{
			currentAttackDuration = Time.time - _attackStartStamp;
		}

		if (_attackTarget != null && isInAttackRange())
		{
			turnTowardsTarget();
		}

		if (canAttack())
		{
			if (Time.time - _attackStamp >= getFireInterval())
			{
				_attackStamp = Time.time;
				playAttackSound();
				if (attackAnimation != null && _animation != null)
				{
					_animation.Play(attackAnimation.name);
				}
				StartCoroutine(delayedAttack());
			}
		}
		else if (_isAttackStarted && Time.time - _attackStamp > getFireInterval())
		{
			attackEnded();
		}
	}

	private bool canAttack()
	{
		return allowAttack && !preventAttacks && _specs != null && isTargetAlive() && isInAttackRange() && isAllowedAttackAngle();
	}

	private bool isTargetAlive()
	{
		if (_attackTarget == null || !_attackTarget.activeInHierarchy)
		{
			return false;
		}
		HealthHandler targetHealth = _attackTarget.GetComponent<HealthHandler>();
		return targetHealth == null || !targetHealth.isDead();
	}

	private float getFireInterval()
	{
		return _specs == null ? 0f : _specs.firerate * getFirerateModifier();
	}

	private void turnTowardsTarget()
	{
		Vector3 direction = _attackTarget.transform.position - rotatedTransform.position;
		direction.y = 0f;
		if (direction.sqrMagnitude < 0.0001f)
		{
			return;
		}
		rotatedTransform.rotation = Quaternion.RotateTowards(rotatedTransform.rotation, Quaternion.LookRotation(direction), TurnSpeed * Time.deltaTime);
	}

	/// <summary>
	/// The melee hit: after the contact delay the target takes the weapon damage if it is still in
	/// range. Ranged handlers override this to fire bullets.
	/// </summary>
	public virtual IEnumerator delayedAttack()
	{
		yield return new WaitForSeconds(_contactDelay);

		if (isTargetAlive() && isInAttackRange())
		{
			HealthHandler targetHealth = _attackTarget.GetComponent<HealthHandler>();
			if (targetHealth)
			{
				Vector3 direction = (_attackTarget.transform.position - transform.position).normalized;
				targetHealth.getHit(direction * _specs.bulletForce, getDamage() * dmgModifier * damageLiveEventModifier, _specs.damageType, gameObject);
			}

			if (attackCallback != null)
			{
				attackCallback();
			}

			if (!_isAttackStarted)
			{
				attackStarted();
			}
		}
	}

	/// <summary>
	/// The weapon's damage; enemy weapons are scaled by the difficulty.
	/// </summary>
	protected float getDamage()
	{
		float damage = _specs.damage;
		if (_healthHandler && _healthHandler.type == HealthType.TYPE_HOSTILE)
		{
			damage *= GameData.Instance.getDamageDifficultyMultiplier();
		}
		return damage;
	}

	protected virtual float getFirerateModifier()
	{
		return 1f;
	}

	protected virtual void playAttackSound()
	{
		if (attackSound != SoundIds.SOUND_NONE)
		{
			AudioManager.Instance.playSound(attackSound);
		}
	}

	protected virtual void attackStarted()
	{
		_isAttackStarted = true;
		_attackStartStamp = Time.time;
		currentAttackDuration = 0f;
	}

	protected virtual void attackEnded()
	{
		_isAttackStarted = false;
		currentAttackDuration = 0f;
	}

	/// <summary>
	/// Called when a hit of this handler's owner kills something.
	/// </summary>
	public virtual void enemyKilled()
	{
	}

	public GameObject getTarget()
	{
		return _attackTarget;
	}

	public virtual void setTarget(GameObject target)
	{
		_attackTarget = target;
	}

	/// <summary>
	/// The closest target of the other side within range and in line of sight, by priority.
	/// </summary>
	public GameObject getClosestTarget()
	{
		HealthType targetType = (_healthHandler && _healthHandler.type == HealthType.TYPE_HOSTILE) ? HealthType.TYPE_FRIENDLY : HealthType.TYPE_HOSTILE;
		Collider ownCollider = GetComponent<Collider>();
		Vector3 center = ownCollider ? ownCollider.bounds.center : transform.position;
		return LevelInfo.Instance.findClosestPriorityAdjusted(center, true, targetType, getRange());
	}

	public void setClosestTarget()
	{
		setTarget(getClosestTarget());
	}

	public float getRange()
	{
		return _specs == null ? 0f : _specs.range;
	}

	/// <summary>
	/// Distance on the ground plane to the target's edge (its collider's half width), against the
	/// weapon range.
	/// </summary>
	public bool isInAttackRange()
	{
		if (_attackTarget == null)
		{
			return false;
		}
		Vector3 offset = _attackTarget.transform.position - transform.position;
		offset.y = 0f;
		float distance = offset.magnitude;
		Collider targetCollider = _attackTarget.GetComponent<Collider>();
		if (targetCollider)
		{
			distance -= targetCollider.bounds.extents.x;
		}
		return distance <= getRange();
	}

	/// <summary>
	/// Degrees on the ground plane between the facing of rotatedTransform and the target; 0 without
	/// a target.
	/// </summary>
	public float getCurrentAngle()
	{
		if (_attackTarget == null)
		{
			return 0f;
		}
		Vector3 forward = rotatedTransform.forward;
		forward.y = 0f;
		Vector3 direction = _attackTarget.transform.position - rotatedTransform.position;
		direction.y = 0f;
		return Vector3.Angle(forward, direction);
	}

	public bool isAllowedAttackAngle()
	{
		return maxAngleDelta < 0f || getCurrentAngle() <= maxAngleDelta;
	}

	public bool isTargetingAllowed()
	{
		return enabled && !preventAttacks;
	}

	/// <summary>
	/// True while attacks are being made: from the first hit or shot until the handler stops for a
	/// fire interval.
	/// </summary>
	public bool isFiring()
	{
		return _isAttackStarted;
	}

	/// <summary>
	/// A melee handler never reloads; ShootingHandler overrides this.
	/// </summary>
	public virtual bool isReloading()
	{
		return false;
	}

	/// <summary>
	/// True while the handler stands and attacks its target (in range and allowed).
	/// </summary>
	public virtual bool isAttacking()
	{
		return enabled && !preventAttacks && isTargetAlive() && isInAttackRange();
	}

	/// <summary>
	/// True when the current target has no attack priority, so the owner may keep looking for a
	/// better one while it attacks.
	/// </summary>
	public bool isZeroPriority()
	{
		if (_attackTarget == null)
		{
			return true;
		}
		AttackTarget attackTarget = _attackTarget.GetComponent<AttackTarget>();
		return attackTarget == null || attackTarget.defaultPriority == 0;
	}
}
