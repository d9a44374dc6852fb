/*
 * Boss action that fires NumberOfShots volleys, ShootInterval seconds apart. Each volley is a
 * regular-polygon ring of pooled bullets around the boss. The bullets are reparented under a fresh
 * parent object, which TimedDestroy removes after 10 seconds. That parent either follows the boss
 * or travels toward a predicted intercept point, and it can also spin. The coroutine runs on
 * LevelController.Instance because a ScriptableObject cannot host coroutines, and callActionEnded
 * fires after the last volley.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewBossAction", menuName = "Config/BossActions/BulletPatternShootAction")]
public class BulletPatternShootAction : BossAction {

    public PoolIds ProjectileId = PoolIds.POOLED_BOSS_DESERT_BULLET;
 
    public int NumberOfShots = 4;
    public int PatternBulletsCount = 3;
    public float PatternRadius = 3f;
    public int PatternSidesCount = 3;
	public float PatternStartingAngle = 0f;
	public bool StickToParent = false;
	public float PatternRotationSpeed = 0f;

    public float BulletsSpeed = 6;
    public float ShootInterval = 1;
    public float BulletDamage = 6;

    private GameObject bulletsPoolParent;
    private Coroutine bulletShootCoroutine;
    private List<GameObject> bulletsStickedToParent = null;
    private float scaledBulletDamage;

    /// <summary>
    /// Vector3.Angle is unsigned from 0 to 180, so a target at +x or at -x both add 90 degrees on
    /// top of PatternStartingAngle.
    /// </summary>
    private List<GameObject> generateRegularPolygonBulletsPattern(GameObject parent, GameObject target = null)
    {
    	target = (target == null) ? parent : target;

    	// calculate an angle between the world forward vector and the target direction to apply to the BulletPatternsGenerator
    	var parentForward = Vector3.forward;
    	var targetDirection = target.transform.position - parent.transform.position;
    	var rotationFromTarget = Vector3.Angle(targetDirection, parentForward);
    	var rotation = PatternStartingAngle + rotationFromTarget;
    	
    	var bulletsPattern = BulletPatternsGenerator.GenerateRegularPolygonBulletsPattern(parent.transform.position, PatternRadius, PatternSidesCount, PatternBulletsCount, rotation, ProjectileId);
		for(int i = 0; i < bulletsPattern.Count; ++i)
		{
            var bul = bulletsPattern[i].GetComponent<BulletHandler>();
            // Bullets start with speed 0. They move only through the parent objects built in
            // actionCoroutine.
            bul.init(0, 0, scaledBulletDamage, DamageType.TYPE_DEFAULT, parent.GetComponent<AttackHandler>());
            // A lifetime of 10 matches the 10-second destroy delay on the volley parent.
            bul.maxLife = 10;
		}
		return bulletsPattern;
    }

    public override void Initialize()
    {
        createPool(ProjectileId);
    }

    public override void StartAction(GameObject parent, GameObject target = null)
    {
        // Damage is scaled by difficulty once per StartAction and shared by every volley.
        scaledBulletDamage = BulletDamage * GameData.Instance.getDamageDifficultyMultiplier();
        bulletShootCoroutine = LevelController.Instance.StartCoroutine(actionCoroutine(parent, target));
    }

    private IEnumerator actionCoroutine(GameObject parent, GameObject target = null)
    {
    	var shotIndex = 0;
        while(shotIndex < NumberOfShots)
        {
            var bullets = generateRegularPolygonBulletsPattern(parent, target);
            GameObject bulletsParent = new GameObject("BulletsParent");
            bulletsParent.transform.position = parent.transform.position;

            // The volley parent is turned toward the player, not toward the passed target.
            var rotation = Vector3.Angle(LevelController.Instance.player.transform.position - parent.transform.position, Vector3.forward);
            bulletsParent.transform.Rotate(Vector3.up, rotation);

            if(bulletsPoolParent == null)
            {
                // The pool container is looked up by name once, then cached in this field for
                // later volleys.
                bulletsPoolParent = GameObject.Find("PoolContainer_PoolIds"); //hardcoded becasue the id or type of the pool shooting the bullets is unknown
            }


            var destroyComponent = bulletsParent.AddComponent<TimedDestroy>();
            destroyComponent.DestroyDelay = 10f;
            destroyComponent.TargetParent = bulletsPoolParent;
 
            for(var bulletIndex = 0; bulletIndex < bullets.Count; bulletIndex++)
            {
				bullets[bulletIndex].transform.SetParent(bulletsParent.transform, true);
            }

            // A sticking volley follows the boss. Only the latest volley's bullets are kept for
            // the death callback, and a callback is added for each volley.
            if(StickToParent)
            {
                var followObjectPositionComponent = bulletsParent.AddComponent<FollowObjectPosition>();
                followObjectPositionComponent.TargetTransform = parent.transform;
                bulletsStickedToParent = new List<GameObject>(bullets);
                parent.GetComponent<HealthHandler>().addOnDeathCallback(this.destroyBulletsStickedToParent);
            }
            else if(BulletsSpeed > 0f)
            {
                var movementHandler = target.GetComponent<MovementHandler>();
                var initialPosition = parent.transform.position;
                var currentVelocity = Vector3.zero;

                // The intercept assumes the shooter is stationary and the target moves at speed
                // times its direction.
                var firstOrderInterceptProjection = ShootInterception.FirstOrderIntercept(
                    initialPosition,
                    currentVelocity,
                    BulletsSpeed,
                    target.transform.position,
                    movementHandler.speed * movementHandler.getDirectionVector()
                );

                var targetCurrentPosition = target.transform.position;
                // The aim point is randomly placed between the intercept and the target's current
                // position. For example, 0.5 aims halfway between them.
                var randomProjectionDirection = Vector3.Lerp(firstOrderInterceptProjection, targetCurrentPosition, Random.Range(0f, 1f));

                var linearMovementHandler = bulletsParent.AddComponent<LinearMovementHandler>(); 
                linearMovementHandler.speed = BulletsSpeed;
                linearMovementHandler.setTarget(randomProjectionDirection);
            }

            if(Mathf.Abs(PatternRotationSpeed) > 0f)
            {
                // An extra child at the boss position becomes the pivot, so the spinning bullets
                // orbit that point.
                var rotationTargetObject = new GameObject("RotationParent");
                rotationTargetObject.transform.position = parent.transform.position;
                rotationTargetObject.transform.SetParent(bulletsParent.transform, true);

                for(var bulletIndex = 0; bulletIndex < bullets.Count; bulletIndex++)
                {
                    bullets[bulletIndex].transform.SetParent(rotationTargetObject.transform, true);
                }

                var rotationParent = rotationTargetObject.AddComponent<CFX2_AutoRotate>();
                rotationParent.speed = new Vector3(0f, PatternRotationSpeed, 0f);
            }
            
            yield return new WaitForSeconds(ShootInterval);
            ++shotIndex;
        }
        callActionEnded();
    }

    public override void AnimationEvent(string param)
    {
    }

    public override void StopAction()
    {
        if(bulletShootCoroutine != null)
            LevelController.Instance.StopCoroutine(bulletShootCoroutine);
    }

    private void destroyBulletsStickedToParent()
    {
        if(bulletsStickedToParent != null)
        {
        	for(var bulletIndex = 0; bulletIndex < bulletsStickedToParent.Count; bulletIndex++)
        	{
        		// When the boss dies, its stuck bullets have their lifetime cut to 1.
        		bulletsStickedToParent[bulletIndex].GetComponent<BulletHandler>().maxLife = 1f;
        	}
        }
    }
}
