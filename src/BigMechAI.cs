/*
 * Adds a charged laser to the piloted mech. When the mech is not attacking, has a target aimed
 * within 2.5 degrees, and is past its cooldown, it freezes its handlers and draws a beam plus a
 * growing ring at the locked point for laserAttackDelay seconds. It then spawns a pooled explosion
 * there. While the laser runs, base Update is skipped, so death is checked here.
 */
using UnityEngine;

public class BigMechAI : PilotedMechAI
{
	public float laserAttackCooldown;
	public float laserAttackDelay;

	public PoolIds laserExplosion;
	
	public LineRenderer primaryLineRenderer;
	public LineRenderer secondaryLineRenderer;
	public int secondaryLinePoints;

	// STATE
	private Vector3? _laserTarget;
	/// <summary>
	/// Holds the laser's start time while it charges and its end time afterwards, so the cooldown
	/// counts from the end.
	/// </summary>
	private float _laserStamp;
	private bool _laserAttackActive;

	private ShootingHandler _shootingHandler;
    private bool isPoolCreated = false;

    protected override void Start()
	{
		base.Start();
		primaryLineRenderer.gameObject.SetActive(true);
		secondaryLineRenderer.gameObject.SetActive(true);
		primaryLineRenderer.numPositions = 2;
		primaryLineRenderer.enabled = false;
		secondaryLineRenderer.numPositions = secondaryLinePoints + 1;
		_shootingHandler = GetComponent<ShootingHandler>();

        if(!isPoolCreated)
        {
	        PoolSpecs specs = ListConfig<PoolSpecs, PoolIds>.getSpecs(laserExplosion);
	        specs.poolSize = specs.initialPoolSize;
	        ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(specs);
			isPoolCreated = true;
        }

		if(isPoolCreated)
		{
			// Draws one explosion from the newly filled pool and deactivates it right away.
			GameObject projectile = ListConfig<PoolSpecs, PoolIds>.getFromPool(laserExplosion);
			projectile.SetActive(false);
		}
	}

	void startLaserAttack()
	{
		_laserAttackActive = true;
		_attackHandler.rotatedTransform.LookAt(_attackHandler.getTarget().transform);
		_laserTarget = _attackHandler.getTarget().transform.position;
		stopAnimation();
		_attackHandler.enabled = false;
		_movementHandler.enabled = false;
		primaryLineRenderer.enabled = true;
		primaryLineRenderer.SetPosition(0, _shootingHandler.bulletSpawn.position);
		primaryLineRenderer.SetPosition(1, _laserTarget.Value);
		secondaryLineRenderer.enabled = true;
	}

	void endLaserAttack()
	{
		_laserStamp = Time.time;
		_laserAttackActive = false;
		_attackHandler.enabled = true;
		_movementHandler.enabled = true;
		primaryLineRenderer.enabled = false;
		secondaryLineRenderer.enabled = false;
		_laserTarget = null;
	}

	protected override void Update()
	{
		if (!_laserAttackActive && !_attackHandler.isAttacking() && _attackHandler.getTarget() != null
			&& Time.time - _laserStamp > laserAttackCooldown && _attackHandler.getCurrentAngle() < 2.5f)
		{
			startLaserAttack();
			// Overwrites the stamp with the start time, because the charge progress is measured
			// from it.
			_laserStamp = Time.time;
		}
		if (_laserAttackActive)
		{
			// progress runs from 0 to 1 over the delay, widening the beam up to 0.1 and the ring
			// up to a radius of 3. For example, a delay of 2 s at 1 s in gives width 0.05 and
			// radius 1.5.
			float progress = (Time.time - _laserStamp) / laserAttackDelay;
			float width = progress * 0.1f;
			primaryLineRenderer.startWidth = primaryLineRenderer.endWidth = width;
			secondaryLineRenderer.SetPositions(Utils.getCirclePoints(_laserTarget.Value + Vector3.up * 0.25f, progress * 3, secondaryLinePoints));
			if (Time.time - _laserStamp > laserAttackDelay && isPoolCreated)
			{
				ListConfig<PoolSpecs, PoolIds>.getFromPool(laserExplosion).transform.position = _laserTarget.Value;
				endLaserAttack();
			}
			if (_healthHandler.isDead())
			{
				endLaserAttack();
				kill();
			}
		}
		else
		{
			base.Update();
		}
	}

	public override void reset()
	{
		base.reset();
		// The cooldown restarts from the reset time, so a reused mech cannot fire at once.
		_laserStamp = Time.time;
		_laserAttackActive = false;
		primaryLineRenderer.enabled = false;
		secondaryLineRenderer.enabled = false;
	}
}
