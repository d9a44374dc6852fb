/*
 * Drives player weapon behaviour on top of ShootingHandler. It equips the GameData weapon with
 * skill upgrades, gates attacking on the control scheme and external flags, and picks and
 * throttles the attack sound for each weapon. Update pairs firing with OverheatHandler: while
 * firing it records the fire time, and after CoolingPause seconds idle it ends the attack and
 * starts cooling. Overheating ends the attack and shows a message. Kills heal the player through
 * HealthHandler.getHit with a negative amount, and damage is scaled by low health, a console
 * override and a live-event bonus.
 */
using UnityEngine;

[RequireComponent(typeof(OverheatHandler))]
public class PlayerShootingHandler : ShootingHandler {
	private HealthHandler _healthHandler;

	private PlayerController _playerController;
	
	private bool _autoAttack = false;
	
	private WeaponSpecs _activeWeapon;

	private bool _allowAttack = true;
	
	/// <summary>
	/// True for the flamethrower and tesla sounds, which are stopped or swapped when firing ends or
	/// the weapon overheats.
	/// </summary>
	private bool isLongSound;

	private bool isWeaponSpawned;

	private float passiveLifeLeechValue;
	private float passiveLowHealthDamageIncreaseValue;

	private float soundPlayTimeStamp;

	private float fireTimeStamp;

	private float _liveEventDamageModifier = 1;

	public Animator weaponAnimator;

	public AttackButton attackButton;
	
	public float lowHealthLimit;
	
	public float stackDecayTime;

	public int stackFirerateMaxStacks;

	/// <summary>
	/// Reads the active weapon here so that Start can equip it after the base setup.
	/// </summary>
	private void Awake () {
		base.Awake();
		_activeWeapon = GameData.Instance.getActiveWeapon();
	}

	protected override void Start () {
		base.Start();
		
		_healthHandler = GetComponent<HealthHandler>();
		
		_playerController = GetComponent<PlayerController>();

		equipWeapon(_activeWeapon);

		passiveLifeLeechValue = GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveLifeLeech.Id) / 100f;
		passiveLowHealthDamageIncreaseValue = GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveLowHealthDamageIncrease.Id) / 100f;
		// Read once for the weapon active at Start; setActiveWeapon does not refresh it.
		_liveEventDamageModifier = LiveEventsController.getLiveEventWeaponDamageBonus(_activeWeapon.id);
	}
	
	protected override void Update () {
		// With the stick-plus-button control type, an attack needs the button held or auto-attack
		// on, while other types allow it. _allowAttack, set from outside, can veto either case.
		allowAttack = (GameData.Instance.getControlsType() != ControlsType.CONTROLS_STICK_ATTACK_BUTTON || attackButton.isPressed() || _autoAttack);

		if(!_allowAttack) {
			allowAttack = false;
		}

		base.Update();

		// When idle but still warm, long sounds are wound down. Cooling starts only after
		// CoolingPause seconds without a shot.
		if(!isFiring() && !_overheatHandler.IsOverheat && _overheatHandler.WeaponTemperature > 0)
		{
			if(isLongSound)
			{
				if(attackSound == SoundIds.SOUND_PLAYER_FLAMETHROWER)
				{
					AudioManager.Instance.stopSound(attackSound);
					
					// The flamethrower loop is replaced by its end sound.
					attackSound = SoundIds.SOUND_PLAYER_FLAMETHROWER_END;
					
					AudioManager.Instance.playSound(attackSound);
				}
				
				if(attackSound == SoundIds.SOUND_PLAYER_TESLA_GUN)
				{
					AudioManager.Instance.stopSound(attackSound);

					// Backdating the stamp by 4.5 s lets the tesla sound play on the next shot
					// instead of waiting out its throttle.
					soundPlayTimeStamp = Time.time - 4.5f;

					// With SOUND_NONE this block is skipped until playAttackSound sets the tesla
					// sound again.
					attackSound = SoundIds.SOUND_NONE;
				}
			}

			if( Time.time - fireTimeStamp > _overheatHandler.CoolingPause )
			{
				attackEnded();
				_overheatHandler.StartWeaponCoolingProcess();
			}
		}
		else
		{
			if(isFiring())
			{
				// Every firing frame refreshes the stamp that the cooling pause is measured from.
				fireTimeStamp = Time.time;
			}
			
			if(!_overheatHandler.IsOverheat)
			{
				// Firing again during cooling ends the attack and stops the cooling.
				if(_overheatHandler.IsCooling)
				{
					attackEnded();
					_overheatHandler.StopWeaponCoolingProcess();
				}
			}
			else
			{
				playerWeaponOverheated();
			}
		}
	}

	public void setActiveWeapon(WeaponSpecs weapon) {
		
		// Equips only when a different instance is passed; the field is stored either way.
		if(weapon != _activeWeapon) {
			equipWeapon(weapon);
		}
		
		_activeWeapon = weapon;
	}
	
	public WeaponSpecs getActiveWeapon() {
		
		return _activeWeapon;
	}
	
	protected override void playAttackSound() {
				
		// Each weapon id sets its sound and whether that sound is long. The default case replays
		// whatever sound is current.
		if(! _overheatHandler.IsOverheat)
		{
			switch(weaponId)
			{
				case WeaponIds.WEAPON_PLAYER_DEFAULT:
				{
					if(attackSound != SoundIds.SOUND_PLAYER_WEAPON)
					{
						attackSound = SoundIds.SOUND_PLAYER_WEAPON;
					}
					
					isLongSound = false;
					
					AudioManager.Instance.playSound(attackSound);
					
					break;
				}
				case WeaponIds.WEAPON_PLAYER_FLAMER:
				{
					if(attackSound != SoundIds.SOUND_PLAYER_FLAMETHROWER)
					{
						attackSound = SoundIds.SOUND_PLAYER_FLAMETHROWER;
					}
					
					isLongSound = true;
					
					// The flamethrower sound restarts at most every 0.5 s and the tesla sound
					// every 4.5 s, while the other weapons play on every call.
					if( Time.time - soundPlayTimeStamp > 0.5f)
					{
						soundPlayTimeStamp = Time.time;
						
						AudioManager.Instance.playSound(attackSound);
					}
					break;
				}
				case WeaponIds.WEAPON_PLAYER_SHOTGUN:
				{
					if(attackSound != SoundIds.SOUND_PLAYER_SHOTGUN)
					{
						attackSound = SoundIds.SOUND_PLAYER_SHOTGUN;
					}
					
					isLongSound = false;
					
					AudioManager.Instance.playSound(attackSound);
					
					break;
				}
				case WeaponIds.WEAPON_PLAYER_HAND_CANNON:
				{
					if(attackSound != SoundIds.SOUND_PLAYER_HAND_CANNON)
					{
						attackSound = SoundIds.SOUND_PLAYER_HAND_CANNON;
					}
					
					isLongSound = false;
					
					AudioManager.Instance.playSound(attackSound);
					
					break;
				}				
				case WeaponIds.WEAPON_PLAYER_LASER_GUN:
				{
					if(attackSound != SoundIds.SOUND_PLAYER_LASER_GUN)
					{
						attackSound = SoundIds.SOUND_PLAYER_LASER_GUN;
					}
					
					isLongSound = false;
					
					AudioManager.Instance.playSound(attackSound);
					
					break;
				}
				case WeaponIds.WEAPON_PLAYER_TESLA_GUN:
				{
					if(attackSound != SoundIds.SOUND_PLAYER_TESLA_GUN)
					{
						attackSound = SoundIds.SOUND_PLAYER_TESLA_GUN;
					}
					
					isLongSound = true;
					
					if( Time.time - soundPlayTimeStamp > 4.5f)
					{
						soundPlayTimeStamp = Time.time;
						
						AudioManager.Instance.playSound(attackSound);
					}
					
					break;
				}
				case WeaponIds.WEAPON_PLAYER_MACHINE_GUN:
				{
					if(attackSound != SoundIds.SOUND_PLAYER_MINIGUN)
					{
						attackSound = SoundIds.SOUND_PLAYER_MINIGUN;
					}
					
					isLongSound = false;
					
					AudioManager.Instance.playSound(attackSound);
					
					break;
				}
				default:
				{
					AudioManager.Instance.playSound(attackSound);
					break;
				}
			}
		}
		else
		{
			if(attackSound != SoundIds.SOUND_PLAYER_OVERHEAT) {
				attackSound = SoundIds.SOUND_PLAYER_OVERHEAT;
			}
			
			isLongSound = false;
			
			// While overheated, shots play the overheat sound at most every 0.25 s.
			if( Time.time - soundPlayTimeStamp > 0.25f)
			{
				soundPlayTimeStamp = Time.time;
				
				AudioManager.Instance.playSound(attackSound);
			}
		}
	}
	
	public override void enemyKilled() {
		
		// Life leech heals a fraction of max health per kill. Example: 200 max health with a 10%
		// skill passes -20 to getHit as a heal.
		if(passiveLifeLeechValue > 0)
			_healthHandler.getHit(Vector3.zero, - _healthHandler.getMaxHealth() * passiveLifeLeechValue, DamageType.TYPE_HEAL, null);
	}
	
	public override void startReload(bool instantReload = false) {
		
		base.startReload(instantReload);
		
		// The reloading text appears only for reloads longer than one second.
		if(_reloadTime > 1f) {
			_playerController.gameObject.GetComponent<IngameTextHandler>().showText(Localizer.text("PLAYER_RELOADING"), 2f);
		}
	}
	
	private void playerWeaponOverheated()
	{	
		// The message and attackEnded run once per overheat, guarded by the flag on
		// OverheatHandler. The long sound is stopped on every call.
		if(! _overheatHandler.SentOverheatMessage) {
			_playerController.gameObject.GetComponent<IngameTextHandler>().showText(Localizer.text("PLAYER_WEAPON_OVERHEAT"), 2f);
			_overheatHandler.SentOverheatMessage = true;
			
			attackEnded();
		}
		
		if(isLongSound)
		{
			AudioManager.Instance.stopSound(attackSound);
		}
	}
	
	public override float getReloadTime() {
		
		// The console reload cheat makes reloads instant.
		if(ConsoleManager.Instance.reloadCheat) {
			return 0;
		}
		
		return _specs.reloadTime;
	}
	
	protected override float getFirerateModifier() {
		return 1f;
	}
	
	protected override float getDamageModifier() {
		
		float damageModifier = 1;
		
		// Example: with maxHealth 100, lowHealthLimit 0.3 and a 20% skill, the modifier is 1.2
		// below 30 health. It is then multiplied by dmgModifier and the live-event bonus.
		if(_healthHandler && _healthHandler.getHealth() < _healthHandler.maxHealth * lowHealthLimit) {
			damageModifier += passiveLowHealthDamageIncreaseValue;
		}

		return damageModifier * dmgModifier * _liveEventDamageModifier;
	}
	
	protected override BulletHandler SpawnedEnemyHandlerBullet(float dmg,float bulletForce, GameObject bullet, DamageType type)
	{
		BulletHandler bulletEnemy = bullet.GetComponent<BulletHandler>();
		
		bulletEnemy.init(_specs.projectileSpeed,
		                 bulletForce,
		                 dmg,
		                 type,
		                 this);
		
		return bulletEnemy;
	}
	
	protected override void SetTargetForPlayerShoot(BulletHandler bh, int nrOfBullet, int _nrOfBullets)
	{
		Vector3 playerPos;
		Vector3 randomPlayerVector;
		
		switch (weaponId)
		{
		case WeaponIds.WEAPON_PLAYER_DEFAULT:
			
			playerPos = _attackTarget.GetComponent<Collider>().bounds.center;
			break;
			
		case WeaponIds.WEAPON_PLAYER_FLAMER:
			playerPos = _attackTarget.GetComponent<Collider>().bounds.center;
			// Flamer and laser keep the spawn point's height, so the shot travels level toward the
			// target's centre.
			playerPos.y = bulletSpawn.position.y;
			
			break;
			
		case WeaponIds.WEAPON_PLAYER_SHOTGUN:
			// Shotgun and machine gun aim at points offset from the shooter's own position by
			// getRotatedVectorWithSpread, with a random spread per bullet. The aim height is 0.5
			// below the target's centre.
			float spread = Random.Range(0.5f, 1.5f);
			randomPlayerVector = getRotatedVectorWithSpread(nrOfBullet, _nrOfBullets, spread);
			
			playerPos = transform.position - randomPlayerVector;
			playerPos.y = _attackTarget.GetComponent<Collider>().bounds.center.y - 0.5f;
			break;
			
		case WeaponIds.WEAPON_PLAYER_LASER_GUN:
			playerPos = _attackTarget.GetComponent<Collider>().bounds.center;
			playerPos.y = bulletSpawn.position.y;
			
			break;
			
		case WeaponIds.WEAPON_PLAYER_MACHINE_GUN:
			float machineSpread = Random.Range(-1f, 1f);
			randomPlayerVector = getRotatedVectorWithSpread(nrOfBullet, _nrOfBullets, machineSpread);
			
			playerPos = transform.position - randomPlayerVector;
			playerPos.y = _attackTarget.GetComponent<Collider>().bounds.center.y - 0.5f;
			break;
			
		default:
			playerPos = _attackTarget.GetComponent<Collider>().bounds.center;
			break;
		}
		
		bh.setTarget(playerPos);
	}
	
	public override void equipWeapon(WeaponSpecs specs) {
		
		// A null spec falls back to the default weapon. Upgrade values for overheat time, damage
		// and range are written into the result of copy(), with damage also scaled by
		// damageMultiplier. A console damage of zero or more overrides the final damage.
		WeaponSpecs baseSpecs = (specs == null) ? ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds.WEAPON_PLAYER_DEFAULT) : specs;
		WeaponSpecs newSpecs = baseSpecs.copy ();
		PioneerSkills skills = GameData.Instance.getSkills();

		newSpecs.overheatTime = baseSpecs.getUpgradeValue (skills.WeaponOverheat);
		newSpecs.damage = baseSpecs.getUpgradeValue (skills.WeaponDamage) * baseSpecs.damageMultiplier;
		newSpecs.range = baseSpecs.getUpgradeValue (skills.WeaponRange);

		baseSpecs = newSpecs;

		if(ConsoleManager.Instance.playerWeaponDamage >= 0) {
			baseSpecs.damage = ConsoleManager.Instance.playerWeaponDamage;
		}
		
		base.equipWeapon(baseSpecs);
	}
	
	public void setAllowAttack(bool enable) {
		_allowAttack = enable;
	}
	
	public void setAutoAttack(bool enable) {
		_autoAttack = enable;
	}

	protected override void attackStarted() {

		base.attackStarted ();

		setActiveWeaponAnim (true);
	}

	protected override void attackEnded() {

		// Does nothing unless an attack has started, since Update, cooling and
		// playerWeaponOverheated can all call it.
		if (_isAttackStarted) {
			base.attackEnded();
			
			setActiveWeaponAnim (false);
		}
	}
	
	public void setWeaponAnimator(Animator weaponAnim) {
		weaponAnimator = weaponAnim;
	}
	
	private void setActiveWeaponAnim(bool isFiring) {
		// A missing weapon animator is skipped.
		if (weaponAnimator) {
			weaponAnimator.SetBool("isFiring", isFiring);
		}
	}
}
