/*
 * Deals continuous damage to Player-tagged colliders inside this object's trigger, at
 * DamagePerSecond scaled once at Start by the difficulty multiplier.
 */
using UnityEngine;

public class LaserHeatDamage : MonoBehaviour
{
    public float DamagePerSecond;

    private float scaledDamagePerSecond;

    // Use this for initialization
    void Start()
    {
        scaledDamagePerSecond = DamagePerSecond * GameData.Instance.getDamageDifficultyMultiplier();
    }

    void OnTriggerStay(Collider other)
    {
        if (other.tag == "Player")
        {
            HealthHandler health = other.GetComponent<HealthHandler>();
            // The rate is spread over physics steps: at 15 per second and 0.02 s per step, each
            // step deals 0.3.
            health.getHit(Vector3.zero, scaledDamagePerSecond * Time.deltaTime, DamageType.TYPE_DEFAULT, this.gameObject);
        }
    }
}
