/*
 * Turret AI built on a ShootingHandler. It clears targets that leave range, loops an attack sound
 * while it can fire, and spins idly when it has no target. If no health bar is wired in, Start
 * borrows a shared HealthBarElement from the LevelController and routes the health, reload and
 * duration displays to it. OnDisable hides that element and reset shows it again.
 */
using UnityEngine;

public class TurretAI : AIHandler
{
    private ShootingHandler _shootingHandler;
    public HealthType targetType;

    public SoundIds attackSoundLoop;

    private AudioSource _audioSource;

    public HealthType[] explosionTargetTypes;

    [Range(0f, 1f)]
    [Tooltip("If damage is done to TYPE_FRIENDLY, this will adjust how much damage is reduced.")]
    public float explosionFriendlyFireReduction;

    public float explosionDamage;
    public float explosionRadius;

    public float idleRotationSpeed = 90;
    public bool lockRotation = false;
    private Vector3 _initialRotation;

    private HealthBarElement _element;

    protected override void Start()
    {
        base.Start();

        _shootingHandler = GetComponent<ShootingHandler>();
        // Starting forward direction, used by LateUpdate to stop a locked turret back at its
        // original facing.
        _initialRotation = this._shootingHandler.rotatedTransform.forward;

        if (_healthHandler.healthBarRoot == null || _healthHandler.healthbar == null)
        {
            _element = GameObject.Find("LevelController").GetComponent<LevelController>().requestHealthElement();
            _element.offsetY = 125;

            PlayerSpawned playerSpawned = GetComponent<PlayerSpawned>();
            if (playerSpawned)
            {
                playerSpawned.durationFill = _element.timerFill;
            }

            _element.assignOwner(gameObject);
            _healthHandler.healthbar = _element.healthFill;
            _healthHandler.healthBarRoot = _element.healthBase;
            _shootingHandler.reloadIndicator = _element.reloadFill;
            _shootingHandler.reloadIndicatorBase = _element.reloadBase;
        }
    }

    protected override void Update()
    {
        base.Update();

        if (!_shootingHandler.isInAttackRange()) {
            _shootingHandler.setTarget(null);
        }

        if (_audioSource != null)
        {
            // Paused time stops the sound but keeps the source, so the sound is not recreated
            // while the fire conditions still hold.
            if (Time.timeScale <= 0)
            {
                _audioSource.Stop();
            }
        }

        // The looping sound is created once when the turret is in range, loaded and at an allowed
        // angle. It is stopped and released as soon as any of those fails.
        if (_shootingHandler.isInAttackRange() && !_shootingHandler.isReloading() && _shootingHandler.isAllowedAttackAngle()) 
        {
            if (_audioSource == null)
            {
                _audioSource = ListConfig<SoundSpecs, SoundIds>.getSpecs(attackSoundLoop).getSource(ListConfig<SoundSpecs, SoundIds>.getSpecs(attackSoundLoop).sounds[0]);
                _audioSource.loop = true;
                AudioManager.Instance.playSound(_audioSource, 1f, 1f, 1f, null);
            }
        }
        else if(_audioSource != null)
        {
            _audioSource.Stop();
            _audioSource = null;
        }
    }


    void LateUpdate()
    {
        if (_shootingHandler.getTarget() == null)
        {
            // Spins at idleRotationSpeed degrees per second, so 90 is a quarter turn each second.
            // With lockRotation, it stops once its forward is within 0.001 squared distance of the
            // starting forward.
            if (!lockRotation || (_shootingHandler.rotatedTransform.forward - _initialRotation).sqrMagnitude > 0.001f)
                this._shootingHandler.rotatedTransform.Rotate(Vector3.up, idleRotationSpeed * Time.deltaTime);
        }
    }

    void OnDisable()
    {
        if (_audioSource != null)
        {
            _audioSource.Stop();
        }

        if (_element)
        {
            _element.gameObject.SetActive(false);
        }
    }

    protected override void kill()
    {
        base.kill();

        if (_audioSource != null)
        {
            _audioSource.Stop();
        }

    }

    protected override void findTarget()
    {
        // Searches from the turret's centre for the closest target of targetType within attack
        // range.
        _attackHandler.setTarget(LevelInfo.Instance.findClosestPriorityAdjusted(getCenter(), true, targetType, _attackHandler.getRange()));
    }

    public override void reset()
    {
        base.reset();

        if (_element)
        {
            _element.gameObject.SetActive(true);
            _element.healthBase.SetActive(true);
        }

    }
}
