/*
 * Places an object the player spawns and, for targeting objects, points its MovementHandler at a
 * target. getSpawnPosition works in one of three modes: aim at the closest target, fire ahead from
 * the bullet spawn, or return a ring of eight points around the player. In auto-targeting mode it
 * caches the chosen target and direction, which activate later reads. deactivate ends the object
 * by zeroing its health or, failing that, exploding it.
 */
using UnityEngine;

public class PlayerSpawned : Activatable {
    public bool setTarget = false;
    public bool autoTargeting = false;

    /// <summary>
    /// Set by setOwner, or by activate falling back to the level's player. getSpawnPosition needs
    /// it set before it runs.
    /// </summary>
    private GameObject _player;
    private GameObject _target;
    private Vector3 _playerForward;

    public override Vector3[] getSpawnPosition() {
        // With no ShootingHandler on the player, this branch falls through to the setTarget check
        // and then to the ring.
        if (autoTargeting) {
            ShootingHandler shooting = _player.GetComponent<ShootingHandler>();
            if (shooting != null) {
                _target = shooting.getClosestTarget();
                if (_target) {
                    // The direction is flattened to the horizontal plane before normalizing. A
                    // target above or below still gives a level one-unit offset from the bullet
                    // spawn.
                    _playerForward = _target.transform.position - _player.transform.position;
                    _playerForward = new Vector3(_playerForward.x, 0, _playerForward.z);
                } else {
                    _playerForward = _player.transform.forward;
                }
                _playerForward.Normalize();
                return new Vector3[] {
                    shooting.bulletSpawn.position + _playerForward
                };
            }
        }
        if (setTarget) {
            ShootingHandler shooting = _player.GetComponent<ShootingHandler>();
            if (shooting != null) {
                return new Vector3[] {
                    shooting.bulletSpawn.position + _player.transform.forward
                };
            }
        }
        // Eight points sit 1.5 units from the player, 45 degrees apart, from 67.5 degrees (i = 0)
        // to 382.5, that is 22.5 degrees (i = 7). None lies straight ahead.
        Vector3[] positions = new Vector3[8];
        for (int i = 0; i < 8; ++i) {
            positions[i] = Quaternion.AngleAxis(45.0f * (i + 1.5f), Vector3.up) * _player.transform.forward * 1.5f + _player.transform.position;
        }
        return positions;
    }

    public override void activate(float end) {
        base.activate(end);

        if (_player == null) {
            _player = LevelController.Instance.player;
        }

        if (GetComponent<SelfExploder>()) {
            GetComponent<SelfExploder>().assignOwner(_player);
        }

        if (GetComponent<SpawnItems>()) {
            GetComponent<SpawnItems>().activate();
        }

        if (setTarget || autoTargeting) {
            ShootingHandler shooting = _player.GetComponent<ShootingHandler>();
            if (shooting != null) {
                MovementHandler movement = GetComponent<MovementHandler>();
                if (movement != null) {
                    // An existing shooting target wins. Otherwise the target cached by the last
                    // auto-targeting getSpawnPosition is used and the player turned to face it, or
                    // else a point 10 units ahead.
                    if (shooting.getTarget() == null) {
                        if (_target) {
                            _player.transform.forward = _playerForward;
                            movement.setTarget(_target);
                        } else {
                            movement.setTarget(_player.transform.position + _player.transform.forward * 10);
                        }
                    } else {
                        movement.setTarget(shooting.getTarget());
                    }
                }
            }
        }
    }

    public override void deactivate() {
        HealthHandler health = GetComponent<HealthHandler>();
        SelfExploder exploder = GetComponent<SelfExploder>();
        // Health takes priority: an object with both components is only set to zero health here.
        // With neither component, nothing happens.
        if (health) {
            health.setHealth(0);
            return;
        }
        if (exploder) {
            exploder.explode();
            return;
        }
    }

    public override void setOwner(GameObject owner) {
        _player = owner;
    }
}
