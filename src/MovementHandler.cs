/*
 * This is the base for movers. The setTarget overloads do nothing and isMoving returns true unless
 * overridden, while the reach, target, direction and timing queries must be implemented.
 */
using UnityEngine;

public abstract class MovementHandler : MonoBehaviour
{
    public float speed;
    public Vector3? movementVector = null;

    public virtual void setTarget(GameObject target) { }
    public virtual void setTarget(Vector3 target) { }
    public virtual bool isMoving() { return true; }

    public abstract bool hasReachedTarget();
    public abstract bool hasTarget();
    public abstract Vector3 getDirectionVector();
    public abstract float getTimeToTarget();
}
