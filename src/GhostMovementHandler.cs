/*
 * Drives a computer-controlled companion that reuses TapToMove's tap-style steering. Each Update
 * caches the distance to the object named "Player", lets setGhostAction override or keep the
 * current AIAction, fires skills on their timers, runs the handler for the current action, and
 * then steers with moveTowardsTarget. Action handlers only pick a destination through setTarget or
 * clear it, and findMovementDirection turns that destination into a heading using sphere casts and
 * the Pathfinder. Most decisions are throttled by "next time" fields compared with Time.time.
 * LateUpdate lets the shooting handler fire only while the action is AI_ACTION_ATTACK.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GhostMovementHandler : TapToMove
{
    /// <summary>
    /// States of the per-frame state machine that executeCurrentAction dispatches on. IDLE is the
    /// only state whose handler picks a new action on its own; the other handlers return to IDLE
    /// through finishCurrentAction or move to STAND when they reach their goal.
    /// </summary>
    public enum AIAction
    {
        AI_ACTION_IDLE = 0,
        AI_ACTION_STAND,
        AI_ACTION_ATTACK,
        AI_ACTION_MOVE_TOWARDS_PLAYER,
        AI_ACTION_RETREAT,
        AI_ACTION_RECON,
        AI_ACTION_DO_OBJECTIVE,
    }

    /// <summary>
    /// How the ghost moves once it is inside an objective's capture circle. MAX is not a behavior:
    /// it is the exclusive upper bound that Start passes to the integer Random.Range, so only the
    /// first three values are ever chosen.
    /// </summary>
    public enum AICaptureObjectiveBehavior
    {
        AI_CAPTURE_BEHAVIOR_STAND = 0,
        AI_CAPTURE_BEHAVIOR_RECON,
        AI_CAPTURE_BEHAVIOR_ALWAYS_MOVE,
        AI_CAPTURE_BEHAVIOR_MAX,
    }

    public string ghostTag;

	/// <summary>
	/// Read by initializeSkills during Start, so setGhostLevel changes the skill choice only if it
	/// is called before Start runs.
	/// </summary>
	private int _ghostLevel;
	/// <summary>
	/// Follow distances, rolled once in Start: the ghost stops following inside _minDistance (4–6)
	/// and starts following again at _maxDistance (7–11) or beyond.
	/// </summary>
	private float _minDistance;
	private float _maxDistance;
	private GameObject _player;
	private HealthHandler _playerHealthHandler;
	/// <summary>
	/// Recomputed at the start of every active Update, before any decision code reads it.
	/// </summary>
	private float _distanceToPlayer;
	private bool _active;

	private AIAction _currentAction;

	private float _reconNextTime;
	private Vector3 _reconTarget;
	private float _standTime;
    private Vector3 _moveTarget;

    /// <summary>
    /// Cooldown between the crowding checks in ghostAttackAction that can trigger a short retreat.
    /// </summary>
    private float _attackRetreatNextTime;
    /// <summary>
    /// Throttles the line-of-sight test in setAttackAction to one test every 0.5 s.
    /// </summary>
    private float _attackLosCheckNextTime;

    private float _retreatNextTime;

    /// <summary>
    /// While set, setAttackAction refuses to attack. It is cleared only by a later setAttackAction
    /// call made after _preventsAttackEndTime has passed.
    /// </summary>
    private bool _preventsAttacks = false;
    private float _preventsAttackEndTime;

    /// <summary>
    /// Next time ghostIdleAction may roll the chance to join the player. It only advances while the
    /// player is within 25 units.
    /// </summary>
    private float _nextThinkTime;

    /// <summary>
    /// Stuck detection: the anchor position is re-taken every 2 s, and the second field holds the
    /// largest squared distance from that anchor seen since then.
    /// </summary>
    private Vector3 _ghostStuckPosition;
    private float _ghostStuckPositionMaxSqrDiff;
    private float _ghostCheckStuckTime;

    /// <summary>
    /// Limits how often ghostDoObjective re-targets a moving objective, so a new path is not
    /// requested every frame.
    /// </summary>
    private float _setTargetObjectiveNextTime;
    private Vector3 _currentObjectivePosition;

    /// <summary>
    /// Set while the ghost wanders to a random spot inside the capture circle. The two fields below
    /// hold the wait deadline and the chosen spot.
    /// </summary>
    private bool _objectiveReconAction;
    private float _objectiveReconNextTime;
    private Vector3 _objectiveReconTarget;
    private ObjectiveCircle[] _objectiveList;

    private GameObject _currentObjective;
	private GameObject _goalObjective;
    private GameObject _goalAttackTarget;

    private GameObject _beacon;

    // GHOST SKILLS
    private SkillSlot _turretSkillSlot;
    private SkillSlot _medkitSkillSlot;
    private SkillSlot _grenadeSkillSlot;
    private SkillSlot _orbitalStrikeSkillSlot;
    private SkillSlot _minefieldSkillSlot;

    private float _turretSkillUsageNextTime;
    private float _medkitSkillUsageNextTime;
    private float _grenadeSkillUsageNextTime;
    private float _orbitalStrikeSkillUsageNextTime;
    private float _minefieldSkillUsageNextTime;

    private bool _useTurret = false;
    private bool _useMedkit = false;
    private bool _useGrenade = false;
    private bool _useOrbitalStrike = false;
    private bool _useMinefield = false;

    private HealthHandler _healthHandler;

    private bool _disableSkills = false;
    private bool _isBossFight = false;

    private float _losCheckNextTime;
    private Collider _collider;
    private float _sphereCastRadius;
    /// <summary>
    /// Waypoints from the Pathfinder, valid for _pathDestination. The first element is removed as
    /// waypoints are reached or skipped.
    /// </summary>
    private List<Vector3> _path;
    private Vector3 _pathDestination;
    /// <summary>
    /// Sign and size of the last turn that cleared an obstacle, or 0 when the direct heading is
    /// clear. It keeps the sidestep sweeping toward the same side on later checks.
    /// </summary>
    private float _freeRouteAngle;
    private Vector3 _movementDirection;

    private AICaptureObjectiveBehavior _captureBehavior;

    protected override void Start()
	{
        base.Start();

        shootingMovementModifier = 1.0f;

        _collider = gameObject.GetComponent<Collider>();

        // The sphere-cast radius is a quarter of the collider's width times the x scale; for
        // example, a width of 2 at scale 1 gives 0.5.
        _sphereCastRadius = (_collider.bounds.size.x / 4) * transform.localScale.x;

		_isBossFight = GameData.Instance.isBossLevel(GameData.Instance.getSessionLevel());

        _objectiveList = FindObjectsOfType<ObjectiveCircle>();
		
		_minDistance = UnityEngine.Random.Range(4.0f, 6.0f);
		_maxDistance = UnityEngine.Random.Range(7.0f, 11.0f);

        // Integer Random.Range excludes its upper bound, so this yields STAND, RECON or
        // ALWAYS_MOVE with equal odds.
        _captureBehavior = (AICaptureObjectiveBehavior)UnityEngine.Random.Range((int)AICaptureObjectiveBehavior.AI_CAPTURE_BEHAVIOR_STAND,
                                                                                (int)AICaptureObjectiveBehavior.AI_CAPTURE_BEHAVIOR_MAX);

        PlayerController controller = this.gameObject.GetComponent<PlayerController>();
        controller.setAutoTargeting(true);
        controller.setShowingEndResults(false);

        _healthHandler = GetComponent<HealthHandler>();

        initializeSkills();

        // Disable the indicators
        this.gameObject.transform.Find("ObjectiveIndicators").gameObject.SetActive(false);

        // Activate auto attack
        this.gameObject.GetComponent<PlayerShootingHandler>().setAutoAttack(true);

        this.gameObject.GetComponent<PlayerHealthHandler>().disableLowHPEffect();

        // The opening stand also keeps the first stuck check from resetting the ghost, because
        // STAND is exempt from it.
        setStandAction(1.0f, 1.5f);
		activateGhost();
	}

    /// <summary>
    /// For each enabled skill, makes sure the shared pool for its specs exists and then adds a
    /// separate SkillSlot component initialised with those specs. A disabled skill's slot stays
    /// null, and useSkills relies on the matching _use flag to never touch it.
    /// </summary>
    private void createSkillPools()
    {
        if (_useTurret)
        {
            if (!ListConfig<SkillSpecs, SkillIds>.PoolExists(ListConfig<SkillSpecs, SkillIds>.getSpecs(SkillIds.PLAYER_SKILL_TURRET_BASIC)))
            {
                ListConfig<SkillSpecs, SkillIds>.AddNewElementsToPool(ListConfig<SkillSpecs, SkillIds>.getSpecs(SkillIds.PLAYER_SKILL_TURRET_BASIC));
            }

            _turretSkillSlot = gameObject.AddComponent<SkillSlot>();
            _turretSkillSlot.init(ListConfig<SkillSpecs, SkillIds>.getSpecs(SkillIds.PLAYER_SKILL_TURRET_BASIC), gameObject);
        }

        if (_useMedkit)
        {
            if (!ListConfig<SkillSpecs, SkillIds>.PoolExists(ListConfig<SkillSpecs, SkillIds>.getSpecs(SkillIds.PLAYER_SKILL_HEALTH_PACK)))
            {
                ListConfig<SkillSpecs, SkillIds>.AddNewElementsToPool(ListConfig<SkillSpecs, SkillIds>.getSpecs(SkillIds.PLAYER_SKILL_HEALTH_PACK));
            }

            _medkitSkillSlot = gameObject.AddComponent<SkillSlot>();
            _medkitSkillSlot.init(ListConfig<SkillSpecs, SkillIds>.getSpecs(SkillIds.PLAYER_SKILL_HEALTH_PACK), gameObject);
        }

        if (_useGrenade)
        {
            if (!ListConfig<SkillSpecs, SkillIds>.PoolExists(ListConfig<SkillSpecs, SkillIds>.getSpecs(SkillIds.PLAYER_SKILL_GRENADE)))
            {
                ListConfig<SkillSpecs, SkillIds>.AddNewElementsToPool(ListConfig<SkillSpecs, SkillIds>.getSpecs(SkillIds.PLAYER_SKILL_GRENADE));
            }

            _grenadeSkillSlot = gameObject.AddComponent<SkillSlot>();
            _grenadeSkillSlot.init(ListConfig<SkillSpecs, SkillIds>.getSpecs(SkillIds.PLAYER_SKILL_GRENADE), gameObject);
        }

        if (_useOrbitalStrike)
        {
            if (!ListConfig<SkillSpecs, SkillIds>.PoolExists(ListConfig<SkillSpecs, SkillIds>.getSpecs(SkillIds.PLAYER_SKILL_AIR_STRIKE)))
            {
                ListConfig<SkillSpecs, SkillIds>.AddNewElementsToPool(ListConfig<SkillSpecs, SkillIds>.getSpecs(SkillIds.PLAYER_SKILL_AIR_STRIKE));
            }

            _orbitalStrikeSkillSlot = gameObject.AddComponent<SkillSlot>();
            _orbitalStrikeSkillSlot.init(ListConfig<SkillSpecs, SkillIds>.getSpecs(SkillIds.PLAYER_SKILL_AIR_STRIKE), gameObject);
        }

        if (_useMinefield)
        {
            if (!ListConfig<SkillSpecs, SkillIds>.PoolExists(ListConfig<SkillSpecs, SkillIds>.getSpecs(SkillIds.PLAYER_SKILL_FRAG_MINEFIELD)))
            {
                ListConfig<SkillSpecs, SkillIds>.AddNewElementsToPool(ListConfig<SkillSpecs, SkillIds>.getSpecs(SkillIds.PLAYER_SKILL_FRAG_MINEFIELD));
            }

            _minefieldSkillSlot = gameObject.AddComponent<SkillSlot>();
            _minefieldSkillSlot.init(ListConfig<SkillSpecs, SkillIds>.getSpecs(SkillIds.PLAYER_SKILL_FRAG_MINEFIELD), gameObject);
        }
    }

    private void initializeSkills()
    {
        // The flags come from list membership, so any returned id outside these five is ignored
        // and a repeated id has no extra effect.
        List<SkillIds> skills = GhostController.Instance.pickRandomSkills(_ghostLevel, 3);

        _useTurret = skills.Contains(SkillIds.PLAYER_SKILL_TURRET_BASIC);
        _useMedkit = skills.Contains(SkillIds.PLAYER_SKILL_HEALTH_PACK);
        _useGrenade = skills.Contains(SkillIds.PLAYER_SKILL_GRENADE);
        _useOrbitalStrike = skills.Contains(SkillIds.PLAYER_SKILL_AIR_STRIKE);
        _useMinefield = skills.Contains(SkillIds.PLAYER_SKILL_FRAG_MINEFIELD);

        createSkillPools();        
    }

    /// <summary>
    /// Counts only the objects in the area that LevelInfo returns whose health type is
    /// TYPE_HOSTILE; other kinds of object in the area are not counted.
    /// </summary>
    private int getEnemyCountInArea(Vector3 areaOrigin, float areaRadius)
    {
        int enemyCount = 0;

        List<ObjectInfo> inAreaObjects = LevelInfo.Instance.getObjectsInArea(areaOrigin, areaRadius);
        for (int i = 0; i < inAreaObjects.Count; ++i)
        {
            if (inAreaObjects[i].healthHandler.type == HealthType.TYPE_HOSTILE)
            {
                enemyCount++;
            }
        }

        return enemyCount;
    }

    private int getEnemyCountInArea(float areaRadius)
    {
        return getEnemyCountInArea(this.transform.position, areaRadius);
    }

    /// <summary>
    /// Sweeps a sphere from the collider centre straight ahead and returns the GameObject of the
    /// first hit, or null if nothing lies within maxDistance.
    /// </summary>
    private GameObject findObjectInLineOfSight(float maxDistance)
    {
        RaycastHit hit = new RaycastHit();

        if (Physics.SphereCast(_collider.bounds.center, _sphereCastRadius, this.transform.forward, out hit, maxDistance))
        {
            return hit.transform.gameObject;
        }

        return null;
    }

    /// <summary>
    /// Tries up to maxIterations random horizontal offsets inside a cone of the given total angle
    /// around the facing direction, and returns the first one whose sphere cast is clear. Negative
    /// distances point the offset behind the ghost: setRetreatAction(60, -10, -10) asks for a spot
    /// 10 units back within ±30° of straight behind. If every try is blocked, the ghost's own
    /// position is returned.
    /// </summary>
    private Vector3 findDestinationPosition(float angle, float minDistance, float maxDistance, int maxIterations = 10)
    {
        RaycastHit hit = new RaycastHit();
        
        Vector3 origin = _collider.bounds.center;

        for (int i = 0; i < maxIterations; ++i)
        {
            Vector3 destination = Quaternion.AngleAxis(UnityEngine.Random.Range(-angle * 0.5f, angle * 0.5f), Vector3.up) * this.transform.forward * UnityEngine.Random.Range(minDistance, maxDistance);
            // Flattens the offset so the cast and the result stay at the collider centre's height.
            destination.y = 0.0f;

            if (!Physics.SphereCast(origin, _sphereCastRadius, destination, out hit, destination.magnitude))
            {
                return (origin + destination);
            }
        }

        return this.transform.position;
    }

    public void activateGhost()
	{
        // Activate the ghost
        _active = true;
	}

	/// <summary>
	/// Clears the movement target and stops the controller, because Update returns early while
	/// inactive and so would never stop the ghost by itself.
	/// </summary>
	public void deactivateGhost()
	{
        setTarget((GameObject)null);
        _controller.Stop();

        // Deactivate the ghost
        _active = false;
	}

    public void disableSkills()
    {
        _disableSkills = true;
    }

	private void setMoveTowardsPlayerAction()
	{
		_currentAction = AIAction.AI_ACTION_MOVE_TOWARDS_PLAYER;
	}

    private void setRetreatAction(float angle, float minDistance, float maxDistance)
    {
        // The attack target is cleared so the ghost does not keep shooting while backing off;
        // ghostRetreatAction clears it again every frame.
        _moveTarget = findDestinationPosition(angle, minDistance, maxDistance);

        _attackHandler.setTarget(null);
        _currentAction = AIAction.AI_ACTION_RETREAT;
    }

    private void setReconAction(float angle, float minDistance, float maxDistance)
    {
        _reconTarget = findDestinationPosition(angle, minDistance, maxDistance);

        _currentAction = AIAction.AI_ACTION_RECON;
    }

    private void setReconAction(Vector3 targetPosition)
    {
        _reconTarget = targetPosition;

        _currentAction = AIAction.AI_ACTION_RECON;
    }

    /// <summary>
    /// While attacks are suppressed, this clears the attack target and returns without changing the
    /// action. Every 0.5 s it checks that the first thing hit straight ahead within attack range is
    /// the current target. If it is not and the ghost is already attacking, the ghost goes idle and
    /// attacks are blocked for 3 s. If it is not and the ghost is doing something else, the action
    /// is simply left as it is. Between checks, the action becomes ATTACK without any test.
    /// </summary>
    private void setAttackAction()
    {
        // Prevent attacks temporarily in order to give more fair chances to the player
        if (Time.time > _preventsAttackEndTime)
        {
            _preventsAttacks = false;
        }

        if (_preventsAttacks)
        {
            _attackHandler.setTarget(null);
            return;
        }

        if (Time.time > _attackLosCheckNextTime)
        {
            _attackLosCheckNextTime = Time.time + 0.5f;

            if (findObjectInLineOfSight(_attackHandler.getRange()) != _attackHandler.getTarget())
            {
                if (_currentAction == AIAction.AI_ACTION_ATTACK)
                {
                    finishCurrentAction();

                    _preventsAttackEndTime = Time.time + 3.0f;
                    _preventsAttacks = true;

                    _attackHandler.setTarget(null);
                }

                return;
            }
        }

        _currentAction = AIAction.AI_ACTION_ATTACK;
    }

	private void setStandAction(float minStandTime, float maxStandTime)
	{
		_standTime = Time.time + UnityEngine.Random.Range(minStandTime, maxStandTime);

		_currentAction = AIAction.AI_ACTION_STAND;
	}

	private void setObjectiveAction(GameObject objectiveObject)
	{
        _currentAction = AIAction.AI_ACTION_DO_OBJECTIVE;

        _currentObjective = objectiveObject;
	}

    private void finishCurrentAction()
    {
        _currentAction = AIAction.AI_ACTION_IDLE;
    }

    /// <summary>
    /// Every 2 s, the ghost counts as stuck if it never got 1 unit away from the anchor during the
    /// window (squared distance below 1). A stuck ghost drops back to IDLE to choose again. ATTACK
    /// and STAND are exempt because both keep the ghost still on purpose.
    /// </summary>
    private void checkIfGhostIsStuck()
    {
        if (Time.time >= _ghostCheckStuckTime)
        {
            _ghostCheckStuckTime = Time.time + 2.0f;

            if ((_ghostStuckPositionMaxSqrDiff < 1.0f) &&
                (_currentAction != AIAction.AI_ACTION_ATTACK) &&
                (_currentAction != AIAction.AI_ACTION_STAND))
            {
                finishCurrentAction();
            }

            _ghostStuckPosition = this.transform.position;
            _ghostStuckPositionMaxSqrDiff = 0.0f;
        }

        // Runs every frame so that short movements between the 2 s checks still count toward the
        // largest distance.
        float diffSqrMagnitude = (_ghostStuckPosition - this.transform.position).sqrMagnitude;
        if (diffSqrMagnitude > _ghostStuckPositionMaxSqrDiff)
        {
            _ghostStuckPositionMaxSqrDiff = diffSqrMagnitude;
        }
    }

    /// <summary>
    /// Runs before the current action's handler each frame and may replace the action. A goal
    /// attack target overrides everything: the ghost attacks it when in range and otherwise moves
    /// toward it through recon.
    /// </summary>
    private void setGhostAction()
	{
        checkIfGhostIsStuck();

        // Check if we have a goal attack target
        if (_goalAttackTarget != null)
        {
            if (_attackHandler.getTarget() != _goalAttackTarget)
            {
                _attackHandler.setTarget(_goalAttackTarget);
            }

            if (_attackHandler.isInAttackRange())
            {
                setAttackAction();
            }
            else
            {
                // The recon target is refreshed every frame, so the ghost follows a moving goal
                // target.
                setReconAction(_goalAttackTarget.transform.position);
            }
        }
        else 
        {
            // Being 1.5 × _maxDistance or more away pulls the ghost back even in the middle of an
            // attack or retreat. Recon, objectives and a set goal objective are the only things
            // that stop this.
            if ((_distanceToPlayer >= 1.5f * _maxDistance) &&
                (_currentAction != AIAction.AI_ACTION_RECON) &&
                (_currentAction != AIAction.AI_ACTION_DO_OBJECTIVE) &&
                (_goalObjective == null))
            {
                setMoveTowardsPlayerAction();
            }
            else if (_currentAction != AIAction.AI_ACTION_RETREAT)
            {
                // Because this runs every frame while an attack target exists, an ongoing recon or
                // stand can be switched to ATTACK here. Only RETREAT is exempt.
                if (_attackHandler.getTarget() != null)
                {
                    setAttackAction();
                }

                if ((_currentAction == AIAction.AI_ACTION_ATTACK) &&
                    (_healthHandler.getHealthPercentage() < 0.33f) &&
                    (Time.time > _retreatNextTime))
                {
                    _retreatNextTime = Time.time + 3.0f;

                    // Start retreating
                    setRetreatAction(60.0f, -10.0f, -10.0f);
                }
                else if (_distanceToPlayer >= _maxDistance &&
                         _currentAction != AIAction.AI_ACTION_RECON &&
                         _currentAction != AIAction.AI_ACTION_STAND &&
                         _currentAction != AIAction.AI_ACTION_DO_OBJECTIVE &&
                         _goalObjective == null)
                {
                    setMoveTowardsPlayerAction();
                }
            }
        }
    }

    /// <summary>
    /// Reads _currentAction after setGhostAction has run but before the action handler has run. A
    /// next-use time of exactly 0 for the turret, orbital strike or minefield means the skill has
    /// not been armed yet. The first time its conditions hold, only a 0.5–3 s delay is scheduled,
    /// so the skill fires on a later frame if its conditions still hold then. In a boss fight the
    /// enemy-count thresholds are skipped.
    /// </summary>
    private void useSkills()
    {
        if (_disableSkills)
        {
            return;
        }

        if (_useTurret && (_currentAction == AIAction.AI_ACTION_ATTACK) && (Time.time > _turretSkillUsageNextTime))
        {
            if (_isBossFight || (getEnemyCountInArea(15.0f) >= 4))
            {
                if (_turretSkillUsageNextTime == 0.0f)
                {
                    _turretSkillUsageNextTime = Time.time + UnityEngine.Random.Range(0.5f, 3.0f);
                }
                else
                {
                    _turretSkillUsageNextTime = Time.time + UnityEngine.Random.Range(30.0f, 35.0f);
                    _turretSkillSlot.activated();
                }
            }
        }

        // The medkit is the only skill that does not require the ATTACK action; it is used below
        // half health, at most once every 20–25 s.
        if (_useMedkit && (_healthHandler.getHealthPercentage() < 0.5f) && (Time.time > _medkitSkillUsageNextTime))
        {
            _medkitSkillUsageNextTime = Time.time + UnityEngine.Random.Range(20.0f, 25.0f);
            _medkitSkillSlot.activated();
        }

        if (_useGrenade && (_currentAction == AIAction.AI_ACTION_ATTACK) && (Time.time > _grenadeSkillUsageNextTime))
        {
            GameObject attackTarget = _attackHandler.getTarget();

            if (attackTarget != null)
            {
                if (_isBossFight || (getEnemyCountInArea(attackTarget.transform.position, 5.0f) >= 3))
                {
                    bool shouldUseGrenades = true;

                    // Grenades are held back while more than 25 s remain on the orbital-strike
                    // cooldown. For example, a strike at t=100 with a 45 s cooldown gives a next
                    // time of 145, so grenades are blocked until t=120. While the strike is only
                    // armed, its next time is at most 3 s ahead, so grenades are not blocked.
                    if (_useOrbitalStrike)
                    {
                        if (Time.time < (_orbitalStrikeSkillUsageNextTime - 25.0f))
                        { 
                            shouldUseGrenades = false;
                        }
                    }

                    if (shouldUseGrenades)
                    {
                        _grenadeSkillUsageNextTime = Time.time + UnityEngine.Random.Range(25.0f, 35.0f);
                        _grenadeSkillSlot.activated();
                    }
                }
            }
        }

        if (_useOrbitalStrike && (_currentAction == AIAction.AI_ACTION_ATTACK) && (Time.time > _orbitalStrikeSkillUsageNextTime))
        {
            if (_isBossFight || (getEnemyCountInArea(15.0f) >= 5))
            {
                if (_orbitalStrikeSkillUsageNextTime == 0.0f)
                {
                    _orbitalStrikeSkillUsageNextTime = Time.time + UnityEngine.Random.Range(0.5f, 3.0f);
                }
                else
                {
                    _orbitalStrikeSkillUsageNextTime = Time.time + UnityEngine.Random.Range(40.0f, 50.0f);
                    _orbitalStrikeSkillSlot.activated();
                }
            }
        }

        if (_useMinefield && (_currentAction == AIAction.AI_ACTION_ATTACK) && (Time.time > _minefieldSkillUsageNextTime))
        {
            if (_isBossFight || (getEnemyCountInArea(9.0f) >= 5))
            {
                if (_minefieldSkillUsageNextTime == 0.0f)
                {
                    _minefieldSkillUsageNextTime = Time.time + UnityEngine.Random.Range(0.5f, 3.0f);
                }
                else
                {
                    _minefieldSkillUsageNextTime = Time.time + UnityEngine.Random.Range(40.0f, 55.0f);
                    _minefieldSkillSlot.activated();
                }
            }
        }
    }

    /// <summary>
    /// Picks the closest hostile strictly inside maxTargetDistance, comparing squared distances,
    /// and makes it the attack target. If the target is outside attack range, the ghost moves
    /// toward it and calls setAttackAction. If it is inside attack range, a recon to its position
    /// is set instead. Returns true whenever any hostile was found.
    /// </summary>
    private bool findNearbyTarget(float maxTargetDistance)
    {
        float currentSquaredDistance = maxTargetDistance * maxTargetDistance;
        GameObject closestTarget = null;

        List<ObjectInfo> inRangeObjects = LevelInfo.Instance.getObjectsInArea(this.transform.position, maxTargetDistance);
        for (int i = 0; i < inRangeObjects.Count; ++i)
        {
            if (inRangeObjects[i].healthHandler.type == HealthType.TYPE_HOSTILE)
            {
                float squaredDistance = (inRangeObjects[i].obj.transform.position - this.transform.position).sqrMagnitude;
                if (squaredDistance < currentSquaredDistance)
                {
                    currentSquaredDistance = squaredDistance;
                    closestTarget = inRangeObjects[i].obj;
                }
            }
        }

        if (closestTarget == null)
        {
            return false;
        }

        _attackHandler.setTarget(closestTarget);

        if (!_attackHandler.isInAttackRange())
        {
            setTarget(closestTarget);
            setAttackAction();
        }
        else
        {
            setReconAction(closestTarget.transform.position);
        }
        
        return true;
    }

    private GameObject findNearbyObjective(float radius)
    {
        // This bound is never tightened, so the result is the first qualifying objective in
        // _objectiveList order, not the nearest one.
        float currentSquaredDistance = radius * radius;

        int objectiveCount = _objectiveList.Length;
        for (int i = 0; i < objectiveCount; i++)
        {
            // The objective handler lives on the circle's parent, and the parent object is what
            // gets returned. _objectiveList is collected once in Start, so circles created later
            // are never considered.
            IObjectiveHandler objectiveHandler = _objectiveList[i].transform.parent.GetComponent<IObjectiveHandler>();
            if (objectiveHandler != null)
            {
                if (objectiveHandler.IsActive() && !objectiveHandler.IsFinished())
                {
                    if ((_objectiveList[i].transform.position - transform.position).sqrMagnitude < currentSquaredDistance)
                    {
                        return _objectiveList[i].transform.parent.gameObject;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Prefers the goal objective while it is active and unfinished, and drops it once it reports
    /// finished. A goal that is inactive or has no handler falls through to the nearby search.
    /// </summary>
    private GameObject findObjectiveToDo()
    {
        if (_goalObjective != null)
        {
            // If goal objective is finished...
            IObjectiveHandler objectiveHandler = _goalObjective.GetComponent<IObjectiveHandler>();
            if (objectiveHandler != null)
            {
                if (objectiveHandler.IsFinished())
                {
                    _goalObjective = null;
                }
                else if (objectiveHandler.IsActive())
                {
                    return _goalObjective;
                }
            }
        }
        else
        {
            if (_beacon != null)
            {
                // The goal taken from the mission is only used from the next call on; this call
                // still returns the nearby search result below.
                setGoalObjective(MissionController.Instance.getCurrentObjectiveGameObject());
            }
        }

        float maxTargetDistance = 17.5f;
        
        return findNearbyObjective(maxTargetDistance);
    }

	private void ghostIdleAction()
	{
        // Check distance to player
        if (Time.time >= _nextThinkTime)
        {
            // The think timer only advances inside this distance, so a ghost farther away checks
            // again on the next frame.
            if (_distanceToPlayer < 25.0f)
            {
                _nextThinkTime = Time.time + 3.0f;

                // Check enemy count in player area
                int enemyCount = getEnemyCountInArea(_player.transform.position, 7.5f);
                if (enemyCount >= 1)
                {
                    float healthPercentage = _healthHandler.getHealthPercentage();
                    float playerHealthPercentage = _playerHealthHandler.getHealthPercentage();

                    // Check player health and ghost health
                    float attackChance = Mathf.Min((enemyCount - 1) / 5.0f, 0.6f) + (1.0f - Mathf.Sqrt(playerHealthPercentage)) - (1.0f - Mathf.Sqrt(healthPercentage)) * 0.5f;

                    // Random chance to move towards the player
                    if (UnityEngine.Random.value <= Mathf.Min(attackChance, 0.9f))
                    {
                        setMoveTowardsPlayerAction();
                        return;
                    }
                }
            }
        }

        // Check if there is an objective nearby that is not finished yet
        if ((getEnemyCountInArea(10.0f) == 0) || _preventsAttacks)
        {
            GameObject objectiveObject = findObjectiveToDo();
            if (objectiveObject != null)
            {
                setObjectiveAction(objectiveObject);

                return;
            }
        }

        // Check if there is a target nearby
        if (findNearbyTarget(17.5f))
        {
            return;
        }

        // If no branch above fired and the recon timer has not elapsed, the ghost stays idle this
        // frame and tries again next frame.
        if (Time.time > _reconNextTime)
        {
            _reconNextTime = Time.time + UnityEngine.Random.Range(2.0f, 4.0f);

            // Wanders to a random clear spot 6–9 units ahead, within ±90° of its facing direction.
            setReconAction(180.0f, 6.0f, 9.0f);
        }
	}

	private void ghostStandAction()
	{
		// Time over
		if (Time.time > _standTime)
		{
            finishCurrentAction();

			return;
		}

        // Clears the movement target every frame so that nothing set earlier keeps the ghost
        // walking during the stand.
        setTarget((GameObject)null);
	}

	private void ghostAttackAction()
	{
        // Finish when there is no target to attack
        if (_attackHandler.getTarget() == null)
        {
            finishCurrentAction();
            
            return;
        }
        else
        {
            // Check conditions to retreat
            if ((Time.time > _attackRetreatNextTime) && (getEnemyCountInArea(6.0f) >= 2.0f))
            {
                _attackRetreatNextTime = Time.time + UnityEngine.Random.Range(0.5f, 2.0f);

                // Negative distances put the retreat spot 4–5.5 units behind the ghost. The
                // handler for the new action only runs on the next frame.
                setRetreatAction(60.0f, -5.5f, -4.0f);
            }
        }

        // The ghost stands still while it attacks; aiming and firing are left to the shooting
        // handler and lookAtTheNearestTarget.
        setTarget((GameObject)null);
	}

	private void ghostMoveTowardsPlayerAction()
	{
        if (_playerHealthHandler.isDead())
        {
            finishCurrentAction();

            return;
        }

        // Follows until inside _minDistance, then pauses briefly. The pause ends in IDLE, so the
        // ghost decides again afterwards.
        if (_distanceToPlayer > _minDistance)
        {
            setTarget(_player);
        }
		else
		{
            setStandAction(0.25f, 0.75f);
		}
	}

    private void ghostReconAction()
    {
        // The distance is full 3D, so any height difference between the transform and the target
        // counts. Below 2 (about 1.41 units) the target counts as reached.
        float squaredDistance = (this.transform.position - _reconTarget).sqrMagnitude;

        if (squaredDistance < 2.0f)
        {
            setStandAction(0.5f, 1.5f);
        }
        else
        {
            setTarget(_reconTarget);
        }
    }

    private void ghostRetreatAction()
    {
        float squaredDistance = (this.transform.position - _moveTarget).sqrMagnitude;

        if (squaredDistance < 2.0f)
        {
            finishCurrentAction();
        }
        else
        {
            setTarget(_moveTarget);
            _attackHandler.setTarget(null);
        }
    }

    /// <summary>
    /// Has three stages. First it waits out a wander inside the capture circle. Then it either
    /// heads for the beacon or approaches and circles the objective. Last it gives up when crowded
    /// or when the objective finishes. The early return while a wander is pending also skips that
    /// last check.
    /// </summary>
    private void ghostDoObjective()
    {
        IObjectiveHandler objectiveHandler = _currentObjective.GetComponent<IObjectiveHandler>();

        // Check current action
        if (_objectiveReconAction)
        {
            if ((_objectiveReconTarget - this.transform.position).sqrMagnitude < (1.0f * 1.0f))
            {
                // ALWAYS_MOVE zeroes the wait on arrival so a new spot is chosen at once. RECON
                // keeps the 2.5–4 s wait it was given.
                _objectiveReconNextTime = (_captureBehavior == AICaptureObjectiveBehavior.AI_CAPTURE_BEHAVIOR_ALWAYS_MOVE) ? 0.0f : _objectiveReconNextTime;

                setTarget((GameObject)null);
            }

            if (Time.time < _objectiveReconNextTime)
            {
                return;
            }

            _objectiveReconAction = false;
        }

        // The beacon objective is matched by its name string, and the ghost then follows the
        // beacon object instead of the objective.
        if (_beacon != null && _currentObjective.GetComponent<IObjectiveHandler>().GetName() == "OBJECTIVE_RETURN_TO_BEACON")
        {
            setTarget(_beacon);
        }
        else
        {
            // Move the Ghost close to the objective
            if ((this.transform.position - _currentObjectivePosition).sqrMagnitude < (1.0f * 1.0f))
            {
                setTarget((GameObject)null);
            }

            float squaredDistance = (this.transform.position - _currentObjective.transform.position).sqrMagnitude;
            float captureRange = objectiveHandler.GetCaptureRange();
            // Stops some way inside the capture radius. A capture range of 5 gives max(4, 2.75) =
            // 4, while a range of 3 gives max(2.4, 2.75) = 2.75.
            float stopRange = Mathf.Max(captureRange / 1.25f, 2.75f);

            if (squaredDistance < (stopRange * stopRange))
            {
                // Wandering requires a capture range above 3. Since stopRange is then below
                // captureRange, the Random.Range below always draws a distance strictly inside the
                // circle, beyond the stop range.
                if ((Time.time > _objectiveReconNextTime) && (captureRange > 3.0f))
                {
                    if (_captureBehavior != AICaptureObjectiveBehavior.AI_CAPTURE_BEHAVIOR_STAND)
                    {
                        _objectiveReconNextTime = Time.time + UnityEngine.Random.Range(2.5f, 4.0f);

                        Vector3 offsetDirection = Quaternion.AngleAxis(UnityEngine.Random.Range(0.0f, 360.0f), Vector3.up) * _currentObjective.transform.forward;
                        Vector3 positionOffset = offsetDirection * UnityEngine.Random.Range(stopRange, captureRange);

                        _objectiveReconTarget = _currentObjective.transform.position + positionOffset;

                        setTarget(_objectiveReconTarget);
                        _objectiveReconAction = true;
                    }
                    else
                    {
                        setTarget((GameObject)null);
                    }
                }
            }
            else
            {
                // Outside the stop range, the target is refreshed to the objective's current
                // position every 0.25–1.25 s, so a moving objective is tracked without
                // re-targeting every frame.
                if (Time.time > _setTargetObjectiveNextTime)
                {
                    _setTargetObjectiveNextTime = Time.time + UnityEngine.Random.Range(0.25f, 1.25f);

                    _currentObjectivePosition = _currentObjective.transform.position;
                    setTarget(_currentObjectivePosition);
                }
            }
        }

        // Check if there are enemies close to the ghost
        if ((getEnemyCountInArea(9.0f) > 1) || objectiveHandler.IsFinished())
        {
            finishCurrentAction();
        }
    }

	public void setGoalObjective(GameObject objectiveObject)
	{
		_goalObjective = objectiveObject;
	}

    public void setBeacon(GameObject beacon)
    {
        _beacon = beacon;
    }

    public void setGhostLevel(int ghostLevel)
	{
		_ghostLevel = ghostLevel;
	}

    /// <summary>
    /// While this is non-null it overrides every other decision in setGhostAction; passing null
    /// gives control back to the normal logic.
    /// </summary>
    public void setGoalAttackTarget(GameObject attackTarget)
    {
        _goalAttackTarget = attackTarget;
    }

    /// <summary>
    /// Exactly one handler runs per frame, picked by the action that setGhostAction left in place.
    /// </summary>
    private void executeCurrentAction()
	{
		switch(_currentAction)
		{
		case AIAction.AI_ACTION_IDLE:
		{
			ghostIdleAction();
		}
		break;
        case AIAction.AI_ACTION_STAND:
        {
            ghostStandAction();
        }
        break;
        case AIAction.AI_ACTION_ATTACK:
		{
			ghostAttackAction();
		}
		break;
		case AIAction.AI_ACTION_MOVE_TOWARDS_PLAYER:
		{
			ghostMoveTowardsPlayerAction();
		}
		break;
        case AIAction.AI_ACTION_RECON:
        {
			ghostReconAction();
		}
		break;
        case AIAction.AI_ACTION_RETREAT:
        {
            ghostRetreatAction();
        }
        break;
        case AIAction.AI_ACTION_DO_OBJECTIVE:
        {
            ghostDoObjective();
        }
        break;
        }
	}

	public void setPlayer(GameObject player)
	{
		_player = player;

        // Uses Unity's object-to-bool conversion, so both null and destroyed objects skip the
        // lookup.
        if (_player)
        {
            _playerHealthHandler = _player.GetComponent<HealthHandler>();
        }
	}

	// Update is called once per frame
	protected override void Update()
	{
        // Looks the player up by name every frame until it is found; until then the ghost does
        // nothing at all.
        if(_player == null)
        {
            GameObject player = GameObject.Find("Player");
            if (player == null)
            {
                return;
            }

            setPlayer(player);
        }

        // A dead or deactivated ghost skips decisions, skills and steering, but this check does
        // not stop any movement already under way.
        if (_healthHandler.isDead() || !_active)
        {
            return;
        }

		_distanceToPlayer = (_player.transform.position - this.transform.position).magnitude;

		setGhostAction();

        useSkills();

		executeCurrentAction();

        // Steering runs after the handler so it uses the destination chosen this frame.
        moveTowardsTarget();
        lookAtTheNearestTarget();
	}

    protected override void LateUpdate()
    {
        base.LateUpdate();

        // Auto-attack is switched on in Start, so this gate is what keeps the ghost from shooting
        // during any action other than ATTACK.
        GetComponent<PlayerShootingHandler>().setAllowAttack(_currentAction == AIAction.AI_ACTION_ATTACK);
    }

    /// <summary>
    /// When setTarget has left a destination, the ghost steers toward it through
    /// findMovementDirection. Otherwise it stops and faces its current forward direction.
    /// </summary>
    protected override void moveTowardsTarget()
    {
        if (movementVector != null)
        {
            Move(findMovementDirection((Vector3)movementVector), true);
        }
        else
        {
            _controller.Stop();
            _draggingTime = 0;
            _facingDirection = transform.forward;

            movementVector = null;
        }
    }

    /// <summary>
    /// Returns a horizontal heading toward destination. Line-of-sight work runs at most every 0.2
    /// s, and the cached heading is returned between checks. When the straight line is clear, the
    /// heading points directly at the destination. When it is blocked, the ghost follows Pathfinder
    /// waypoints and sidesteps nearby obstacles.
    /// </summary>
    private Vector3 findMovementDirection(Vector3 destination)
    {
        Vector3 origin = _collider.bounds.center;
        Vector3 directionToDestination = new Vector3(destination.x - origin.x, 0.0f, destination.z - origin.z);

        // Keep the previous movement direction unless we are going towards a different destination
        float pathDestinationSqrMagnitude = (_pathDestination - destination).sqrMagnitude;
        // A destination more than 1 unit from the one the path was built for counts as new, so the
        // cached heading is reset to point straight at it.
        if (pathDestinationSqrMagnitude > 1.0f)
        {
            _movementDirection = directionToDestination;
        }

        if (Time.time >= _losCheckNextTime)
        {
            _losCheckNextTime = Time.time + 0.2f;

            RaycastHit hit = new RaycastHit();

            // Check if there is something between the ghost and its destination
            float directionMagnitude = directionToDestination.magnitude;
            // The cast stops 1 unit short of the destination so that an object standing at the
            // destination does not count as blocking the way.
            if (Physics.SphereCast(origin, _sphereCastRadius, directionToDestination, out hit, directionMagnitude - 1.0f))
            {
                // Retrieve new path
                if ((pathDestinationSqrMagnitude > 1.0f) || _path == null || _path.Count == 0)
                {
                    _path = Pathfinder.Instance.findPath(origin, destination);
                    _pathDestination = destination;
                }

                // Check first path element
                if (_path != null && _path.Count > 0)
                {
                    if ((_path[0] - transform.position).sqrMagnitude < 1.0f)
                    {
                        _path.RemoveAt(0);
                    }
                }

                // Check second path element
                if (_path != null && _path.Count >= 2)
                {
                    // Skips a waypoint that is no longer worth reaching. For example, at (0,0)
                    // with waypoints (−2,0) and (0,4) and the destination at (0,8), going via the
                    // first costs 2 + 8.25 = 10.25 while going via the second costs 4 + 4 = 8, so
                    // the first is dropped.
                    float currentDistance = (transform.position - _path[0]).magnitude + (_path[0] - destination).magnitude;
                    float nextDistance = (transform.position - _path[1]).magnitude + (_path[1] - destination).magnitude;
                    if (nextDistance < currentDistance)
                    {
                        _path.RemoveAt(0);
                    }
                }

                // Use the path direction if exists
                if (_path != null && _path.Count > 0)
                {
                    directionToDestination = new Vector3(_path[0].x - origin.x, 0.0f, _path[0].z - origin.z);
                }

                // Try alternative movement directions
                float nonCollideableArea = 1.0f;
                bool hasCollidedDirect = Physics.SphereCast(origin, _sphereCastRadius, directionToDestination, out hit, nonCollideableArea);

                // A clear 1-unit probe toward the path or destination ends any previous sidestep,
                // so the turn side is chosen again from scratch.
                _freeRouteAngle = hasCollidedDirect ? _freeRouteAngle : 0.0f;

                // During a sidestep, the search starts from the last working heading so the ghost
                // keeps turning the same way around the obstacle.
                Vector3 tryMovementDirection = ((_freeRouteAngle != 0.0f) ? _movementDirection : directionToDestination);

                float angle = 0;
                for (int i = 0; i < 18; ++i)
                {
                    if (Physics.SphereCast(origin, _sphereCastRadius, tryMovementDirection, out hit, nonCollideableArea))
                    {
                        if (_freeRouteAngle == 0.0f)
                        {
                            // Mathf.Sign(0) is 1, so the steps run −20, +40, −60, … and rotate the
                            // heading cumulatively. The tried offsets are therefore −20°, +20°,
                            // −40°, +40°, and so on, alternating sides.
                            angle = ((Mathf.Abs(angle) + 20.0f) * -Mathf.Sign(angle));
                        }
                        else
                        {
                            // During a sidestep every step turns toward the remembered side: +20,
                            // +40, +60, … for cumulative offsets of 20°, 60°, 120°, and so on.
                            angle = ((Mathf.Abs(angle) + 20.0f) * Mathf.Sign(_freeRouteAngle));
                        }

                        tryMovementDirection = Quaternion.AngleAxis(angle, Vector3.up) * tryMovementDirection;
                    }
                    else
                    {
                        _movementDirection = tryMovementDirection;
                        // Only a real turn updates the remembered side; a clear first probe keeps
                        // the previous value.
                        _freeRouteAngle = (angle != 0.0f) ? angle : _freeRouteAngle;

                        return _movementDirection;
                    }
                }
            }
            else
            {
                _movementDirection = directionToDestination;

                return _movementDirection;
            }
        }

        // Reached between 0.2 s checks and when all 18 tries are blocked; in both cases the last
        // heading is reused.
        return _movementDirection;
    }
}
