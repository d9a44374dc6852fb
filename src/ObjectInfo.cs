/*
 * Groups a GameObject with its health, status, attack, objective and AI handlers and its collider
 * radius.
 */
using UnityEngine;

public struct ObjectInfo
{
    public GameObject obj;
    public HealthHandler healthHandler;
    public StatusEffectHandler statusEffectHandler;
    public AttackTarget attackTarget;
    public AttackHandler attackHandler;
    public IObjectiveHandler objectiveHandler;
    public AIHandler aiHandler;
    public float colliderRadius;
}
