/*
 * Marks an object as a possible attack target and holds two inspector-set integer priorities used
 * when choosing targets.
 */
using UnityEngine;

public class AttackTarget : MonoBehaviour
{
	[Tooltip("Priority value used when finding a target. Distance directly reduces priority.")]
	public int defaultPriority = 0;
	[Tooltip("Priority values used when deciding if target should be changed when attacked.")]
	public int attackerPriority = 0;
}
