using UnityEngine;

/// <summary>
/// A pooled projectile. init() arms it with speed, push force, damage and owner; its
/// MovementHandler flies it. On touching something it hits the first HealthHandler of another
/// side (or hands the hit to its BulletHitReaction, which replaces the plain hit), shows the hit
/// effect and goes back to the pool. It also goes back after maxLife seconds or MaxRange units.
/// </summary>
public class BulletHandler : MonoBehaviour
{
	[Tooltip("The side this bullet belongs to; it does not hit objects of the same type")]
	public HealthType type;

	[Tooltip("Optional effect shown where the bullet hits")]
	public ParticleSystem hitFxPrefab;

	[HideInInspector]
	public float damage;

	[Tooltip("Seconds before the bullet disappears. 0 or less to live until it hits something")]
	public float maxLife = 5f;

	[HideInInspector]
	public float MaxRange;

	[HideInInspector]
	public bool isDamageFromGear;

	private float _force;
	private DamageType _dmgType;
	private GameObject _owner;
	private float _defaultMaxLife;
	private float _spawnTime;
	private float _travelled;
	private Vector3 _lastPosition;
	private bool _hasLastPosition;
	private MovementHandler _movementHandler;
	private ParticleSystem _hitFx;

	public MovementHandler MovementHandler
	{
		get
		{
			if (_movementHandler == null)
			{
				_movementHandler = GetComponent<MovementHandler>();
			}
			return _movementHandler;
		}
	}

	protected virtual void Awake()
	{
		_defaultMaxLife = maxLife;
	}

	protected virtual void OnEnable()
	{
		restartLife();
	}

	/// <summary>
	/// Arms the bullet. The owner (may be null) decides the bullet's side and is reported as the
	/// attacker; its lifetime starts over.
	/// </summary>
	public void init(float speed, float force, float dmg, DamageType dmgType, AttackHandler owner)
	{
		damage = dmg;
		_force = force;
		_dmgType = dmgType;
		_owner = owner ? owner.gameObject : null;
		maxLife = _defaultMaxLife;
		MaxRange = 0f;
		isDamageFromGear = false;

		if (_owner)
		{
			HealthHandler ownerHealth = _owner.GetComponent<HealthHandler>();
			if (ownerHealth)
			{
				type = ownerHealth.type;
			}
		}

		if (MovementHandler)
		{
			MovementHandler.speed = speed;
		}

		restartLife();
	}

	private void restartLife()
	{
		_spawnTime = Time.time;
		_travelled = 0f;
		// The position is taken on the first update, since callers place the bullet after init.
		_hasLastPosition = false;
	}

	public void setTarget(Vector3 target)
	{
		if (MovementHandler)
		{
			MovementHandler.setTarget(target);
		}
	}

	public void setTarget(GameObject target)
	{
		if (MovementHandler)
		{
			MovementHandler.setTarget(target);
		}
	}

	public DamageType getDmgType()
	{
		return _dmgType;
	}

	public GameObject getOwner()
	{
		return _owner;
	}

	protected virtual void Update()
	{
		if (_hasLastPosition)
		{
			_travelled += (transform.position - _lastPosition).magnitude;
		}
		_lastPosition = transform.position;
		_hasLastPosition = true;

		if ((maxLife > 0f && Time.time - _spawnTime > maxLife) || (MaxRange > 0f && _travelled > MaxRange))
		{
			gameObject.SetActive(false);
		}
	}

	protected virtual void OnTriggerEnter(Collider other)
	{
		if (!other.isTrigger)
		{
			collidedWith(other.gameObject);
		}
	}

	protected virtual void OnCollisionEnter(Collision collision)
	{
		collidedWith(collision.gameObject);
	}

	/// <summary>
	/// Bullets pass through their owner, other bullets and objects of their own side; anything else
	/// stops them.
	/// </summary>
	protected virtual void collidedWith(GameObject obj)
	{
		if (!gameObject.activeInHierarchy || obj == _owner || obj.GetComponent<BulletHandler>() != null)
		{
			return;
		}

		HealthHandler targetHealth = obj.GetComponent<HealthHandler>();
		if (targetHealth != null && targetHealth.type == type)
		{
			return;
		}

		BulletHitReaction hitReaction = GetComponent<BulletHitReaction>();
		if (hitReaction != null)
		{
			hitReaction.react(obj);
		}
		else if (targetHealth != null)
		{
			Vector3 direction = MovementHandler ? MovementHandler.getDirectionVector() : transform.forward;
			targetHealth.getHit(direction * _force, damage, _dmgType, _owner, isDamageFromGear);
		}

		showHitFx();
		gameObject.SetActive(false);
	}

	private void showHitFx()
	{
		if (hitFxPrefab == null)
		{
			return;
		}
		// One effect per bullet, kept outside it so it can play on after the bullet is pooled.
		if (_hitFx == null)
		{
			_hitFx = Instantiate(hitFxPrefab.gameObject).GetComponent<ParticleSystem>();
		}
		_hitFx.transform.position = transform.position;
		_hitFx.gameObject.SetActive(true);
		_hitFx.time = 0f;
		_hitFx.Play();
	}
}
