/*
 * Runs a scout that starts neutral and slow, wanders to random nearby points, and looks for the
 * player inside a view cone with a clear line of sight. Seeing the player, or being attacked,
 * starts a countdown shown on an indicator. When the countdown fills, the scout raises an alarm
 * and becomes a hostile attacker with more health and closer chase distances. A negative
 * _scoutedTimestamp marks the undetected state, and reset returns the scout to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoutAI : AIHandler {
    public float scoutingAngle;
    public float scoutingDistance;
    public float scoutTimeSeconds;
    public GameObject scoutIndicator;
    public Image scoutIndicatorFill;
    public float healthIncreaseModifier;
    public int maxSpawnedSmallEnemyGroups;
    public float chanceToSpawnLargeEnemy;

    public SoundIds detectSound;
    public SoundIds alarmSound;

    private float _normalSpeed;
    private int _normalHealth;
    private float _scoutedTimestamp; // this is for checking is scout started detecting us or not
    private bool _scoutingComplete;

    private GameObject _player;

    protected override void Start() {
        base.Start();
        _normalSpeed = _movementHandler.speed;
        // Both values are read before reset so they keep the unreduced speed and health; reset
        // then slows the scout to a third.
        _normalHealth = _healthHandler.getMaxHealth();
        reset();
    }

    protected override void Update() {
        base.Update();

        if (_scoutedTimestamp < 0 && Time.time - _lastTargetCheckStamp > 0.2f) {
            findTarget(); //scout is only check for player if scout is not scouted already
        }

        if (_scoutedTimestamp > 0 && !_scoutingComplete) {
            _movementHandler.speed = _normalSpeed;
            // Fraction of scoutTimeSeconds since detection: with 4 seconds and 1 elapsed, the
            // indicator is a quarter full.
            float fillAmount = (Time.time - _scoutedTimestamp) / scoutTimeSeconds;

            scoutIndicatorFill.fillAmount = fillAmount;

            if (fillAmount >= 1) {
                AudioManager.Instance.playSound(alarmSound);
                scoutingFinished();
            }
        }
    }

    protected void scoutingFinished() {
        _scoutingComplete = true;

        // Runs after _scoutingComplete is set, so findTarget now goes to the base targeting.
        findTarget();

        if (_attackHandler) {
            _attackHandler.enabled = true;
        }

        _healthHandler.increaseMaxHealth(healthIncreaseModifier);
        _healthHandler.type = HealthType.TYPE_HOSTILE;

        TargetChaseHandler chaseHandler = GetComponent<TargetChaseHandler>();
        if (chaseHandler) {
            // Melee scouts chase to within 1 unit, others to within 7.
            if (_attackHandler && _attackHandler.getSpecs().isMeleeAttack) {
                chaseHandler.maxDistance = 1.0f;
            } else {
                chaseHandler.maxDistance = 7.0f;
            }
            chaseHandler.minDistance = -1;
        }

        scoutIndicator.SetActive(false);
    }
    
    protected override void findTarget() {
        _lastTargetCheckStamp = Time.time;

        if (_player == null) {
            _player = GameObject.FindWithTag("Player");
        }

        if (!_scoutingComplete && _scoutedTimestamp < 0) {
            if (_player) {
                // The view check uses the XZ plane only, so height does not change the angle. The
                // player passes when within half of scoutingAngle of the scout's forward, for
                // example 45 degrees either side for 90.
                Vector2 playerPositionInverseScalarVector = new Vector2(_player.transform.position.x - transform.position.x, _player.transform.position.z - transform.position.z);
                float angle = Vector2.Angle(playerPositionInverseScalarVector, new Vector2(transform.forward.x, transform.forward.z));
                if (angle < scoutingAngle / 2) {
                    Vector3 direction = _player.transform.position - transform.position;
                    RaycastHit hit;
                    // Detection needs the ray from the collider's centre to hit the player itself
                    // within scoutingDistance, so anything in between blocks it.
                    if (Physics.Raycast(_collider.bounds.center, direction, out hit, scoutingDistance)) {
                        if (hit.collider.gameObject == _player) {
                            _scoutedTimestamp = Time.time;
                            scoutIndicator.SetActive(true);

                            _movementHandler.movementVector = null;
                            _movementHandler.setTarget(_player);
                            AudioManager.Instance.playSound(detectSound);
                        }
                    }
                }
            }

            // Without a target, it wanders to a point 15 to 29 units away on each of X and Z, with
            // a random sign per axis.
            if (!_movementHandler.hasTarget()) {
                _movementHandler.movementVector = new Vector3(
                    transform.position.x + (UnityEngine.Random.Range(15,30) * Mathf.Sign(UnityEngine.Random.value - 0.5f)),
                    transform.position.y,
                    transform.position.z + (UnityEngine.Random.Range(15, 30) * Mathf.Sign(UnityEngine.Random.value - 0.5f)));
            }

        } else {
            base.findTarget();
        }
    }

    protected override void attackedBy(GameObject attacker) {
        base.attackedBy(attacker);

        // Being hit also starts the countdown, but unlike sight it does not make the scout chase
        // the player.
        if (attacker != null && _scoutedTimestamp < 0) {
            _scoutedTimestamp = Time.time;
            scoutIndicator.SetActive(true);
        }
    }

    public override void reset() {

        _scoutedTimestamp = -1;
        if (_healthHandler) {
            _healthHandler.setMaxHealth(_normalHealth);
            _healthHandler.type = HealthType.TYPE_NEUTRAL;
        }
        
        scoutIndicatorFill.fillAmount = 0;
        scoutIndicator.SetActive(false);
        _scoutingComplete = false;
        if (_movementHandler) {
            // A third of normal speed while wandering; detection restores full speed in Update.
            _movementHandler.speed = _normalSpeed / 3;
            _movementHandler.setTarget((GameObject)null);
        }

        TargetChaseHandler chaseHandler = GetComponent<TargetChaseHandler>();
        if (chaseHandler) {
            // Neutral chase distances; scoutingFinished replaces them.
            chaseHandler.minDistance = 11;
            chaseHandler.maxDistance = 13;
        }

        if (_attackHandler) {
            _attackHandler.enabled = false;
        }
    }
}
