using UnityEngine;

/// <summary>
/// Walks an enemy after its target: closer when it is farther than maxDistance, away when it is
/// nearer than minDistance (a negative minDistance never backs off). A target position
/// (movementVector) comes before a target object and is dropped once reached. With a defend object
/// the unit only chases targets near that object and otherwise goes back to it.
/// </summary>
public class TargetChaseHandler : MovementHandler
{
    [Tooltip("Moves closer while the target is farther than this")]
    public float maxDistance = 1f;
    [Tooltip("Backs off while the target is nearer than this. Negative to never back off")]
    public float minDistance = -1f;
    [Tooltip("Leads a moving target only when reaching it takes longer than this many seconds")]
    public float timeCompensationLimit = 0.5f;
    [Tooltip("Leads a moving target by at most this many seconds of its movement")]
    public float maxTimeCompensation = 4f;
    [Tooltip("Walks only when facing within this many degrees of the way to go, else turns first. Negative for no limit")]
    public float maxAngleDelta = -1f;
    [Tooltip("Once started, a walk lasts at least this long")]
    public float minMovementTime = 0.25f;
    [Tooltip("A target out of sight counts as out of reach")]
    public bool requireLineOfSight;


    // Degrees per second the unit turns towards the way it goes.
    private const float TurnSpeed = 360f;
    // Targets farther than this from the defend object are left alone.
    private const float DefendRadius = 10f;

    private GameObject _target;
    private GameObject _defendObject;
    private Vector3 _direction;
    private bool _moving;
    private float _movementStart;

    public override void setTarget(GameObject target)
    {
        _target = target;
    }

    public override void setTarget(Vector3 target)
    {
        movementVector = target;
    }

    public void setDefendObject(GameObject defendObject)
    {
        _defendObject = defendObject;
    }

    void Update()
    {
        Vector3 destination;
        float keepMin;
        if (!getDestination(out destination, out keepMin))
        {
            stopMoving();
            return;
        }

        Vector3 offset = destination - transform.position;
        offset.y = 0f;
        float distance = offset.magnitude;

        bool tooFar = distance > maxDistance || (requireLineOfSight && !hasLineOfSight());
        bool tooClose = keepMin >= 0f && distance < keepMin;

        if (!tooFar && !tooClose)
        {
            // A position target is done once reached; a walk that just started goes on a little.
            if (movementVector != null && !isDefending())
            {
                movementVector = null;
            }
            if (!_moving || Time.time - _movementStart >= minMovementTime)
            {
                stopMoving();
                return;
            }
        }

        if (distance < 0.0001f)
        {
            stopMoving();
            return;
        }

        Vector3 wantedDirection = (tooClose ? -offset : offset).normalized;
        if (!_moving)
        {
            _moving = true;
            _movementStart = Time.time;
        }
        _direction = wantedDirection;

        transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(wantedDirection), TurnSpeed * Time.deltaTime);

        if (maxAngleDelta < 0f || Vector3.Angle(transform.forward, wantedDirection) <= maxAngleDelta)
        {
            float step = speed * Time.deltaTime;
            if (!tooClose && maxDistance >= 0f)
            {
                // Stops at the edge of maxDistance instead of overshooting it.
                step = Mathf.Min(step, distance - maxDistance);
            }
            transform.position += wantedDirection * Mathf.Max(step, 0f);
        }
    }

    /// <summary>
    /// Where to go: the position target, else the (led) target object, else the defend object.
    /// </summary>
    private bool getDestination(out Vector3 destination, out float keepMin)
    {
        keepMin = minDistance;
        destination = Vector3.zero;

        if (movementVector != null)
        {
            destination = movementVector.Value;
            return true;
        }

        if (hasTargetObject() && !isDefending())
        {
            destination = getLedTargetPosition();
            return true;
        }

        if (_defendObject != null)
        {
            destination = _defendObject.transform.position;
            keepMin = -1f;
            return true;
        }

        return false;
    }

    private bool hasTargetObject()
    {
        return _target != null && _target.activeInHierarchy;
    }

    /// <summary>
    /// True while a defend object keeps the unit from a target that is too far from it.
    /// </summary>
    private bool isDefending()
    {
        if (_defendObject == null)
        {
            return false;
        }
        if (!hasTargetObject())
        {
            return movementVector == null;
        }
        return (_target.transform.position - _defendObject.transform.position).magnitude > DefendRadius;
    }

    /// <summary>
    /// Aims where a moving target will be: its velocity times the time needed to get there, used
    /// only above timeCompensationLimit and capped at maxTimeCompensation.
    /// </summary>
    private Vector3 getLedTargetPosition()
    {
        Vector3 position = _target.transform.position;
        MovementHandler targetMovement = _target.GetComponent<MovementHandler>();
        if (targetMovement == null || speed <= 0f)
        {
            return position;
        }

        float time = (position - transform.position).magnitude / speed;
        if (time <= timeCompensationLimit)
        {
            return position;
        }
        time = Mathf.Min(time, maxTimeCompensation);
        return position + targetMovement.getDirectionVector() * targetMovement.speed * time;
    }

    private bool hasLineOfSight()
    {
        if (!hasTargetObject())
        {
            return true;
        }
        Collider ownCollider = GetComponent<Collider>();
        Vector3 origin = ownCollider ? ownCollider.bounds.center : transform.position;
        Collider targetCollider = _target.GetComponent<Collider>();
        Vector3 targetPosition = targetCollider ? targetCollider.bounds.center : _target.transform.position;
        RaycastHit hit;
        if (Physics.Raycast(origin, targetPosition - origin, out hit, (targetPosition - origin).magnitude))
        {
            return hit.collider.gameObject == _target || hit.collider.gameObject == gameObject;
        }
        return true;
    }

    private void stopMoving()
    {
        _moving = false;
        _direction = Vector3.zero;
    }

    public override bool isMoving()
    {
        return _moving;
    }

    public override bool hasTarget()
    {
        return movementVector != null || hasTargetObject();
    }

    public override bool hasReachedTarget()
    {
        return hasTarget() && !_moving;
    }

    public override Vector3 getDirectionVector()
    {
        return _direction;
    }

    public override float getTimeToTarget()
    {
        Vector3 destination;
        float keepMin;
        if (speed <= 0f || !getDestination(out destination, out keepMin))
        {
            return 0f;
        }
        return Mathf.Max((destination - transform.position).magnitude - Mathf.Max(maxDistance, 0f), 0f) / speed;
    }
}
