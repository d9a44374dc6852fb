/*
 * Gorilla enemy using the base AI, except that while the highest completed level is -1 it sets
 * movement speed 3 and run animation speed 1.
 */
using UnityEngine;

public class GorillaAI : AIHandler {
    protected override void Start() {
        base.Start();
        if (GameData.Instance.getHighestCompletedLevel() == -1)
        {
            _movementHandler.speed = 3.0f;
            runAnimationSpeed = 1.0f;
        }    
    }

    protected override void Update() {
        base.Update();
    }

    protected override void findTarget() {
        base.findTarget();
    }
    
    protected override void attackedBy(GameObject attacker) {
        base.attackedBy(attacker);
    }

    protected override void kill() 
    {
        base.kill();
    }
    
}
