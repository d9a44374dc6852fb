/*
 * Keeps timed status effects on an object. Each StatusEffect holds its expiry time, its damage per
 * second and its visual. StatusEffectHandler creates the visuals, starts effects by id and deals
 * their damage each frame. When an effect expires, it hides the visual and turns back on the
 * components that stun or stagger turned off.
 */
using UnityEngine;

[System.Serializable]
public class StatusEffect
{
	public StatusEffectIds id;
	public GameObject effectPrefab;
	public DamageType damageType;

	[Tooltip("Reduces dps and duration")]
	[Range(0, 1)]
	public float resistance;

	public Vector3 offset;

	private float _timestamp;
	private float _dps;

	[HideInInspector]
	public GameObject effect;
	[HideInInspector]
	public bool shouldFinish;

	/// <summary>
	/// Active until the stored expiry time; end sets that time to 0.
	/// </summary>
	public bool isActive()
	{
		return Time.time < _timestamp;
	}
	public void start(float duration, float dps)
	{
		// A new dps replaces the old one only if the effect was inactive or the new dps is higher.
		if (!isActive() || dps > _dps)
		{
			_dps = dps;
		}
		// Resistance shortens the duration, e.g. 4s at 0.25 resistance lasts 3s. The expiry is
		// only ever extended, never cut short.
		if (_timestamp < Time.time + duration * (1 - resistance))
		{
			_timestamp = Time.time + duration * (1 - resistance);
		}
		// Marks that Update must run the end-of-effect handling once this expires.
		shouldFinish = true;
	}

	public void end()
	{
		_timestamp = 0;
		_dps = -1;
	}

	public float getTotalDps()
	{
		// Resistance also scales damage, e.g. 10 dps at 0.25 resistance gives 7.5.
		return _dps * (1 - resistance);
	}
}

public class StatusEffectHandler : MonoBehaviour, IResetable
{
	public StatusEffect[] effects;

	AttackHandler attackHandler;
	MovementHandler movementHandler;
	HealthHandler healthHandler;
	AIHandler aiHandler;

	GameObject _attacker;

	void Start()
	{
		attackHandler = GetComponent<AttackHandler>();
		movementHandler = GetComponent<MovementHandler>();
		aiHandler = GetComponent<AIHandler>();
		healthHandler = GetComponent<HealthHandler>();
	}

	void Awake()
	{
		foreach(StatusEffect effect in effects)
		{
			if (effect.effectPrefab)
			{
				// Awake runs before Start, so the visuals exist and are hidden before any effect
				// can be applied; each one is placed at its offset under this object.
				effect.effect = Instantiate(effect.effectPrefab, Vector3.zero, Quaternion.LookRotation(Vector3.up));
				effect.effect.transform.SetParent(transform, false);
				effect.effect.transform.localPosition = effect.offset;
				effect.effect.SetActive(false);
			}
		}
	}

	public StatusEffect getEffect(StatusEffectIds id)
	{
		foreach(StatusEffect effect in effects)
		{
			if (effect.id == id)
			{
				return effect;
			}
		}
		return null;
	}

	public void applyStatusEffect(StatusEffectIds id, float duration, float dps, GameObject attacker = null)
	{
		// The last attacker is credited for damage from all effects.
		_attacker = attacker;
		StatusEffect effect = getEffect(id);
		if (effect == null)
		{
			// Ids with no configured effect are ignored.
			return;
		}

		if (effect.effect)
		{
			effect.effect.SetActive(true);
		}

		effect.start(duration, dps);

		switch (effect.id)
		{
		case StatusEffectIds.STATUS_STUNNED:
		case StatusEffectIds.STATUS_STAGGERED:
			if (attackHandler)
			{
				// Stun and stagger switch off attacking, including running attack coroutines, and
				// switch off movement and AI until effectEnded.
				attackHandler.enabled = false;
				attackHandler.StopAllCoroutines();
			}
			if (movementHandler) 
			{
				movementHandler.enabled = false;
			}
			if (aiHandler) 
			{
				aiHandler.stopAnimation();
				aiHandler.enabled = false;
			}
			break;
		}
	}

	public bool isEffectActive(StatusEffectIds id)
	{
		StatusEffect effect = getEffect(id);
		if (effect == null)
		{
			return false;
		}

		return effect.isActive();
	}

	public bool hasActiveEffect()
	{
		foreach(StatusEffect effect in effects)
		{
			if ( effect.isActive())
			{
				return true;
			}
		}
		return false;
	}

	public void effectEnded(StatusEffectIds effect)
	{
		switch (effect)
		{
		case StatusEffectIds.STATUS_STUNNED:
		case StatusEffectIds.STATUS_STAGGERED:
			if (attackHandler)
			{
				attackHandler.enabled = true;
			}
			if (movementHandler) 
			{
				movementHandler.enabled = true;
			}
			if (aiHandler) 
			{
				aiHandler.enabled = true;
			}
			break;
		}
	}

	void Update()
	{
		foreach(StatusEffect effect in effects)
		{
			// A dead object ends every effect, so no more damage is dealt and each effect finishes
			// on this pass.
			if (healthHandler && healthHandler.isDead())
			{
				effect.end();
			}

			if (effect.isActive())
			{
				float dps = effect.getTotalDps();
				if (healthHandler && dps > 0)
				{
					// Damage is applied per frame, e.g. 7.5 dps over a 0.02s frame deals 0.15.
					healthHandler.getHit(Vector3.zero, dps * Time.deltaTime, effect.damageType, _attacker, false);
				}
			}
			else if (effect.shouldFinish)
			{
				effect.shouldFinish = false;
				if (effect.effect)
				{
					effect.effect.SetActive(false);
				}
				effectEnded(effect.id);
			}
		}
	}

	public void reset()
	{
		foreach(StatusEffect effect in effects)
		{
			effect.end();
			effect.shouldFinish = false;
			if (effect.effect)
			{
				effect.effect.SetActive(false);
			}
			// Components are re-enabled even for effects that were not active.
			effectEnded(effect.id);
		}
	}
}
