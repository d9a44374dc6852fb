/*
 * Runs a ranged weapon on top of AttackHandler: it equips weapon specs, takes projectiles from a
 * shared pool, places and aims them, and tracks either a clip with a timed reload or an overheat
 * handler. After the contact delay, delayedAttack either starts a reload or calls createBullet.
 * createBullet picks a spawn point and then, for each bullet, initialises a BulletHandler, picks
 * its target and spends ammo or adds heat. Update moves reload progress forward and drives the
 * reload and targeting indicators. The attack target, the point target (_attackTargetPosition),
 * ammo and reload stamps are shared by these paths.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShootingHandler : AttackHandler
{
	[Tooltip("Optional spawn position for the bullets. By default bullets will be fired in front of the object this script is assiged to.")]
	public Transform bulletSpawn;
	
	[Tooltip("Optional spawn position for the bullets for short distanse. By default bullets will be fired in front of the object this script is assiged to.")]
	public Transform bulletSpawnShort;
	
	[Tooltip("For multiple bullet spawns, changed with every shot.")]
	public Transform[] bulletSpawns;

	public Transform FlamethrowerViewfinder;

	/// <summary>
	/// Any value of zero or less turns auto-reload off, because Update only reloads when this is
	/// above zero.
	/// </summary>
	[Tooltip("If clip < 50% and time since last attack is longer than this, reload")]
	public float autoReloadAfterSeconds = -1f;
	
	[Tooltip("Optional. Must be filled image")]
	public Image reloadIndicator;
	public GameObject reloadIndicatorBase;
	
	[Tooltip("Optional. An indicator to show under the target enemy")]
	public GameObject targetingIndicatorPrefab;
	
	[Tooltip("Shoot in the direction our barrel is pointing instead of setting our target as bullet target")]
	public bool shootForward;
	
	[Tooltip("If true weapon use overheat system instead clip and reload")]
	public bool isOverheatSystemAvaible;

	public bool isDamageFromGear;

	protected OverheatHandler _overheatHandler;

	bool _isWeaponWithMuzzleFlash;
	GameObject _weaponMuzzleFlash;
	public string _weaponMuzzleFlashPath;
	public float _weaponMuzzleFlashTime;

	private bool _isReloading;
	private int _ammo;
	
	private float _bulletForce;
	private float _reloadStamp;

	protected AnimationCurve _spreadOfFire;

	protected float _reloadTime;

	/// <summary>
	/// Index of the next entry in bulletSpawns; each volley moves it on by one.
	/// </summary>
	int _bulletSpawnIndex;

	private int _nrOfBullets;
	
	GameObject _targetingIndicator;
	Collider _targetCollider;

	GameObject _previousTarget;

	/// <summary>
	/// Point to shoot at when there is no object target; Vector3.zero means unset, so createBullet
	/// treats a point exactly at the origin as no point.
	/// </summary>
	protected Vector3 _attackTargetPosition;
	
	/// <summary>
	/// Makes sure each handler adds its weapon's projectiles to the pool only once.
	/// </summary>
	bool isWeaponPoolCreated;

	protected override void Start()
	{
        // The overheat handler is looked up before equipWeapon runs, because equipWeapon only
        // initialises it if it was found.
        if (isOverheatSystemAvaible)
        {
			_overheatHandler = GetComponent<OverheatHandler>();
        }
		base.Start();
		equipWeapon(ListConfig<WeaponSpecs, WeaponIds>.getSpecs(weaponId));
		if (_specs.isMeleeAttack)
		{
			Debug.LogError("Assigned a melee attack for a ranged attack handler!");
		}
		if (targetingIndicatorPrefab)
		{
			_targetingIndicator = Instantiate(targetingIndicatorPrefab);
			_targetingIndicator.SetActive(false);
		}
		
		_bulletSpawnIndex = 0;
	}

	public override void reset()
	{
		base.reset();
		
		// Skips copying weapon values when no specs are equipped yet.
		if (_specs != null)
		{
			_ammo = _specs.clipSize;
			_bulletForce = _specs.bulletForce;
			_nrOfBullets = _specs.nrOfBullets;
			_spreadOfFire = _specs.spreadOfFire;
			_isWeaponWithMuzzleFlash = _specs.isWeaponWithMuzzleFlash;
			_weaponMuzzleFlashPath = _specs.muzzleFlashPath;
			_weaponMuzzleFlashTime = _specs.muzzleFlashTime;
		}

		
		if (reloadIndicator)
		{
			reloadIndicator.fillAmount = 1f;
		}
		_reloadStamp = -1f;
		_isReloading = false;
	}

	void setTargetingIndicator(GameObject target, Collider targetCollider)
	{
		float scale = 0.2f;
		_targetingIndicator.SetActive(true);
		Vector3 pos = target.transform.position;
		
		if (targetCollider)
		{
			// Puts the indicator at the bottom centre of the collider bounds; scale is the smaller
			// of width and height divided by 7.5, e.g. a 1.5 by 3 collider gives 0.2, the same as
			// the default.
			pos = targetCollider.bounds.center + Vector3.down * targetCollider.bounds.extents.y;
			scale = Mathf.Min(targetCollider.bounds.size.x, targetCollider.bounds.size.y) / 7.5f;
		}
		
		_targetingIndicator.transform.position = pos;
		
		// A new target makes the indicator pop in at twice its size and shrink over 0.5s; the same
		// target only gets its position moved.
		if (_previousTarget != target)
		{
			_previousTarget = target;
			
			_targetingIndicator.transform.localScale = Vector3.one * scale  * 2f;
			iTween.ScaleTo(_targetingIndicator, Vector3.one * scale, 0.5f);
		}
	}

	protected override void Update()
	{
		base.Update();
		
		if (_isReloading)
		{
			if (reloadIndicator)
			{
				// Fills from 0 to 1 during the reload, e.g. 1s into a 2s reload shows 0.5.
				reloadIndicator.fillAmount = Mathf.Clamp((Time.time - _reloadStamp) / _reloadTime, 0f, 1f);
			}
			if (Time.time - _reloadStamp > _reloadTime)
			{
				weaponReloaded();
			}
		}
		else if (reloadIndicator)
		{
			// When not reloading, the fill shows the fraction of the clip that is left.
			reloadIndicator.fillAmount = Mathf.Clamp(_ammo / (float) _specs.clipSize, 0f, 1f);
		}

		// The indicator follows an explicit target. If there is none, it previews the closest
		// target in stick-and-button controls while not firing. Otherwise it is hidden.
		if (_targetingIndicator)
		{
			if (_attackTarget != null)
			{
				setTargetingIndicator(_attackTarget, _targetCollider);
			}
			else if (GameData.Instance.getControlsType() == ControlsType.CONTROLS_STICK_ATTACK_BUTTON && isTargetingAllowed() && !isFiring())
			{
				GameObject gObject = getClosestTarget();
				if (gObject)
				{
					setTargetingIndicator(gObject, gObject.GetComponent<Collider>());
				}
				else
				{
					_targetingIndicator.SetActive(false);
				}
			}
			else
			{
				// Forgets a previous target that has gone inactive, so a reused object gets the
				// pop-in animation again.
				if (_previousTarget && !_previousTarget.activeSelf)
				{
					_previousTarget = null;
				}
				_targetingIndicator.SetActive(false);
			}
		}
		
		// clipSize / 2 is integer division: with a clip of 7 the threshold is 3, so a reload
		// starts at 2 rounds or fewer.
		if (!_isReloading && autoReloadAfterSeconds > 0 && Time.time - _attackStamp > autoReloadAfterSeconds && _ammo < _specs.clipSize / 2)
		{
			startReload();
		}
	}
	
	public override void setTarget(GameObject target)
	{
		// Clears the point target so an object target wins; passing null also hides the indicator.
		_attackTargetPosition = Vector3.zero;
		base.setTarget(target);
		if (target != null)
		{
			_targetCollider = target.GetComponent<Collider>();
		}
		else
		{
			_targetCollider = null;
			
			if (_targetingIndicator != null)
			{
				_targetingIndicator.SetActive(false);
			}
		}
	}

	public void setTarget(Vector3 target)
	{
		// The object target is cleared first because setTarget(null) resets _attackTargetPosition;
		// only then is the point stored.
		setTarget(null);
		_attackTargetPosition = target;
	}
	
	protected override void playAttackSound()
	{
		if (!_isReloading)
		{
			base.playAttackSound();
		}
	}

	public override void equipWeapon(WeaponSpecs specs)
	{
		base.equipWeapon(specs);

		if (!isWeaponPoolCreated)
		{

			// Non-player objects create the pool on their first equip. The player does so only
			// when the equipped specs match PlayerShootingHandler's active weapon.
			if (gameObject.tag != "Player" ||
			(gameObject.tag == "Player" && specs.id == GetComponent<PlayerShootingHandler>().getActiveWeapon().id))
			{
				specs.poolSize = specs.initialPoolSize;
				ListConfig<WeaponSpecs, WeaponIds>.AddNewElementsToPool(specs);
				isWeaponPoolCreated = true;
			}
		}

		_isReloading = false;

		if (reloadIndicatorBase && !isOverheatSystemAvaible)
		{
			reloadIndicatorBase.SetActive(true);
		}

		_bulletForce = specs.bulletForce;
		_spreadOfFire = specs.spreadOfFire;
		_nrOfBullets = _specs.nrOfBullets;

		_ammo = specs.clipSize;

		_isWeaponWithMuzzleFlash = _specs.isWeaponWithMuzzleFlash;
		if (_isWeaponWithMuzzleFlash)
		{
			_weaponMuzzleFlashPath = _specs.muzzleFlashPath;
			_weaponMuzzleFlashTime = _specs.muzzleFlashTime;
			// The flash is made a child of bulletSpawn, and its local position and rotation are
			// zeroed so it sits exactly on the spawn.
			_weaponMuzzleFlash = Instantiate(Resources.Load(_weaponMuzzleFlashPath), new Vector3(0.0f, 0.0f, 0.0f), Quaternion.Euler(Vector3.zero), bulletSpawn) as GameObject;
			_weaponMuzzleFlash.transform.localPosition = Vector3.zero;
			_weaponMuzzleFlash.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		if (_overheatHandler && isOverheatSystemAvaible)
		{
			_overheatHandler.Initialization(specs);
		}
	}
	
	public override bool isReloading()
	{
		return _isReloading;
	}

	public virtual float getReloadTime()
	{
		return _specs.reloadTime;
	}
	
	void weaponReloaded()
	{
		_isReloading = false;
		_ammo = _specs.clipSize;
		// Moves the last-attack stamp one fire interval back, so the gap since the last attack
		// already equals the fire interval when the reload ends.
		_attackStamp = Time.time - _specs.firerate;
		if (reloadIndicatorBase && !isOverheatSystemAvaible)
		{
			reloadIndicatorBase.SetActive(true);
		}
	}

	public override bool isAttacking()
	{
		// Reports not attacking while reloading or while the overheat handler is cooling.
		if (_isReloading || (isOverheatSystemAvaible && _overheatHandler.IsCooling))
		{
			return false;
		}
		return base.isAttacking();
	}

	public virtual void startReload(bool instantReload = false)
	{
		// Any rounds left in the clip are thrown away.
		_ammo = 0;
		_isReloading = true;
		_reloadTime = getReloadTime();
		// An instant reload moves the stamp back by the full reload time, so the next Update finds
		// the reload done and calls weaponReloaded.
		_reloadStamp = instantReload ? Time.time - _reloadTime : Time.time;
		if (reloadIndicatorBase && !isOverheatSystemAvaible)
		{
			reloadIndicatorBase.SetActive(true);
		}
	}

	protected virtual float getDamageModifier()
	{
		return dmgModifier * damageLiveEventModifier;
	}

	protected virtual void createBullet()
	{
		findBulletSpawnPosition();

		// Measured once per volley; it is -1 when there is no object target.
		float diestance = getDistanceToTarget();

		for (int i = 0; i < _nrOfBullets; i++)
		{
			GameObject projectile = ListConfig<WeaponSpecs, WeaponIds>.getFromPool(_specs.id);
			
			projectile.SetActive(true);
			setSpawnPositionToBullet(diestance, projectile);
			
			float damage = getDamage();
			DamageType damageType = _specs.damageType;
			
			damage *= getDamageModifier();
			
			BulletHandler bh = SpawnedEnemyHandlerBullet(damage, _bulletForce, projectile, damageType);
			
			// Only friendly bullets that move in a straight line get a maximum range, taken from
			// the weapon's range.
			if (bh.type == HealthType.TYPE_FRIENDLY &&
				bh.MovementHandler is LinearMovementHandler)
			{
				bh.MaxRange = _specs.range;
			}

			bh.isDamageFromGear = isDamageFromGear;

			// Aims along the barrel at a point as far away as the target's centre and at the same
			// height as that centre, instead of at the target itself.
			if (shootForward && _targetCollider)
			{
				Vector3 distancePoint = rotatedTransform.position + rotatedTransform.forward * (_targetCollider.bounds.center - rotatedTransform.position).magnitude;
				distancePoint.y = _targetCollider.bounds.center.y;
				bh.setTarget(distancePoint);
			}
			else if (_attackTargetPosition != Vector3.zero)
			{
				Vector3 targetPosition = _attackTargetPosition;
				// A multi-bullet volley fans out around the facing direction. For the player
				// shotgun, a random factor from 0.5 to 1.5 widens or narrows the fan.
				if (_nrOfBullets > 1)
				{
					float randomSpread = _specs.id.Equals(WeaponIds.WEAPON_PLAYER_SHOTGUN)? Random.Range(0.5f, 1.5f) : 1;

					Vector3 bulletDirection = getRotatedVectorWithSpread(i, _nrOfBullets, randomSpread);

					// bulletDirection points 10 units backwards after rotation, so subtracting it
					// gives a point 10 units ahead along the rotated direction; its height is then
					// set to the target's height.
					targetPosition = transform.position - bulletDirection;
					targetPosition.y = _attackTargetPosition.y;
				}
				else if (_specs.id.Equals(WeaponIds.WEAPON_PLAYER_MACHINE_GUN))
				{
					// A single machine-gun bullet is turned by the spread-curve value times a
					// random factor between -1 and 1.
					float randomSpread = Random.Range(-1f, 1f);

					Vector3 bulletDirection = getRotatedVectorWithSpread(i, _nrOfBullets, randomSpread);

					targetPosition = transform.position - bulletDirection;
					targetPosition.y = _attackTargetPosition.y;
				}

				bh.setTarget(targetPosition);
			}
			else
			{
				// Shooters whose name contains "Player" hand aiming to SetTargetForPlayerShoot;
				// all other shooters aim at the object target.
				if (!name.Contains("Player"))
				{
					bh.setTarget(_attackTarget);
				}
				else
				{
					SetTargetForPlayerShoot(bh, i, _nrOfBullets);
				}
			}

			// Each bullet costs one round, so a 6-pellet volley uses 6 rounds; in overheat mode
			// each bullet adds heat instead.
			if (!isOverheatSystemAvaible)
            {
				_ammo--;
            }
			else
            {
				checkOverheat();
            }

			if (attackCallback != null)
			{
				attackCallback();
			}
		}

        if (_isWeaponWithMuzzleFlash && _weaponMuzzleFlash != null && _weaponMuzzleFlashTime > 0)
        {
            turnOnMuzzleFlashShootEffect();
        }
	}

	protected Vector3 getRotatedVectorWithSpread(int nrOfBullet, int _nrOfBullets,float randomSpread = 1f)
	{
		float rotation = 0.0f;

		// The spread curve is read at the current attack duration, clamped to its last key, so
		// spread grows while the trigger is held and then stays at the last key's value. An empty
		// curve gives zero rotation.
		if (_spreadOfFire.length > 0)
		{
			float spreadOfFireTime = Mathf.Clamp(currentAttackDuration, 0.0f, _spreadOfFire.keys[_spreadOfFire.length - 1].time);
			if (_nrOfBullets > 1)
            {
				// Centres the fan: with 3 bullets, a spread of 10 and a factor of 1, the angles
				// are -10, 0 and 10 degrees.
				rotation = randomSpread * nrOfBullet * _spreadOfFire.Evaluate(spreadOfFireTime) - (_nrOfBullets - 1) * _spreadOfFire.Evaluate(spreadOfFireTime) * 0.5f;
            }
			else
            {
				rotation = _spreadOfFire.Evaluate(spreadOfFireTime) * randomSpread;
            }
		}

		// Returns the backward facing direction scaled to 10 units and turned about the Y axis by
		// the computed angle.
		Vector3 bulletDirection = Quaternion.Euler(0, rotation, 0) * (transform.position - (transform.position + transform.forward * 10.0f));

		return bulletDirection;
	}

	private void checkOverheat()
    {
		_overheatHandler.SetNewWeaponTemperature();
		
		if (_overheatHandler.CoolingIndicator)
        {
			// The fill shows current temperature divided by the overheat temperature, kept between
			// 0 and 1.
			_overheatHandler.CoolingIndicator.fillAmount = Mathf.Clamp(_overheatHandler.WeaponTemperature / _overheatHandler.OverheatWeaponTemperature, 0f, 1f);
		}

		if (_overheatHandler.WeaponTemperature >= _overheatHandler.OverheatWeaponTemperature)
		{
			_overheatHandler.IsOverheat = true;
		}
	}

	private void findBulletSpawnPosition()
	{
		// Cycles through the spawns in turn, e.g. with three spawns: 0, 1, 2, 0. This overwrites
		// bulletSpawn; an empty array leaves bulletSpawn as it is.
		if (bulletSpawns.Length > 0)
		{
			bulletSpawn = bulletSpawns[_bulletSpawnIndex];
			
			if (_isWeaponWithMuzzleFlash)
			{
				_weaponMuzzleFlash.transform.position = bulletSpawn.position;
			}
			
			_bulletSpawnIndex++;
			
			if (_bulletSpawnIndex > (bulletSpawns.Length - 1))
			{
				_bulletSpawnIndex = 0;
			}
		}
	}

	private float getDistanceToTarget()
	{
		float diestance;

		if (_attackTarget)
		{
			// Distance to the centre of the target's collider bounds.
			diestance = Vector3.Distance(transform.position, _attackTarget.GetComponent<Collider>().bounds.center);
		}
		else
		{
			diestance = -1;
		}

		return diestance;
	}

	private void setSpawnPositionToBullet(float diestance, GameObject bullet)
	{
		if (_specs.id != WeaponIds.WEAPON_PLAYER_FLAMER)
		{
			// At 3 units or more, or with no short spawn, the main spawn is used, or one unit
			// ahead if there is none. A distance of -1 (no object target) counts as short, so
			// point-targeted shots use the short spawn when it is assigned.
			if (diestance >= 3 || bulletSpawnShort == null)
			{
				bullet.transform.position =bulletSpawn == null ? transform.position + transform.forward : bulletSpawn.position;
			}
			else
			{
				bullet.transform.position = bulletSpawnShort == null ? transform.position + transform.forward : bulletSpawnShort.position;
			}
		}
		else
		{
			// The player flamer spawns one unit behind bulletSpawn.
			bullet.transform.position = bulletSpawn.position - transform.forward;
		}

		bullet.transform.localRotation = Quaternion.Euler(Vector3.zero);
	}

	protected virtual BulletHandler SpawnedEnemyHandlerBullet(float dmg, float bulletForce, GameObject bullet , DamageType type)
	{
		BulletHandler bh = bullet.GetComponent<BulletHandler>();
		// Passes this handler to the bullet along with speed, force, damage and type.
		bh.init(_specs.projectileSpeed, bulletForce, dmg, type, this);

		return bh;
	}

	/// <summary>
	/// Empty hook; here, player-named shooters with only an object target give their bullets no
	/// target.
	/// </summary>
	protected virtual void SetTargetForPlayerShoot(BulletHandler bh, int nrOfBullet, int _nrOfBullets)
	{

	}

	 void turnOnMuzzleFlashShootEffect()
	{
		_weaponMuzzleFlash.SetActive(true);
		// Shows the flash, and the coroutine hides it after the weapon's flash time.
		StartCoroutine(hideMuzzleFlash());
	}


	IEnumerator hideMuzzleFlash()
	{
		yield return new WaitForSeconds(_weaponMuzzleFlashTime);
		_weaponMuzzleFlash.SetActive(false);
	}

	override public IEnumerator delayedAttack()
	{
		yield return new WaitForSeconds(_contactDelay);

		if (!isOverheatSystemAvaible)
		{
			// A clip size of 0 never triggers a reload, so such a weapon fires without limit; an
			// empty clip starts a reload only if one is not already running.
			if (_ammo <= 0 && _specs.clipSize > 0)
			{
				if (!_isReloading)
				{
					startReload();
				}
			}
			else
			{
				if (_attackTarget == null)
				{
					// With no object target, the shot aims at a point straight ahead at the
					// weapon's range.
					Vector3 targetPosition = transform.position + transform.forward * getRange();
					setTarget(targetPosition);
				}

				createBullet();

				if (!_isAttackStarted)
				{
					attackStarted();
				}
			}
		}
		else
        {
			// In overheat mode ammo is ignored, and shots are blocked only while overheated.
			if (!_overheatHandler.IsOverheat)
            {
				if (_attackTarget == null)
				{
					Vector3 targetPosition = transform.position + transform.forward * getRange();
					setTarget(targetPosition);
				}

				createBullet();

				if (!_isAttackStarted)
				{
					attackStarted();
				}
			}
		}
	}
}
