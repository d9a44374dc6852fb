/*
 * Launches the rigidbody at a target along a ballistic arc. The peak height grows linearly with
 * horizontal distance, from minArcHeight up to maxArcHeight at maxDistance. The remaining
 * overrides return fixed values.
 */
using UnityEngine;

[RequireComponent (typeof(Rigidbody))]
public class PhysicsLauncher : MovementHandler
{
	#region Public Variables
	public float maxDistance;
	public float maxArcHeight;

	public float minArcHeight;
	#endregion

	#region Private Variables
	private float _arcHeight;
	#endregion

	#region Unity Functions
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
	#endregion


	#region Public Override Functions
	public override Vector3 getDirectionVector()
	{
		return Vector3.zero;
	}
	
	public override bool hasReachedTarget()
	{
		return false;
	}
	
	public override bool hasTarget()
	{
		return false;
	}
	
	public override void setTarget(GameObject target)
	{
		if(target != null)
		{
			setTarget(target.transform.position);	
		}
	}

	/// <summary>
	/// Uses the _arcHeight stored by setTarget, so setTarget must run first. With g 9.81, an arc of
	/// 2 and y of 0, each term is about 0.64 s, for a total of 1.28 s.
	/// </summary>
	public override float getTimeToTarget ()
	{
		// This is the time to rise _arcHeight at the launch vertical speed.
		float down = Mathf.Sqrt(2 * _arcHeight / Mathf.Abs(Physics.gravity.y));
		// This is the time to fall from an apex at |y| + _arcHeight down to height 0.
		float up = Mathf.Sqrt((Mathf.Abs(this.transform.position.y) + _arcHeight) / (0.5f * Mathf.Abs(Physics.gravity.y)));
		return up + down;
	}
	
	public override void setTarget(Vector3 target)
	{
		this.movementVector = target;

		float distance = Vector2.Distance(new Vector2(target.x, target.z),  
		                                  new Vector2(transform.position.x, transform.position.z));

		if (distance > this.maxDistance)
		{
			distance = this.maxDistance;
		}
		// With min 1, max 5 and maxDistance 20, a distance of 10 gives an arc of 3.
		this._arcHeight = minArcHeight + ((distance / maxDistance) * (maxArcHeight - minArcHeight));

		float down = Mathf.Sqrt(2 * _arcHeight / Mathf.Abs(Physics.gravity.y));

		Vector3 dirVector = (target - this.transform.position).normalized;	//Direction vector

		float fallTime = getTimeToTarget();
		// Horizontal speed uses the clamped distance, so the body covers at most maxDistance.
		float velocity = distance / fallTime;

		// A vertical speed of g * down, which equals sqrt(2g * _arcHeight), rises exactly
		// _arcHeight.
		this.GetComponent<Rigidbody>().velocity = new Vector3(dirVector.x * velocity, -Physics.gravity.y * down, dirVector.z * velocity);

		GetComponent<Rigidbody> ().angularVelocity = new Vector3 (Random.value * 10, Random.value * 10, Random.value * 10);
	}
	#endregion
}
