/*
 * Tracks one active use of a skill slot and its cooldown timing.
 */
using UnityEngine;

public class SkillInstance
{
	public float		timestamp;
	public GameObject	skillObject;
	public bool			isDead;
	public float		tempStamp = -1f;
	public float		ownCooldown = -1f;
}
