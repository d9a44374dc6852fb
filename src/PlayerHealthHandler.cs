/*
 * Tracks the player's health on top of HealthHandler. Awake sizes maximum health, the absorb
 * shield, and the regeneration and melee-return fractions from GameData skill values. Every hit or
 * heal flows through getHit, which reflects part of melee damage, drains the shield before health,
 * and flashes the material and hit blood effect before passing the remaining amount to the base
 * class. Update applies timed regeneration as negative damage, shows the death blood and a delayed
 * puddle, drives the vignette and low-HP voice, and records the lowest health fraction reached.
 * reset clears the death effects so the object can be reused.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityStandardAssets.Characters.ThirdPerson;

public class PlayerHealthHandler : HealthHandler {
	public Image shieldFill;

	public int autoHealTickRate;

	public bool isBloodDeathEffectVisible;

	public float fatalDamage;

	public Collider bodyPosition;

	public ParticleSystem deathBloodEffect;
	
	public ParticleSystem deathBloodPuddle;

	public ParticleSystem hitBloodEffect;

	[HideInInspector]
	public Vector3 fatalDamageDirection;

	protected Material _material;

	private float _shieldPoints;

	private float _shieldMax;

	private float _healTimestamp;

	private bool _soundPlayed;

	private bool _setBloodOnce;

	private float _underAttackStamp;

	private float _passiveHealthRegenPercentage;

	private float _passiveDamageReturnPercentage;

	private Coroutine _showBloodPuddleCoroutine;

	private ThirdPersonCharacter _character;

	private VignetteCameraEffect _gameHitCameraEffect;

	private bool _showLowHPEffect = true;

	private SkinnedMeshRenderer _playerRenderer;

	private float _hitEffectIntensity = 0f;

	/// <summary>
	/// Calls base.Awake first and then overwrites maxHealth and _health, so the skill-based values
	/// replace whatever the base class set.
	/// </summary>
	protected override void Awake () {
		base.Awake();

		float baseValue = GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveIncreasedHealth.Id);

		float passivePercentage = 1f + GameData.Instance.playerHPBoost;

		// Example: a skill value of 100 with a playerHPBoost of 0.25 gives (int)(100 * 1.25) =
		// 125.
		maxHealth = (int)(baseValue * passivePercentage);
		_health = maxHealth;

		fatalDamage = maxHealth * 2;

		_healTimestamp = Time.time;

		// A shield exists only when the absorption skill has a level. Otherwise _shieldPoints
		// stays 0, and getHit never touches the shield bar.
		if(GameData.Instance.getSkillLevel(GameData.Instance.getSkills().PassiveDamageAbsorbtion.Id) > 0) {
			shieldFill.fillAmount = 1f;
			_shieldMax = GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveDamageAbsorbtion.Id);
			_shieldPoints = _shieldMax;
		} else {
			shieldFill.fillAmount = 0f;
		}
		_soundPlayed = false;
		// A stamp far in the past lets the first damaging hit play the under-attack voice at once.
		_underAttackStamp = -1000;

		_materialBlock = null;

		_character = GetComponent<ThirdPersonCharacter>();

		_gameHitCameraEffect = CameraMain.main.GetComponent<VignetteCameraEffect>();

		_hitEffectIntensity = 0f;

		_passiveHealthRegenPercentage = GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveHealthRegeneration.Id) / 100f;

		_passiveDamageReturnPercentage = GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveMeleeDamageReturn.Id) / 100f;
	}

	protected override void Start () {
		base.Start();
		_playerRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
		_material = _playerRenderer.GetComponentInChildren<Renderer>().material;
	}

	public override void reset() {
		base.reset();
		if(_showBloodPuddleCoroutine != null) {
			StopCoroutine(_showBloodPuddleCoroutine);
			_showBloodPuddleCoroutine = null;
		}
		// Clearing this lets the next death place a new blood puddle.
		_setBloodOnce = false;
		deathBloodEffect.gameObject.SetActive(false);
		deathBloodPuddle.gameObject.SetActive(false);
		hitBloodEffect.Stop();
		deathBloodEffect.Stop();
		deathBloodPuddle.Stop();
		if(_character) {
			_character.m_Animator.SetFloat("Hit", 0f);
		}
	}

	protected override void Update () {
		base.Update();
		
		// The timestamp advances on every tick, even when there is no regeneration skill. Example:
		// with maxHealth 200 and a 5% skill, getHit receives a damage of -10, which is a heal.
		if(Time.time - _healTimestamp > autoHealTickRate) {
			float passiveRegenValue = _passiveHealthRegenPercentage;
			
			_healTimestamp = Time.time;
			
			if(passiveRegenValue > 0f) {
				getHit(Vector3.zero, - maxHealth * passiveRegenValue, DamageType.TYPE_HEAL, null);
			}
		}
		
		if(isDead()) {
			healthBarRoot.SetActive(false);
			
			if (isBloodDeathEffectVisible) {
				deathBloodEffect.gameObject.SetActive (true);
				deathBloodEffect.transform.position = bodyPosition.transform.position;
				// While dead, the puddle coroutine is started from here. _setBloodOnce becomes
				// true only once the puddle has been positioned.
				if (! _setBloodOnce) {
					_showBloodPuddleCoroutine = StartCoroutine (ShowBloodPuddle ());
				}
			}
		}
		
		if (_showLowHPEffect) {
			// An explicit hit intensity overrides the health-based vignette. Example: at 25%
			// health the intensity is 0.8 - 0.25 = 0.55, and at 30% or more it is 0.
			float base01Health = _health / maxHealth;
			if (_hitEffectIntensity > 0f) {
				_gameHitCameraEffect.intensity = _hitEffectIntensity;
			} else {
				
				if (base01Health < .3f) {
					_gameHitCameraEffect.intensity = 0.8f - base01Health;
					
				} else {
					_gameHitCameraEffect.intensity = 0f;
				}
			}
	
			// The low-HP voice plays at most once per object, since nothing in this class clears
			// _soundPlayed.
			if (base01Health < .2f && !_soundPlayed) {
				AudioManager.Instance.playSound(SoundIds.SOUND_VOICE_LOW_HP);
				_soundPlayed = true;
			}
		}
		
		CheckLowestHP();
	}
	
	IEnumerator ShowBloodPuddle() {
		
		// Uses a real-time wait, so the puddle appears even with a changed time scale. The puddle
		// is then dropped to y = 0 under the body collider.
		yield return new WaitForSecondsRealtime (1.5f);
		
		deathBloodPuddle.time = 0f;
		deathBloodPuddle.gameObject.SetActive (true);
		
		if (!_setBloodOnce) {
			Vector3 newPositionOfBlood;
			//set a new position
			newPositionOfBlood.x = bodyPosition.transform.position.x;
			newPositionOfBlood.z = bodyPosition.transform.position.z;
			newPositionOfBlood.y = 0f;
			
			deathBloodPuddle.transform.position = newPositionOfBlood;
			_setBloodOnce = true;
		}
	}
	
	public void setHitEffectIntensity(float intensity) {
		_hitEffectIntensity = intensity;
	}

	public void disableLowHPEffect() {
		_showLowHPEffect = false;
	}

	public override void getHit(Vector3 force, float damage, DamageType type, GameObject attacker, bool isDamageFromGear = false) {

		// A disabled handler ignores both damage and heals.
		if(!enabled) {
			return;
		}
		
		fatalDamageDirection = force;

		// Only positive damage from a melee attacker is reflected, as default damage with this
		// player as the attacker. Example: 40 damage with a 25% return deals 10 back.
		if(attacker!=null && damage > 0f && _passiveDamageReturnPercentage > 0f) {
			AttackHandler attackHandler = attacker.GetComponent<AttackHandler>();

			if(attackHandler && attackHandler.getSpecs().isMeleeAttack) {
				attacker.GetComponent<HealthHandler>().getHit(Vector3.zero, damage * _passiveDamageReturnPercentage, DamageType.TYPE_DEFAULT, gameObject);
			}
		}
		
		// check energy shield
		if(_shieldPoints > 0 && damage > 0) {
			// Example: 30 shield points against 50 damage leave -20, so 20 damage passes through
			// and the bar empties. Against 10 damage, 20 points remain and nothing reaches health.
			_shieldPoints -= damage;
			
			if(_shieldPoints < 0) {
				damage = - _shieldPoints;
				_shieldPoints = 0;
			} else {
				damage = 0;
			}
			
			shieldFill.fillAmount = _shieldPoints / _shieldMax;
		}
		
		// set hit color if damage is taken
		if(_health > 0 && damage > 0) {
			_material.SetColor("_HitColor", Color.red);
			hitBloodEffect.Play ();
			_character.m_Animator.SetFloat("Hit", 1f);
		}

		// Started on every call, heals included, so the red tint and the Hit parameter reset 0.2
		// real seconds later.
		StartCoroutine(ClearHitColor());

		base.getHit(force, damage, type, attacker);
		
		// play under attack voice
		if(Time.time - _underAttackStamp > 10) {
			// Checked after the base hit, so the fraction reflects the new health. At 20% or below
			// the voice waits until the low-HP voice has played. It plays only for damage the
			// shield left, at most every 10 seconds.
			if(_health / maxHealth > .2f || _soundPlayed) {
				if(damage > 0) {
					AudioManager.Instance.playSound(SoundIds.SOUND_VOICE_UNDER_ATTACK);
					_underAttackStamp = Time.time;
				}
			}
		}
	}
	
	private void CheckLowestHP(){
		float lowestHP = GameData.Instance.getLowestHealthPercentage();
		float currHP = _health / maxHealth;

		// Only lowers the stored value, so GameData keeps the lowest fraction seen.
		if(currHP < lowestHP) {
			GameData.Instance.setLowestHealthPercentage(currHP);
		}	
	}

	private IEnumerator ClearHitColor() {
		
		yield return new WaitForSecondsRealtime(.2f);
		
		_character.m_Animator.SetFloat("Hit", 0f);
		_material.SetColor("_HitColor", Color.white);

		hitBloodEffect.Stop ();
	}
}
