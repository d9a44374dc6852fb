/*
 * Scientist that runs base Start and Update, while targeting, attack reaction and kill have empty
 * bodies and do nothing.
 */
using UnityEngine;

public class ScientistAI : AIHandler {
    protected override void Start() {
        base.Start();
    }

    protected override void Update() {
        base.Update();
    }

    protected override void findTarget() {
    }
    
    protected override void attackedBy(GameObject attacker) {
    }

    protected override void kill() {
    }
}
