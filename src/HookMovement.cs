using UnityEngine;
using System;

/**
 * Script used to generate and animate a spread/shrink line using LineRenderer component.
 */
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(LineRenderer))]
public class HookMovement : MonoBehaviour {
	private const float sinSpeed = 10f;
	//distance the line goes away from parent
	private float spreadingDistance;
	//time to spread line
	private float spreadingDuration;
	//time to shrink line after spreaded full lenght
	private float shrinkingDuration;
	//shrinking the line only to this distance. 0 = just shrink completely
	private float grabDistance;

	//event when pulling the player
	public Action<LineRenderer> OnPlayerGrab;
	
	//component
	private LineRenderer lineRenderer;
	private BoxCollider boxCollider;
	//parent reference
	private GameObject parent;
	//the vector in direction which is spreading/shrinking
	private Vector3 movementVector;

	//count of how many lines are to be drawn
	private int endNum;
	//count of how many lines are to be drawn when shrinking to grabDistance
	private int stopNum;

	private bool isSpreading = false;
	private bool isShrinking = false;

	//timestamp when spreading or shrinking started
	private float startTimestamp;

	//used for OnPlayerGrab event
	private bool isPulling = false;
	
	void Awake () {
		//get components
		lineRenderer = GetComponent<LineRenderer>();
		boxCollider = GetComponent<BoxCollider>();
	}
	
	/// <summary>
	/// Runs even while idle, so parent must be set by StartSpreading before this object is first
	/// active.
	/// </summary>
	void FixedUpdate () {
		//update GameObject and collider after animation updated the transform and lineRenderer
		setTransformPositionAndRotation();
		setColliderPosition();
	}
	
	void Update () {
		//update animation only when supposed to
		if(isSpreading) {
			spread();
		}
		if(isShrinking) {
			shrink();
		}
	}
	
	private void spread() {
		//check if spreading line is done
		if(Time.time - startTimestamp >= spreadingDuration) {
			//start shrinking animation
			startShrinking();
		}
		else {
			//animate sinus and distance to spread
			lineRenderer.numPositions++;
			
			// Sideways wobble grows with the vertex index (index 20 gives at most 2 units), while
			// depth lerps from 0 to spreadingDistance over spreadingDuration.
			lineRenderer.SetPosition(lineRenderer.numPositions - 1,
					new Vector3( Mathf.Sin(Time.time * sinSpeed) * lineRenderer.numPositions * 0.1f, 0.5f, 
							   	 Mathf.Lerp(0f, spreadingDistance, (Time.time - startTimestamp) / spreadingDuration)));
		}
	}
	
	private void shrink() {
		//check if shrinking line is done
		if(Time.time - startTimestamp >= shrinkingDuration) {
			//animation is done -> deactivate gameObject and reset lineRenderer (will be called again on next reactivate)
			lineRenderer.numPositions = 0;
			isShrinking = false;
			gameObject.SetActive(false);
		}
		else {
			//animate line vertex count to make the line shorter
			int numPositions = Mathf.RoundToInt(Mathf.Lerp(endNum, stopNum, (Time.time - startTimestamp) / shrinkingDuration));
			
			if(lineRenderer.numPositions != numPositions && numPositions >= 0) {
				lineRenderer.numPositions = numPositions;
			}
		}
	}
	
	private void startShrinking() {
		//reset timestamp and calculate count of line vertices for a shrink distance (if nessessary)
		startTimestamp = Time.time;
		endNum = lineRenderer.numPositions;
		// vertex share of the line matching grabDistance; with grabDistance 0 the line
		// shrinks to no vertices.
		stopNum = spreadingDistance != 0f ? Mathf.RoundToInt(endNum * grabDistance / spreadingDistance) : 0;
		
		isSpreading = false;
		isShrinking = true;
	}
	
	private void setTransformPositionAndRotation() {
		//set up position and rotation
		Vector3 pos = parent.transform.position + movementVector * 2f;
		pos.y = 0.5f;
		transform.position = pos;
		
		Vector3 rot = pos + movementVector;
		rot.y = pos.y;
		transform.LookAt(rot);
	}
	
	private void setColliderPosition() {
		//if vertices in lineRenderer, add/set collider accordingly
		if(lineRenderer.numPositions > 0) {
			boxCollider.center = lineRenderer.GetPosition(lineRenderer.numPositions - 1);
		}
	}
	
	/**
	 * Starting spreading line from GameObject in direction. Parent should be the aircraft.
	 */
	public void StartSpreading(GameObject parent, Vector3 movementVector) {
		//set movement vector in direction
		this.movementVector = movementVector;
		//make sure the y is 0.5f
		movementVector.y = 0.5f;
		
		//set parent GameObject
		this.parent = parent;
		//update transform and collider
		setTransformPositionAndRotation();
		
		//reset line to 0 vertices and timestamp
		startTimestamp = Time.time;
		lineRenderer.numPositions = 0;
		
		//spread
		isSpreading = true;
		isPulling = false;
	}
	
	/**
	 * Set time to spread line full length
	 */
	public void SetSpreadingDuration (float duration) {
		// Values are only taken while idle; a change during an animation is dropped with a
		// warning.
		if(isSpreading || isShrinking) {
			Debug.LogWarning("Don't change values while script is spreading or shrinking line");
		}
		else {
			spreadingDuration = duration;
		}
	}
	
	/**
	 * Set time to shrink line full length to position 0
	 */
	public void SetShrinkingDuration (float duration) {
		if(isSpreading || isShrinking) {
			Debug.LogWarning("Don't change values while script is spreading or shrinking line");
		}
		else {
			shrinkingDuration = duration;
		}
	}
	
	/**
	 * Set spreading line full length
	 */
	public void SetSpreadingDistance (float distance) {
		if(isSpreading || isShrinking) {
			Debug.LogWarning("Don't change values while script is spreading or shrinking line");
		}
		else {
			spreadingDistance = distance;
		}
	}
	
	/**
	 * Set shrinking line tow length
	 */
	public void SetGrabDistance (float distance) {
		if(isSpreading || isShrinking) {
			Debug.LogWarning("Don't change values while script is spreading or shrinking line");
		}
		else {
			grabDistance = distance;
		}
	}
	
	private void OnTriggerEnter(Collider collider) {
		//stop spreading if any collider triggers, except enemy 
		if(collider.tag.Equals("Player") && !isPulling) {
			if(OnPlayerGrab != null) {
				OnPlayerGrab(lineRenderer);
			}
			isPulling = true;
		}
		
		// Enemy and bullet colliders pass through; anything else makes a spreading line start
		// shrinking early.
		if(isSpreading && !isShrinking && !collider.tag.Equals("Enemy") && !collider.tag.Equals("Bullet")) {
			startShrinking();
		}
	}
}
