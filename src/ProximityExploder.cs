using UnityEngine;
using System.Collections;

/**
 * Similar to SelfExploder, except that instead of determining when it explodes via life timer, it determines when it explodes via distance to targets
 */
public class ProximityExploder : SelfExploder {
	public float detectionRange; // radius at which enemy is detected
	public HealthType detectionType; // what is the proximity tolerance e.g enemy, friendly, player etc
	public LineRenderer detectionLineRenderer; // used to show us the proximity detection range

	private float _detectionLineRadius;	
	private bool onGround;
	private RaycastHit[] hits;

	protected override void Start() {
		base.Start();
		if(detectionLineRenderer) {
			detectionLineRenderer.enabled = false;
			detectionLineRenderer.numPositions = 37;
		}
		// Replaces the base default of 1 with this skill's live-event bonus; explode() multiplies
		// it into every hit.
		damageLiveEventModifier = LiveEventsController.getLiveEventSkillDamageBonus (SkillIds.PLAYER_SKILL_FRAG_MINEFIELD);
	}
	
	protected override void Update() {
		
		// Determine the target to find
		GameObject target = null;
		// No target search happens before arming, so the mine cannot go off in the air or during
		// the first second after the arming collision.
		if(onGround) {
			target = LevelInfo.Instance.findClosestPriorityAdjusted(transform.position, false, detectionType, detectionRange);
		}
	
		// target to explode
		if(target != null) {
			explode();
		}
		base.Update();

		// draw line for detection range
		if(_isActive && detectionLineRenderer) {
			if(_detectionLineRadius < detectionRange) {
				// The ring grows at twice detectionRange per second and reaches full size in half
				// a second. Example: range 4 grows 8 units per second.
				_detectionLineRadius +=  detectionRange * Time.deltaTime * 2f;
				_detectionLineRadius = Mathf.Min(_detectionLineRadius, detectionRange);
			}

			detectionLineRenderer.enabled = true;
			// interpolate runs from 0 at activation to 1 at lifeTime, so the wave gets faster and
			// taller (up to 0.3) as the fuse runs out.
			float interpolate = (Time.time - _lifeStart) / lifeTime;
			Vector3[] points = Utils.getCirclePoints(
				_movementHandler && _movementHandler.movementVector.HasValue
					? _movementHandler.movementVector.Value
					: transform.position,
				_detectionLineRadius,
				36);

			//check whether to remove the wave effect or not
			if(drawLifeWarning) {
				//Apply a wave effect
				for(int i = 1; i < points.Length; ++i)
{
					points[i].y += Mathf.Sin(Time.time*10.0f*interpolate+i*3*interpolate)*0.3f*interpolate;
				}
			}
			// The wave skips index 0, which is then overwritten with the last point so the ring
			// closes without a gap.
			points[0] = points[points.Length-1];
			detectionLineRenderer.SetPositions(points);
		}
		if (onGround == false) {
			hits = Physics.RaycastAll (transform.position, Vector3.down, 10);
			foreach (RaycastHit hit in hits) {
				if (hit.collider.gameObject.layer == 12){
					GetComponent<Collider>().enabled = false;			
				}
				
			}

		}
	}

	/* All other functionality is the same as Self Exploder*/

	protected override void OnCollisionEnter(Collision collision) {
		// Only collisions on layer 8 start arming, and each such collision starts another
		// ArmProximity coroutine.
		if (collision.gameObject.layer == 8) {
			StartCoroutine(ArmProximity());
		}

		// Explode if hit something
		if(explodeOnCollision && onGround) {
			explode();
		}

		// If trigger on collision, mark as active
		if(triggerOnCollision && !_isActive && onGround) {		
			_isActive = true;
			_lifeStart = Time.time;
		}
	}

	//IEnumerator function that activates the proximity function of our mines.
	//This will prevent our mines from exploding early
	IEnumerator ArmProximity() {
		//Give a time in seconds before the proximity function kicks in
		yield return new WaitForSeconds(1);

		//Set to true in order to activate the proximity function
		onGround = true;
		//Set the projectiles layer to 2 so it explodes at collision
		this.gameObject.layer = 2;
	}
}
