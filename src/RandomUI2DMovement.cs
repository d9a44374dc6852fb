/*
 * Moves the object in a circle: each frame it steps along a velocity that turns clockwise by speed
 * radians per second and has length radius.
 */
using System;

using UnityEngine;

public class RandomUI2DMovement : MonoBehaviour
{
	private float angle;

	private float speed = (float)Math.PI * 0.4f;

	public float radius = 5f;

	public bool useOnCamera;

	private void Start()
	{
		// Integer Random.Range excludes the maximum, so this is always 1.
		float num = UnityEngine.Random.Range(1, 2);
		radius = (float)UnityEngine.Random.Range(3, 10);
		if (useOnCamera)
		{
			radius = 0.1f;
		}
		speed += num;
	}

	private void Update()
	{
		angle -= speed * Time.deltaTime;
		float num = Mathf.Cos(angle) * radius;
		float num2 = Mathf.Sin(angle) * radius;
		base.transform.Translate(new Vector2(num, num2) * Time.deltaTime);
	}
}
