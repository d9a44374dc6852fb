/*
 * Animates a digger rig toward target angles and an arm extension set on its public fields. Start
 * records the targets as the current values and saves each arm segment's local z. Each frame,
 * Update eases the current values toward the targets, clamps the vertical angle and the arm
 * distance, rotates the rotor, and pushes the arm segments out along z.
 */
using System.Collections.Generic;
using UnityEngine;

public class LaserDigger : MonoBehaviour
{
	[Header("Parts Setup")]
	public GameObject					Root;
	public GameObject					Rotor;
	public List<GameObject>				Arm;

	[Header("Runtime Params")]
	public float						HorizontalAngle;
	public float						VerticalAngle;
	public float						ArmDist;

	[Header("Runtime Constraints")]
	public Vector2						VerticalAngleMinMax;
	public Vector2						ArmDistMinMax;

	private float						curHorizontalAngle;
	private float						curVerticalAngle;
	private float						curArmDist;

	/// <summary>
	/// Scales the per-frame easing factor. At 60 fps, t is about 0.083.
	/// </summary>
	private float						motionPower						= 5.0f;

	private List<float>					savedLocalZs					= new List<float>();    // to work with local arms hierarchy

	void Start ()
	{
		curHorizontalAngle				= HorizontalAngle;
		curVerticalAngle				= VerticalAngle;
		curArmDist						= ArmDist;

		for (int i = 0; i < Arm.Count; ++i)
		{
			savedLocalZs.Add(Arm[i].transform.localPosition.z);
		}
	}

	void Update ()
	{
		// SmoothStep with a small t moves each value a fraction of the way toward its target every
		// frame. The horizontal angle is not clamped.
		curHorizontalAngle				= Mathf.SmoothStep(curHorizontalAngle, HorizontalAngle, Time.deltaTime * motionPower);
		curVerticalAngle				= Mathf.SmoothStep(curVerticalAngle, VerticalAngle, Time.deltaTime * motionPower);
		curArmDist						= Mathf.SmoothStep(curArmDist, ArmDist, Time.deltaTime * motionPower);

		curVerticalAngle				= Mathf.Clamp(curVerticalAngle, VerticalAngleMinMax.x, VerticalAngleMinMax.y);
		curArmDist						= Mathf.Clamp(curArmDist, ArmDistMinMax.x, ArmDistMinMax.y);

		// Rotation is set in world space: pitch from the vertical angle and yaw from the
		// horizontal angle.
		Rotor.transform.rotation		= Quaternion.Euler(curVerticalAngle, curHorizontalAngle, 0.0f);
		// Index 0 is not moved. Each later segment sits at its saved z plus the arm distance, with
		// y forced to 0. For example, saved z 2 and distance 3 give 5.
		for (int i = 1; i < Arm.Count; ++i)
		{
			GameObject subArm			= Arm[i];

			Vector3 lp					= subArm.transform.localPosition;

			subArm.transform.localPosition = new Vector3(lp.x,
				0.0f,
				savedLocalZs[i] + curArmDist);
		}
	}
}
