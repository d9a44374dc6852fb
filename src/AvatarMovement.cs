/*
 * Moves the object one grid cell at a time. Releasing an arrow key steps it forward or back, or
 * turns it a quarter turn about the vertical axis.
 */
using UnityEngine;

public class AvatarMovement : MonoBehaviour {

	int cellSize = 1;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
		if (Input.GetKeyUp("up"))
		{
			MoveForward();
		}
		
		if (Input.GetKeyUp("down"))
		{
			MoveBackward();
		}
		
		if (Input.GetKeyUp("left"))
		{
			RotateLeft();
		}
		
		if (Input.GetKeyUp("right"))
		{
			RotateRight();
		}
		
		
	}
	
	void MoveForward()
	{	
		Vector3 dest = transform.position + transform.TransformDirection(Vector3.forward) * cellSize;
		// A step happens only when no collider lies within 0.1 units of the target cell's centre,
		// so occupied cells block movement.
		Collider[] cols = Physics.OverlapSphere(dest, .1f);
		if(cols.Length == 0)
			transform.Translate(Vector3.forward * cellSize);
	}
	
	void MoveBackward()
	{	
		Vector3 dest = transform.position + transform.TransformDirection(Vector3.forward) * -cellSize;
		Collider[] cols = Physics.OverlapSphere(dest, .1f);
		if(cols.Length == 0)
			transform.Translate(Vector3.forward * -cellSize);
	}
	
	void RotateLeft()
	{
		transform.Rotate(0, -90, 0); 
	}
	
	void RotateRight()
	{
		transform.Rotate(0, 90, 0); 
	}
}
