/*
 * Controls the player's robot companion. It loads localized random remarks, applies the robot
 * health and damage boosts from GameData, and holds still for 1.5 seconds after spawning. Each
 * frame it follows the player, takes the player's attack target when it has none, and periodically
 * searches for the nearest hostile in range. It also speaks a random remark at intervals, and it
 * triples its speed and drops its target when more than 20 units behind.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RobotFriendController : AIHandler {
    [Tooltip("Type here last ID's number, e.g.: 29")]
    public int LastIdNumber = 29;
    private string IdPrefix = "ROBO_COMMENTS_";

    [Tooltip("If < 0 random comments are disabled")]
    public float commentDeltaTime;

    [Tooltip("Max value for random delay when comment is enable")]
    public float maxCommentRandomDelay;
    

    private AttackHandler _playerAttackHandler;
    private bool _allowRetargeting;

    private float _lastRandomComment;
    private string[] _randomComments;
    private float _baseSpeed;
    private bool _waitForCommentBeforeDelay;
    private IngameTextHandler _ingameText;

    private GameObject _player;

    protected override void Start() {
        base.Start();
        _allowRetargeting = false;
        // One slot per ID from 0 to LastIdNumber inclusive, so 29 loads 30 remarks.
        _randomComments = new string[LastIdNumber + 1];

        for (int i = 0; i <= LastIdNumber; i++)
        {
            _randomComments[i] = Localizer.text(IdPrefix + i);
        }
        _ingameText = GetComponent<IngameTextHandler>();
        _baseSpeed = _movementHandler.speed;
        HealthHandler hp = GetComponent<HealthHandler>();
        // Max health is scaled by the boost and truncated: 100 with a 0.25 boost becomes 125.
        hp.setMaxHealth((int)((hp.getMaxHealth()) * (1 + GameData.Instance.robotHPBoost)));
        AttackHandler ah = GetComponent<AttackHandler>();
        ah.dmgModifier += GameData.Instance.robotDamageBoost;
        spawnDelay();
    }

    private void spawnDelay()
    {
        // Placed at height 0 and made kinematic so physics does not move it until spawnEnd turns
        // physics back on after the delay.
        transform.position = new Vector3(transform.position.x, 0, transform.position.z);
        _rigidBody.isKinematic = true;
        StartCoroutine(spawnEnd(1.5f));
    }

    protected override void Update()
    {
        base.Update();

        if (_player == null)
        {
            _player = LevelController.Instance.player;
        }

        if (_attackHandler)
        {
            // simdilik atk range'de degilse es geciyoruz
            if (!_attackHandler.isInAttackRange())
            {
                _attackHandler.setTarget(null);
            }
        }

        // Follows the player whenever the movement handler has no target, caching the player's
        // AttackHandler so the two can share a target.
        if (!_movementHandler.hasTarget() && _player != null) {
            _movementHandler.setTarget(_player);
            _playerAttackHandler = _player.GetComponent<AttackHandler>();
        }

        // Searches at most every 0.5 seconds, and only after a shared target was taken below;
        // findTarget then forces a fresh search and clears the flag.
        if (_allowRetargeting && Time.time - _lastTargetCheckStamp > 0.5f) {
            findTarget();
        }

        if (_attackHandler && _attackHandler.getTarget() == null) {
            _attackHandler.setTarget(_playerAttackHandler.getTarget());
            _allowRetargeting = true;
        }

        // The interval is redrawn each frame between commentDeltaTime and three seconds more. The
        // flag stops a second remark from starting while one is pending.
        if (_ingameText && !_waitForCommentBeforeDelay && commentDeltaTime > 0 && Time.time - _lastRandomComment > Random.Range(commentDeltaTime,commentDeltaTime+3))
        {
            _waitForCommentBeforeDelay = true;
            StartCoroutine(showText());
        }

        if (_player)
        {
            float dist = Vector3.Distance(transform.position, _player.transform.position);
            // Beyond 20 units it gives up fighting and moves at three times base speed to catch
            // up, returning to base speed once within range.
            if (dist > 20f)
            {
                if (_attackHandler)
                {
                    _attackHandler.setTarget(null);
                }
                _movementHandler.speed = _baseSpeed * 3;
            }
            else
            {
                _movementHandler.speed = _baseSpeed;
            }
        }
    }

    private IEnumerator showText()
    {
        yield return new WaitForSeconds(Random.Range(0,maxCommentRandomDelay));

        _lastRandomComment = Time.time;
        _ingameText.showText(Utils.randomFromArray(_randomComments));
        _waitForCommentBeforeDelay = false;
    }

    protected override void findTarget() {
        _lastTargetCheckStamp = Time.time;

        if (!_attackHandler) {
            return;
        }

        // Keeps a current target that is still in range, unless retargeting was allowed.
        if (_attackHandler.getTarget() == null || !_attackHandler.isInAttackRange() || _allowRetargeting) {
            _attackHandler.setTarget(LevelInfo.Instance.findClosestPriorityAdjusted(transform.position, false, HealthType.TYPE_HOSTILE, _attackHandler.getRange()));
            _allowRetargeting = false;
        }
    }

    protected override void attackedBy(GameObject attacker) {/* nothing */}

    public override void reset() {
        base.reset();
        // Restarts the remark interval and hides any remark still showing.
        _lastRandomComment = Time.time;

        IngameTextHandler ingameText = GetComponent<IngameTextHandler>();
        if (ingameText)
        {
            ingameText.hideText();
        }
    }

    private IEnumerator spawnEnd(float delay)
    {
        yield return new WaitForSeconds(delay);
        _rigidBody.isKinematic = false;
    }
}
