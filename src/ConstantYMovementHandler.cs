using UnityEngine;

/// <summary>
/// This movement handler moves the object in the xz-plane but ignores any targets in the y-space.
/// </summary>
public class ConstantYMovementHandler:LinearMovementHandler {
    public float TargetYPos = 0.5f;
    public float posApproachSpeed = 1;

    protected override void FixedUpdate() {
        // Vertical movement is cleared before the base step, so the base class only moves the unit
        // across the plane.
        _direction.y=0;
        base.FixedUpdate();

        // Height moves at a fixed speed with no clamping, so it can overshoot TargetYPos by up to
        // one step and then oscillate around it. The 0.001 tolerance stops it from reacting to
        // tiny differences.
        if (Mathf.Abs(transform.position.y-TargetYPos)>0.001f) {
            float targetY = transform.position.y;
            if (transform.position.y>TargetYPos) { //Approach y-target
                targetY-=posApproachSpeed*Time.fixedDeltaTime;
            }
            else {
                targetY+=posApproachSpeed*Time.fixedDeltaTime;
            }
            transform.position=new Vector3(transform.position.x,targetY,transform.position.z);
        }
    }

    public override void setTarget(Vector3 target) {
        //Filter out y-value
        movementVector=new Vector3(target.x,0,target.z);

        // The direction is measured on the flat plane, so a target above or below the unit has no
        // effect on its heading.
        _direction=(movementVector.Value-new Vector3(transform.position.x,0,transform.position.z)).normalized;
        _direction.y=0;
    }

}
