using UnityEngine;
using System.Collections.Generic;

/**
 * Changes a bullet's behaviour to share dmg with targets around upto a max of number of targets, mainly used for shotgun bullets that explode
 */
public class DamegeShotgun : BulletHitReaction {
	public float radius;
	public float maxTargets;

	public override void react(GameObject target) {
		BulletHandler bullet = gameObject.GetComponent<BulletHandler>();
		float splitTargets = 0;
		float splitDmg;
		DamageType dmgType = bullet.getDmgType();
		GameObject owner = bullet.getOwner();
		List<ObjectInfo> objects = LevelInfo.Instance.getObjectsInArea(target.transform.position, radius);
		// Find which are friendlies and remove them from the potential targets list
		List<ObjectInfo> friendlyObjects = new List<ObjectInfo>();
		foreach(ObjectInfo o in objects) {
			if(o.healthHandler.type == HealthType.TYPE_FRIENDLY) {
				friendlyObjects.Add(o);
			}
		}
		// Friendlies should have been all added to the friendly objects list, so now execute a for loop to remove them from the total objects inorder to make sure
		// that we don't wrongly update size later
		for(int j = 0; j < friendlyObjects.Count && friendlyObjects.Count > 0; ++j) {
			objects.Remove(friendlyObjects[j]);
		}
		// before splitting the dmg, we need to make sure that the amount of objects are not less than the max targets allowed
		if(objects.Count <= maxTargets) {
			// With no non-friendly targets this divides by zero, but splitTargets becomes 0, so
			// nobody is hit.
			splitDmg = bullet.damage / objects.Count;
			splitTargets = objects.Count;
		} else {
			splitDmg = bullet.damage / maxTargets;
			splitTargets = maxTargets;
		}

		// Targets are taken in list order, not at random, and all of them get the same fixed
		// knockback vector.
		for(int i = 0; i < splitTargets && objects.Count > 0; ++i) {
			objects[0].healthHandler.getHit(
				Vector3.forward * 10f, // Supporting knockback direction here would require us to specify either a direction (which complicates shotgun+explosive mechanics) or get to the hit reaction to pass in the bullet speed vector (which changes the react() signature to accept the bulletspeed vector)  
				splitDmg,
				dmgType,
				owner,
				false
			);
			objects.RemoveAt(0);
		}
	}
}
