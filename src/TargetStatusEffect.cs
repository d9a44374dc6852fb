using UnityEngine;

/** 
 * Hit reaction to apply a status effect to a target when hit.
 * If add to bullet, need to add script to bullet first and then set bullet's reaction.
 * 
 * Suggestion: In Inspector, add SelfExplode script, and change the behaviour attribute to NONE so it effectively does nothing to the bullet, then hook up
 * the Start() function of SelfExplode.cs to call BulletHandler.setHitHandler<TargetStatusEffect>(); and select whatever status effect and duration/dps you want. 
 */
public class TargetStatusEffect : BulletHitReaction {
	public StatusEffectIds status;
	public float duration;
	public float dps;

	public override void react(GameObject target) {
		// Targets without a StatusEffectHandler are skipped silently, and the effect is always
		// applied with a null owner.
		if(target && target.GetComponent<StatusEffectHandler>()) {
			target.GetComponent<StatusEffectHandler>().applyStatusEffect(status, duration, dps, null);
		}
	}	
}
