/*
 * A dash skill for the player. activate gathers the player's controller, attack, health and
 * tap-to-move components, blocks attacks, input and damage, and turns off Player–Enemy and Ignore
 * Raycast–Player collisions. It also fixes a horizontal direction for the dash. Update then moves
 * the player along that direction and damages each target in chargeRadius whose type is in
 * punchTargetTypes, once per target. After the charge time it restores every one of those settings
 * and disables this object. The charge length in Update comes from getChargingTime, while the base
 * timer and its fill use end plus chargingTime.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;
using System.Collections.Generic;

public class ChargeSkill : Activatable {

    public float chargingTime;
    public float chargingSpeed;
    public float chargeDamage;
    public float chargeRadius;
    public float explosionRadius;
    public float explosionDamage;
    public GameObject explosionPrefab = null;
    public GameObject chargeParticlePrefab = null;
    public HealthType[] punchTargetTypes = null;
    private ThirdPersonCharacter _controller = null;
    private AttackHandler _attackHandler = null;
    private HealthHandler _healthHandler = null;
    private TapToMove _tapToMoveHandler = null;
    private float _timeOnStart = 0.0f;
    private bool _started = false;
    private List<ObjectInfo> _alreadyHitTargets = null;
    private Vector3 _movementVector = Vector3.zero;
    private float _actualDamageToApply = 0.0f;
    private float _actualTimeToCharge = 0.0f;
    private GameObject _chargeParticleGameObject = null;
    private float _moveChargeTime = 0.0f;
    /// <summary>
    /// After a hit the player is held still for this many seconds before moving again.
    /// </summary>
    private const float _moveChargeFrequency = 0.15f;
    private float _moveSpeed;
    /// <summary>
    /// Speed factor multiplied in on each hit that lands outside a pause. Three such hits leave 1 ×
    /// 0.75³ ≈ 0.42 of chargingSpeed.
    /// </summary>
    const float _moveSpeedDecreaseRate = 0.75f;

    private float _damageLiveEventModifier = 1.0f;

    public override void deactivate() {

    }

    public override Vector3[] getSpawnPosition() {
        return new Vector3[] { Vector3.zero };
    }

    public override void activate(float end) {
        GameObject player = LevelController.Instance.player;
        _controller = player.GetComponent<ThirdPersonCharacter>();
        _attackHandler = player.GetComponent<AttackHandler>();
        _healthHandler = player.GetComponent<HealthHandler>();
        _tapToMoveHandler = player.GetComponent<TapToMove>();
        _attackHandler.preventAttacks = true;
        _attackHandler.setTarget(null);
        _healthHandler.setGodMode(true);
        _tapToMoveHandler.setEnabled(false);

        _alreadyHitTargets = new List<ObjectInfo>();

        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Enemy"));
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Ignore Raycast"), LayerMask.NameToLayer("Player"));
        _movementVector = _controller.getMovementVector();
        // With no current input, the charge goes the way the player faces.
        if (_movementVector == Vector3.zero) {
            _movementVector = _controller.gameObject.transform.TransformDirection(Vector3.forward);
        }
        // Zeroes the vertical part and multiplies x and z by 10, so (0.3, 0.5, 0.4) becomes (3, 0,
        // 4).
        _movementVector.Scale(new Vector3(10.0f, 0.0f, 10.0f));
        _chargeParticleGameObject = GameObject.Instantiate(chargeParticlePrefab, player.transform.position + player.transform.up + player.transform.forward, Quaternion.LookRotation(-player.transform.forward));
        _chargeParticleGameObject.transform.parent = player.gameObject.transform;

        // Damage and duration are read once here, so values that change during the charge do not
        // affect it.
        _actualDamageToApply = getDamage();
        _actualTimeToCharge = getChargingTime();

        _timeOnStart = Time.time;
        _started = true;
        _controller.m_Animator.SetFloat("Charge", 1.0f);
        _moveChargeTime = Time.time;
        _moveSpeed = 1.0f;

        // Multiplies every hit's damage below. A base of 100 with a modifier of 1.5 deals 150.
        _damageLiveEventModifier = LiveEventsController.getLiveEventSkillDamageBonus(SkillIds.PLAYER_SKILL_CHARGE);

        base.activate(end + chargingTime);
    }

    /// <summary>
    /// Both getters read the charge skill's value from GameData with the matching upgrade: damage
    /// here and duration below.
    /// </summary>
    public float getDamage() {
        string skillId = GameData.Instance.getSkills().Charge.Id;
        return GameData.Instance.getSkillValue(skillId, 0, GameData.Instance.getSkills().DamageIncreaseUpgrade);
    }

    public float getChargingTime()
    {
        string skillId = GameData.Instance.getSkills().Charge.Id;
        return GameData.Instance.getSkillValue(skillId, 0, GameData.Instance.getSkills().DurationIncreaseUpgrade);
    }

    // Update is called once per frame
    protected override void Update () {    
        base.Update();
        if(_started) {
            float _now = Time.time;
            float _delta = _now - _timeOnStart;
            if(_actualTimeToCharge > _delta) {
                // Repeated each frame while charging, so attacks stay blocked and the target stays
                // empty even if other code changes them.
                _attackHandler.preventAttacks = true;
                _attackHandler.setTarget(null);
                // Moves only when no hit pause is running; otherwise the player stops.
                if(_now >= _moveChargeTime) {
					_controller.Move(_movementVector, false, false, true, chargingSpeed * Time.deltaTime * _moveSpeed);
                } else {
                    _controller.Stop();
                }
                List<ObjectInfo> targetsOnArea = LevelInfo.Instance.getObjectsInArea(_controller.transform.position, chargeRadius);
                for (int i = 0; i < targetsOnArea.Count; i++) {
                    if (targetsOnArea[i].healthHandler) {
                        // The hit list is new for each activation, so a target is damaged at most
                        // once per charge.
                        if(Utils.isHealthTypeInArray(targetsOnArea[i].healthHandler.type, punchTargetTypes) && !_alreadyHitTargets.Contains(targetsOnArea[i])) {
                            targetsOnArea[i].healthHandler.getHit(_controller.transform.forward, _actualDamageToApply * _damageLiveEventModifier, DamageType.TYPE_DEFAULT, _controller.gameObject, true);
                            _alreadyHitTargets.Add(targetsOnArea[i]);
                            // Within one frame or pause only the first hit slows the charge,
                            // because it pushes _moveChargeTime past now for the hits that follow.
                            if(_now >= _moveChargeTime) {
                                _moveSpeed *= _moveSpeedDecreaseRate;
                            }
                            _moveChargeTime = _now + _moveChargeFrequency;
                        }
                    }
                }
            } else {
                // Undoes everything activate changed, including re-enabling both layer collisions.
                GameObject.DestroyImmediate(_chargeParticleGameObject);
                _started = false;
                _timeOnStart = 0.0f;
                _healthHandler.setGodMode(false);
                _attackHandler.preventAttacks = false;
                _tapToMoveHandler.setEnabled(true);
                _controller.m_Animator.SetFloat("Charge", 0.0f);
                Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Enemy"), false);
                Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Ignore Raycast"), LayerMask.NameToLayer("Player"), false);

                gameObject.SetActive(false);
            }
        }
	}
}
