using UnityEngine;

/* Instructions to create a new script for bullet reaction. 
1) Copy the SelfExploder script and rename the class and filename to what you want. 
2) In the new script, add the behavior after the "if(hit.transform != null)" block in the bool tryHit(RaycastHit hit) function. This behavior must act when the bullet hits something. 
3) In the Start function of the bullet's component you want to react to the bullets, add BulletHandler.setHitHandler<YourNewBehaviorClassName>(); Call this function will always remove any previous hit handler. 
4) That's it; your new behavior will add all the behavior before the "<YourNewBehaviorClassName>(); " call.
 
*/

/* Base class for any kind of hit reactions.
 * Not to be instantiated.
 * To change a bullet (any kind of bullet based on BulletHandler) hit reacion at runtime or at setup, simply call:
 * BulletHandler.setHitHandler({name of derived class}*       
 *
 * example: BulletHandler.setHitHandler<SelfExploder>();
 */
public abstract class BulletHitReaction : MonoBehaviour {
	/// <summary>
	/// Entry point for each derived reaction, given the object the bullet hit. DamageSplit and
	/// DamegeShotgun read a BulletHandler on this same GameObject, so they need one beside them.
	/// </summary>
	public abstract void react(GameObject target);
}
