/*
 * Plant enemy that drops its attack target as soon as the target leaves attack range; otherwise it
 * uses the base AI.
 */
using UnityEngine;

public class PlantAI : AIHandler {

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update() {
        base.Update();

        if (_attackHandler.getTarget() != null && !_attackHandler.isInAttackRange())
        {
            _attackHandler.setTarget(null);
        }
    }


    protected override void findTarget() {
        base.findTarget();
    }
}
