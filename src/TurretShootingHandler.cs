/*
 * Subclasses ShootingHandler without adding or overriding any members.
 */
using UnityEngine;

public class TurretShootingHandler : ShootingHandler{
}
