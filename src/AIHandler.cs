/*
 * Drives a unit each frame by turning its sibling movement and attack handlers on and off,
 * searching LevelInfo for a new target no more than once every 0.5 seconds from Update, and
 * picking spawn, idle or run animations through legacy Animation clips or Animator booleans. Start
 * caches the handlers and hooks attackedBy into the HealthHandler. Update then runs the spawn
 * sequence once, holds all behaviour until the spawn animation stops, and passes death on to kill.
 * attackedBy lets a hit pull nearby units of the same type onto the attacker, based on priority.
 * reset clears the spawn flags so that a reused object plays its spawn again.
 */
using UnityEngine;
using System.Collections;

public class AIHandler : MonoBehaviour, IResetable
{
	/// <summary>
	/// When true, animation is driven by the Animator bools "IsWalking", "IsStopped" and "IsDeath".
	/// Otherwise the legacy run, idle and spawn clips are played by name.
	/// </summary>
	public bool isAnimationControllerActive;
	public AnimationClip run;
	public AnimationClip idle;
	public AnimationClip spawn;
	
	public PoolIds spawnEffect;
	public EnemyIds enemyId;
	public bool isPlayerOwned;

	public float runAnimationSpeed = 1.0f;
	/// <summary>
	/// Priority of the current target, taken from AttackTarget.defaultPriority in findTarget (0
	/// without that component). attackedBy retargets a neighbour only if this value is below the
	/// attacker's attackerPriority.
	/// </summary>
	protected int _targetPriority;
	protected HealthHandler _healthHandler;
	protected AttackHandler _attackHandler;
	protected MovementHandler _movementHandler;
	protected StatusEffectHandler _statusHandler;
	protected Animation _animation;
	protected Collider _collider;
	protected Rigidbody _rigidBody;
	/// <summary>
	/// Half the box collider's height minus its centre offset. For example, size.y 2 and center.y
	/// 0.5 give 0.5; isGrounded scales this by localScale.y.
	/// </summary>
	protected float _groundedY;
	public SoundIds deathSound;
	/// <summary>
	/// Set on the first Update after enable or reset, so the spawn sequence runs once.
	/// _spawnFinished is set when the spawn animation is no longer playing.
	/// </summary>
	protected bool _spawnPlayed;
	protected bool _spawnFinished;
	/// <summary>
	/// Time of the last findTarget call. Update throttles target searches to one every 0.5 seconds.
	/// </summary>
	protected float _lastTargetCheckStamp;
	/// <summary>
	/// While true, Update skips enabling handlers and searching for targets. It is set during the
	/// spawn animation and by lockInternalState.
	/// </summary>
	protected bool _lockInternalState;
	private Animator currentAnimator;
    public float BossModeScaler = 2.5f;
    /// <summary>
    /// Pending unlock coroutine, kept so that a newer lock, kill or reset can cancel it.
    /// </summary>
    private Coroutine _stateRoutine;
	
	/// <summary>
	/// Stops the spawn effect pool from being registered more than once by this instance.
	/// </summary>
	private bool isPoolCreated = false;
	
	protected virtual void Awake()
	{
        _rigidBody = GetComponent<Rigidbody>();
        
        if(isAnimationControllerActive)
        {
	        currentAnimator = GetComponentInChildren<Animator>();        	
        }
        else
        {
	        // The Animator is still looked up, but it is disabled so it cannot override the legacy
	        // clips.
	        currentAnimator = GetComponentInChildren<Animator>();
	        if(currentAnimator)
	        {
	        	currentAnimator.enabled = false;
	        }
        }
	}

	protected virtual void OnEnable()
	{
		if(_rigidBody != null)
		{
			// Frees vertical movement on enable so the object can settle. Update freezes Y again
			// once isGrounded holds.
			_rigidBody.constraints &= ~RigidbodyConstraints.FreezePositionY;
		}
        // Needs a BoxCollider on the same object. The value is recomputed on each enable.
        _groundedY = GetComponent<BoxCollider>().size.y / 2.0f - GetComponent<BoxCollider>().center.y;
    }
	
	protected virtual void Start()
	{
		_healthHandler = GetComponent<HealthHandler>();
        if (_healthHandler)
        {
            // Lets the HealthHandler notify this AI when it is hit, which drives the group
            // retargeting in attackedBy.
            _healthHandler.attackedCallback = attackedBy;
        }
        _attackHandler = GetComponent<AttackHandler>();
        _movementHandler = GetComponent<MovementHandler>();
        _statusHandler = GetComponent<StatusEffectHandler>();
        _animation = GetComponentInChildren<Animation>();
		_collider = GetComponent<Collider>();
        if(_movementHandler && run && !isAnimationControllerActive)
        {
            // Indexes the Animation by the run clip's name, so a state with that name must exist
            // on the child Animation.
            _animation[run.name].speed = runAnimationSpeed;
        }
		_lockInternalState = false;
        _lastTargetCheckStamp = 0;

        // Sizes the spawn effect pool to its initial size and adds those elements before the first
        // spawn uses it.
        if(!isPoolCreated && spawnEffect != PoolIds.POOLED_UNNASSIGNED)
        {
	        PoolSpecs specs = ListConfig<PoolSpecs, PoolIds>.getSpecs(spawnEffect);
	        specs.poolSize = specs.initialPoolSize;
	        ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(specs);
			isPoolCreated = true;
        }
    }

	private bool isGrounded()
    {
        // Grounded means y matches _groundedY times the scale within 0.0001. For example,
        // _groundedY 0.5 and scale 2 require y = 1.0.
        return Mathf.Abs(transform.position.y - _groundedY * transform.localScale.y) < 0.0001f;
    }

    protected virtual void Update()
	{
        // Objects beyond 1000 units above or below the origin are zeroed through health so the
        // dead branch handles them. Without a HealthHandler they are deactivated.
        if (Mathf.Abs(transform.position.y) > 1000)
        {
            if (_healthHandler)
            {
                _healthHandler.setHealth(0);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
        // Only tested while Y is unfrozen. Once grounded, Y is locked so physics cannot move the
        // unit vertically.
        if (_rigidBody != null && (_rigidBody.constraints & RigidbodyConstraints.FreezePositionY) == 0 && isGrounded())
        {
            _rigidBody.constraints |= RigidbodyConstraints.FreezePositionY;
        }
		if (!_healthHandler || !_healthHandler.isDead())
		{
			if (!_lockInternalState)
			{
				// Prefers the movement handler when it has a movement vector. Otherwise it
				// re-enables the attack handler.
				if(_movementHandler && _movementHandler.movementVector != null)
				{
					_movementHandler.enabled = true;
				}
				else if(_attackHandler)
				{
					_attackHandler.enabled = true;
				}
				// While attacking, movement is paused. A zero-priority attack lets the unit keep
				// moving and keep looking for a better target.
				if (_attackHandler && _attackHandler.isAttacking())
				{
					if (_movementHandler)
					{
						_movementHandler.enabled = false;
					}
					if (_attackHandler.isZeroPriority())
					{
						if(_movementHandler)
						{
							_movementHandler.enabled = true;
						}
						if(Time.time - _lastTargetCheckStamp > 0.5f)
						{
							findTarget();
						}
					}
				}
				else
				{
					if (_movementHandler)
					{
						_movementHandler.enabled = true;
					}
					// An idle mover with no movement vector and no target looks for one. Otherwise
					// the attack target is replaced if it is null, inactive, has its HealthHandler
					// disabled, or has health at or below zero.
					if (_movementHandler &&  _movementHandler.enabled
						&& _movementHandler.movementVector == null && !_movementHandler.hasTarget())
					{
						if(Time.time - _lastTargetCheckStamp > 0.5f)
						{
							findTarget();
						}
					}
					else if (_attackHandler && _attackHandler.enabled && (_attackHandler.getTarget() == null
						|| !_attackHandler.getTarget().activeSelf || !_attackHandler.getTarget().GetComponent<HealthHandler>().enabled
						|| _attackHandler.getTarget().GetComponent<HealthHandler>().getHealth() <= 0))
					{
						if(Time.time - _lastTargetCheckStamp > 0.5f)
						{
							findTarget();
						}
					}
				}
			}
		}
		else
		{
			// Runs whenever the health handler reports death and replaces all other behaviour for
			// that frame.
			kill();
		}
		// Plays the spawn clip if the Animation has it, locks state and disables both handlers,
		// then places a pooled spawn effect at the unit.
		if (!_spawnPlayed)
		{
			if (spawn != null && _animation != null)
			{
				AnimationClip clip = _animation.GetClip(spawn.name);
				if(clip != null)
				{
					_animation.Play(spawn.name);
				}
				// The lock is set even if the clip is missing. The next block then releases it at
				// once, because nothing is playing.
				_lockInternalState = true;
				if (_movementHandler)
				{
					_movementHandler.enabled = false;
				}
				if (_attackHandler)
				{
					_attackHandler.enabled = false;
				}
			}
			if(spawnEffect != PoolIds.POOLED_UNNASSIGNED  && isPoolCreated)
			{
				GameObject spawnFx = ListConfig<PoolSpecs, PoolIds>.getFromPool(spawnEffect);
				spawnFx.transform.position = transform.position;
			}
			_spawnPlayed = true;
		}
		if (_spawnPlayed && !_spawnFinished)
		{
			// The spawn counts as finished when no legacy animation is playing. The handlers come
			// back and the lock is released.
			if (_animation == null || !_animation.isPlaying)
			{
				_spawnFinished = true;
				if (_movementHandler)
				{
					_movementHandler.enabled = true;
				}
				if (_attackHandler)
				{
					_attackHandler.enabled = true;
				}
				_lockInternalState = false;
			}
		}
		else
		{
			// Locomotion animation only starts after the spawn finishes. It is idle when the
			// target is reached or missing and run otherwise. With movement off, it is idle unless
			// attacking.
			if (_movementHandler && _movementHandler.enabled)
			{
				if (_movementHandler.hasReachedTarget() || !_movementHandler.hasTarget())
				{
					if(idle != null && !isAnimationControllerActive)
					{
						_animation.Play(idle.name);
					}
					else if(isAnimationControllerActive)
					{
						currentAnimator.SetBool("IsWalking", false);
					}
				}
				else
				{
					if(run != null && !isAnimationControllerActive)
					{
						_animation.Play(run.name);
					}
					else if(isAnimationControllerActive)
					{
						currentAnimator.SetBool("IsWalking", true);
					}
				}
			}
			else if (_attackHandler && !_attackHandler.isAttacking())
			{
				if(idle != null && !isAnimationControllerActive)
				{
					_animation.Play(idle.name);
				}
				else if(isAnimationControllerActive)
				{
					currentAnimator.SetBool("IsWalking", false);
				}
			}
		}
	}

	public void stopAnimation()
	{
        if (_animation != null && !isAnimationControllerActive)
		{
			_animation.Stop();
		}
		else if(isAnimationControllerActive)
		{
			currentAnimator.SetBool("IsStopped", true);
		}
	}

	/// <summary>
	/// Each call restarts the unlock timer from now. For example, lock(2) at t=0 followed by
	/// lock(1) at t=1.5 unlocks at t=2.5.
	/// </summary>
	public void lockInternalState(float time)
	{
		_lockInternalState = true;
		if(_stateRoutine != null)
		{
			StopCoroutine(_stateRoutine);
		}
        _stateRoutine = StartCoroutine(unlockState(time));
	}

    IEnumerator unlockState(float delay)
    {
        yield return new WaitForSeconds(delay);
        _stateRoutine = null;
		_lockInternalState = false;
    }

	protected Vector3 getCenter()
	{
		// Targets are measured from the collider's bounds centre, with the transform position as
		// the fallback.
		if(_collider)
		{
			return _collider.bounds.center;
		}
		return transform.position;
	}

	protected virtual void findTarget()
	{
		// The time is stamped before the search, so even a search that finds nothing delays the
		// next one by 0.5 seconds.
		_lastTargetCheckStamp = Time.time;
		GameObject target = LevelInfo.Instance.findClosestPriorityAdjusted(getCenter(), HealthType.TYPE_FRIENDLY);
		if (target != null)
		{
			AttackTarget modifier = target.GetComponent<AttackTarget>();
            _targetPriority = modifier == null ? 0 : modifier.defaultPriority;
			if (_attackHandler)
			{
				_attackHandler.setTarget(target);
			}
			if (_movementHandler)
			{
				_movementHandler.setTarget(target);
			}
		}
	}
	
	protected virtual void kill()
	{
        kill(true, true);
	}
	
	/// <summary>
	/// recordKill false only lowers the enemy spawn count instead of counting a kill. Both handlers
	/// are disabled and their targets cleared, attack coroutines are stopped, and any pending
	/// unlock is cancelled.
	/// </summary>
	public virtual void kill(bool playDeathSound, bool recordKill)
	{
        if(isAnimationControllerActive)
		{
			currentAnimator.SetBool("IsDeath", true);
		}
		if (recordKill)
        {
            GameData.Instance.recordKill(enemyId, gameObject);
        }
        else
        {
            GameData.Instance.DecreaseEnemySpawnCount();
        }
		if (playDeathSound && deathSound != SoundIds.SOUND_NONE)
		{
			AudioManager.Instance.playSound(deathSound);
		}
		if (_movementHandler)
		{
			_movementHandler.enabled = false;
			_movementHandler.setTarget(null);
		}
		if (_attackHandler)
		{
			_attackHandler.enabled = false;
			_attackHandler.StopAllCoroutines();
			_attackHandler.setTarget(null);
		}
		if (_healthHandler)
		{
			_healthHandler.kill();
		}
		else
		{
    		gameObject.SetActive(false);
		}
		if (_stateRoutine != null)
		{
			StopCoroutine(_stateRoutine);
			_stateRoutine = null;
		}
	}
	
	protected virtual void attackedBy(GameObject attacker)
	{
		if (attacker == null)
		{
			return;
		}
		// Every object within 4 units with an AI and the same health type can join the attack. The
		// chance falls with distance: Random 0–4 must reach the distance, so a unit 1 unit away
		// joins 75% of the time and one 3 units away 25%.
		var closeByObjects = LevelInfo.Instance.getObjectsInArea(transform.position, 4);
		for (int i = 0; i < closeByObjects.Count; i++)
		{
			if (closeByObjects[i].aiHandler != null && closeByObjects[i].healthHandler != null && closeByObjects[i].healthHandler.type == _healthHandler.type)
			{
				if (Random.Range(0f, 4f) >= Vector3.Distance(closeByObjects[i].obj.transform.position, transform.position))
				{
					var modifier = attacker.GetComponent<AttackTarget>();
		            var attackerPriority = modifier == null ? 0 : modifier.attackerPriority;
					if (closeByObjects[i].aiHandler._targetPriority < attackerPriority)
					{
						// This gate checks this unit's own attack handler, not the neighbour's. A
						// unit already attacking does not pull its neighbours in.
						if (_attackHandler == null || !_attackHandler.isAttacking())
						{
							closeByObjects[i].aiHandler._targetPriority = attackerPriority;
							AttackHandler heroIsAttackHandler = closeByObjects[i].aiHandler._attackHandler;
							if (heroIsAttackHandler)
							{
								heroIsAttackHandler.setTarget(attacker);
							}
							MovementHandler heroIsMovementHandler = closeByObjects[i].aiHandler._movementHandler;
							if (heroIsMovementHandler)
							{
								heroIsMovementHandler.setTarget(attacker);
							}
						}
					}
				}
			}
		}
	}

	public virtual void reset()
	{
		// Clearing these flags makes the next Update replay the spawn sequence and spawn effect.
		_spawnPlayed = false;
		_spawnFinished = false;
		if(_animation != null)
		{
			_animation.Stop();
		}
		if (_stateRoutine != null)
		{
			StopCoroutine(_stateRoutine);
		}
		_stateRoutine = null;
	}
}
