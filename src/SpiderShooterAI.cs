/*
 * Spider variant that requires a ShootingHandler, which Unity adds when this component is
 * attached.
 */
using UnityEngine;

[RequireComponent(typeof(ShootingHandler))]
public class SpiderShooterAI : SpiderAI {
    protected override void Start() {
        base.Start();
    }

    protected override void Update() {
        base.Update();
    }
}
