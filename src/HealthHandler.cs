using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Health of anything that can be hit: player, enemies, turrets, objective targets. Negative
/// damage heals. Reaching zero health runs the death callbacks once; kill() removes the object
/// (death effect, then deactivation) and with useGenericDeath the handler does that by itself at
/// the end of the frame in which the object died, after the object's AI has had its Update.
/// </summary>
public class HealthHandler : MonoBehaviour
{
	public HealthType type;
	public int maxHealth;

	[Tooltip("Optional. Must be a filled image")]
	public Image healthbar;
	public GameObject healthBarRoot;

	[Tooltip("Optional. Pushed by the force of the hits")]
	public Rigidbody affectedBody;

	[Tooltip("If true the object removes itself when it dies; otherwise kill() must be called")]
	public bool useGenericDeath;

	public PoolIds deathEffect = PoolIds.POOLED_UNNASSIGNED;
	public float deathEffectScale = 1f;

	/// <summary>
	/// Told about every damaging hit, with the attacker (may be null).
	/// </summary>
	[HideInInspector]
	public AttackedCallback attackedCallback;

	protected float _health;

	/// <summary>
	/// Tints the renderers for a moment on a hit. Subclasses that tint their own material set it to
	/// null.
	/// </summary>
	protected MaterialPropertyBlock _materialBlock;

	private int _initialHealth;
	private float _minHealth;
	private bool _godMode;
	private bool _deathHandled;
	private bool _killed;
	private float _totalDamage;
	private float _totalDamageFromGear;
	private List<SimpleCallback> _onDeathCallbacks = new List<SimpleCallback>();
	private Renderer[] _renderers;
	private Coroutine _hitColorRoutine;
	private bool _started;
	private bool _registered;

	protected virtual void Awake()
	{
		_initialHealth = maxHealth;
		_health = maxHealth;
		_materialBlock = new MaterialPropertyBlock();
	}

	protected virtual void Start()
	{
		_renderers = GetComponentsInChildren<Renderer>();
		_started = true;
		registerInLevel();
	}

	/// <summary>
	/// A pooled object that comes back after dying is alive again at full health.
	/// </summary>
	protected virtual void OnEnable()
	{
		if (_deathHandled || _killed)
		{
			_health = maxHealth;
			_deathHandled = false;
			_killed = false;
		}
		// Before Start the object's other handlers may not exist yet, so the first registration
		// waits for Start.
		if (_started)
		{
			registerInLevel();
		}
	}

	protected virtual void OnDestroy()
	{
		if (LevelInfo.Instance)
		{
			LevelInfo.Instance.remove(gameObject);
		}
	}

	private void registerInLevel()
	{
		// LevelInfo is how targets, area damage and allies find this object. It may start after
		// this object, so Update tries again until it is there.
		if (LevelInfo.Instance)
		{
			if (LevelInfo.Instance.indexOfObject(gameObject) == -1)
			{
				LevelInfo.Instance.register(gameObject);
			}
			_registered = true;
		}
	}

	protected virtual void Update()
	{
		if (!_registered)
		{
			registerInLevel();
		}

		if (healthbar)
		{
			healthbar.fillAmount = getHealthPercentage();
		}
	}

	protected virtual void LateUpdate()
	{
		if (useGenericDeath && isDead() && !_killed)
		{
			kill();
		}
	}

	public virtual void reset()
	{
		_health = maxHealth;
		_minHealth = 0f;
		_deathHandled = false;
		_killed = false;
		_totalDamage = 0f;
		_totalDamageFromGear = 0f;
	}

	/// <summary>
	/// Negative damage heals, up to maxHealth. God mode and the minimum health only hold back
	/// damage. The attacker is told when its hit kills (AttackHandler.enemyKilled).
	/// </summary>
	public virtual void getHit(Vector3 force, float damage, DamageType type, GameObject attacker = null, bool isDamageFromGear = false)
	{
		if (!enabled || isDead())
		{
			return;
		}

		if (damage > 0f && _godMode)
		{
			damage = 0f;
		}

		float healthBefore = _health;
		_health = Mathf.Min(_health - damage, maxHealth);
		if (damage > 0f && _health < _minHealth)
		{
			_health = Mathf.Min(_minHealth, healthBefore);
		}

		float dealt = healthBefore - _health;
		if (dealt > 0f)
		{
			_totalDamage += dealt;
			if (isDamageFromGear)
			{
				_totalDamageFromGear += dealt;
			}

			if (affectedBody)
			{
				affectedBody.AddForce(force);
			}
			if (_materialBlock != null)
			{
				if (_hitColorRoutine != null)
				{
					StopCoroutine(_hitColorRoutine);
				}
				_hitColorRoutine = StartCoroutine(showHitColor());
			}
		}

		if (damage > 0f && attackedCallback != null)
		{
			attackedCallback(attacker);
		}

		if (isDead())
		{
			if (attacker)
			{
				AttackHandler attackHandler = attacker.GetComponent<AttackHandler>();
				if (attackHandler)
				{
					attackHandler.enemyKilled();
				}
			}
			handleDeath();
		}
	}

	private IEnumerator showHitColor()
	{
		setHitColor(Color.red);
		yield return new WaitForSeconds(0.1f);
		setHitColor(Color.white);
		_hitColorRoutine = null;
	}

	private void setHitColor(Color color)
	{
		if (_renderers == null)
		{
			return;
		}
		_materialBlock.SetColor("_HitColor", color);
		for (int i = 0; i < _renderers.Length; i++)
		{
			if (_renderers[i])
			{
				_renderers[i].SetPropertyBlock(_materialBlock);
			}
		}
	}

	private void handleDeath()
	{
		if (_deathHandled)
		{
			return;
		}
		_deathHandled = true;

		// Each callback is called once, for this death: its owner registers again for a later life
		// (a pooled enemy's spawner on every spawn, a horde turret on every state change). Taken
		// before the calls, so those made while they run are kept.
		List<SimpleCallback> callbacks = new List<SimpleCallback>(_onDeathCallbacks);
		_onDeathCallbacks.Clear();
		for (int i = 0; i < callbacks.Count; i++)
		{
			callbacks[i]();
		}
	}

	/// <summary>
	/// Dies at once if still alive, shows the death effect and removes the object. Only the first
	/// call per life does anything.
	/// </summary>
	public virtual void kill()
	{
		if (_killed)
		{
			return;
		}
		_killed = true;

		_health = 0f;
		handleDeath();

		if (deathEffect != PoolIds.POOLED_UNNASSIGNED)
		{
			PoolSpecs specs = ListConfig<PoolSpecs, PoolIds>.getSpecs(deathEffect);
			if (specs != null && !ListConfig<PoolSpecs, PoolIds>.PoolExists(specs))
			{
				specs.poolSize = specs.initialPoolSize;
				ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(specs);
			}
			GameObject effect = ListConfig<PoolSpecs, PoolIds>.getFromPool(deathEffect);
			if (effect)
			{
				effect.transform.position = transform.position;
				effect.transform.localScale = Vector3.one * deathEffectScale;
			}
		}

		if (healthBarRoot)
		{
			healthBarRoot.SetActive(false);
		}

		gameObject.SetActive(false);
	}

	public bool isDead()
	{
		return _health <= 0f;
	}

	public float getHealth()
	{
		return _health;
	}

	/// <summary>
	/// Sets the health directly (between 0 and maxHealth); 0 kills.
	/// </summary>
	public void setHealth(float health)
	{
		_health = Mathf.Clamp(health, 0f, maxHealth);
		if (isDead())
		{
			handleDeath();
		}
		else
		{
			_deathHandled = false;
			_killed = false;
		}
	}

	public float getHealthPercentage()
	{
		if (maxHealth <= 0)
		{
			return 0f;
		}
		return _health / maxHealth;
	}

	public int getMaxHealth()
	{
		return maxHealth;
	}

	/// <summary>
	/// The maxHealth the object started with, before any boss, elite or difficulty scaling.
	/// </summary>
	public int getInitialHealth()
	{
		return _initialHealth;
	}

	/// <summary>
	/// Sets a new maximum and fills the health up to it.
	/// </summary>
	public void setMaxHealth(int health)
	{
		maxHealth = health;
		_health = maxHealth;
	}

	/// <summary>
	/// Multiplies the maximum by the modifier (1.5 gives half again) and keeps the health share.
	/// </summary>
	public void increaseMaxHealth(float modifier)
	{
		float percentage = getHealthPercentage();
		maxHealth = (int)(maxHealth * modifier);
		_health = maxHealth * percentage;
	}

	/// <summary>
	/// Damage cannot take the health below this value; kill() and setHealth still can.
	/// </summary>
	public void setMinHealth(float health)
	{
		_minHealth = health;
	}

	public void setGodMode(bool enabled)
	{
		_godMode = enabled;
	}

	public bool getGodMode()
	{
		return _godMode;
	}

	public void addOnDeathCallback(SimpleCallback callback)
	{
		_onDeathCallbacks.Add(callback);
	}

	public void removeOnDeathCallback(SimpleCallback callback)
	{
		_onDeathCallbacks.Remove(callback);
	}

	/// <summary>
	/// All damage taken since the start (or the last reset); heals do not count.
	/// </summary>
	public float getTotalDamage()
	{
		return _totalDamage;
	}

	/// <summary>
	/// The part of getTotalDamage dealt by gear (skills), as marked by the hits.
	/// </summary>
	public float getTotalDamageFromGear()
	{
		return _totalDamageFromGear;
	}
}
