using UnityEngine;
using System.Collections.Generic;

/**
 * Changes a bullet's behaviour to split so damage is shared between several targets in an area. Original damage is divided between the number of the targets.
 */
public class DamageSplit : BulletHitReaction {
	public float radius;
	public float maxTargets;
	[Tooltip("Percentage of the original damage left")]
	public float damagePercentage;

	public override void react(GameObject target) {
		BulletHandler bullet = gameObject.GetComponent<BulletHandler>();
		// Every target that is hit takes this same amount; damage is scaled, not divided by the
		// hit count. Example: 100 damage at 0.5 gives 50 to each target.
		float dmg = bullet.damage * damagePercentage;
		DamageType dmgType = bullet.getDmgType();
		GameObject owner = bullet.getOwner();
		List<ObjectInfo> objects = LevelInfo.Instance.getObjectsInArea(target.transform.position, radius);
		// Each pass removes one random candidate. The loop ends after maxTargets non-friendly hits
		// or when no candidates are left. Friendlies are removed without counting.
		for(int i = 0; i < maxTargets && objects.Count > 0; ++i) {
			int randomTarget = Random.Range(0, objects.Count);
			// is Friendly
			if(objects[randomTarget].healthHandler.type == HealthType.TYPE_FRIENDLY) {
				--i; // don't hit the object, substract 1 to counter loop increment as we don't want friendlies to count
			} else {
				objects[randomTarget].healthHandler.getHit(
					Vector3.zero, // Supporting knockback direction here would require us to specify either a direction (which complicates shotgun+explosive mechanics) or get to the hit reaction to pass in the bullet speed vector (which changes the react() signature to accept the bulletspeed vector)  
					dmg,
					dmgType,
					owner,
					false
				);
			}
			objects.RemoveAt(randomTarget);
		}
	}
}
