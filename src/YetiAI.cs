/*
 * Yeti enemy whose overrides all forward to AIHandler, so it behaves like the base AI.
 */
using UnityEngine;

public class YetiAI : AIHandler {
    protected override void Start() {
        base.Start();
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

    protected override void kill() {
        base.kill();
    }
}
