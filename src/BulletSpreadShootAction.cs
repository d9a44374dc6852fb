/*
 * Boss action that fires one fan of pooled bullets for each PatternBulletsCount entry,
 * ShootInterval seconds apart, with each entry giving that fan's bullet count. For example, {3, 5}
 * fires three bullets, then five. The coroutine runs on LevelController.Instance, and
 * callActionEnded fires after the last fan.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewBossAction", menuName = "Config/BossActions/BulletSpreadShootAction")]
public class BulletSpreadShootAction : BossAction {

    public PoolIds ProjectileId = PoolIds.POOLED_BOSS_DESERT_BULLET;
 
    public int[] PatternBulletsCount = new[] {3};

    public float BulletsSpeed = 6;
    public float ShootInterval = 1;
    public float AngularSpread = 15f;
    public float BulletSpawnDistance = 4f;
    public float BulletDamage = 6;

    private Coroutine bulletShootCoroutine;
    private float scaledBulletDamage;

    private void generateSpreadBulletsPattern(GameObject parent, GameObject target, int count)
    {
        target = (target == null) ? parent : target;
		var attackHandler = parent.GetComponent<AttackHandler>();
    	for(var bulletIndex = 0; bulletIndex < count; ++bulletIndex)
    	{
    		var spreadBulletObject = ListConfig<PoolSpecs, PoolIds>.getFromPool(ProjectileId);

			var bulletHandler = spreadBulletObject.GetComponent<BulletHandler>();
			bulletHandler.init(BulletsSpeed, 0, scaledBulletDamage, DamageType.TYPE_DEFAULT, attackHandler);

			// The fan is centred on the target direction. With a spread of 15, three bullets go at
			// -15, 0 and 15 degrees, and four at -22.5, -7.5, 7.5 and 22.5.
			var angle = bulletIndex * AngularSpread - (count - 1) * AngularSpread / 2;
			var direction = Quaternion.Euler(0, angle, 0) * (target.transform.position - parent.transform.position);
			// The aim point is the boss position plus the rotated offset, which is as long as the
			// distance to the target, raised by 0.5.
			var projectionDirection = parent.transform.position + direction + Vector3.up * 0.5f;

    		// Bullets appear BulletSpawnDistance out along their own direction, at a fixed height
    		// of 0.5.
    		var bulletOrigin = parent.transform.position + direction.normalized * BulletSpawnDistance;
    		bulletOrigin.y = 0.5f;
    		spreadBulletObject.transform.position = bulletOrigin;


		    var movementHandler = spreadBulletObject.GetComponent<MovementHandler>();
		    if (movementHandler)
		    {
		    	movementHandler.setTarget(projectionDirection);
		    }
    	}
    }

    public override void Initialize()
    {
        createPool(ProjectileId);
    }

    public override void StartAction(GameObject parent, GameObject target = null)
    {
        scaledBulletDamage = BulletDamage * GameData.Instance.getDamageDifficultyMultiplier();
       	bulletShootCoroutine = LevelController.Instance.StartCoroutine(actionCoroutine(parent, target));
    }

    private IEnumerator actionCoroutine(GameObject parent, GameObject target = null)
    {
    	var shotIndex = 0;
        while(shotIndex < PatternBulletsCount.Length)
        {
            generateSpreadBulletsPattern(parent, target, PatternBulletsCount[shotIndex]);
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
}
