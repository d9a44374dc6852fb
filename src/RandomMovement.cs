/*
 * Every 0.3 s, points the object's TargetChaseHandler at a random spot within 4 units horizontally
 * of where it started.
 */
using UnityEngine;

public class RandomMovement : MonoBehaviour
{
	TargetChaseHandler targetChaseHander;
	Vector3 initialPosition;
	
	protected virtual void Start()
	{
		targetChaseHander = GetComponent<TargetChaseHandler>();
		initialPosition = transform.position;

		StartCoroutine(updateDefendTarget());
	}
	
	System.Collections.IEnumerator updateDefendTarget()
	{
		while (true)
		{
			Vector3 randomOffset = UnityEngine.Random.insideUnitSphere * 4f;
			randomOffset.y = 0;
			// With int arguments the upper bound is exclusive, so each distance is 2 or 3.
			targetChaseHander.minDistance = UnityEngine.Random.Range(2, 4);
			targetChaseHander.maxDistance = UnityEngine.Random.Range(2, 4);
			targetChaseHander.setTarget(initialPosition + randomOffset);
			transform.position += new Vector3(0,0,.0001f);
			yield return new WaitForSeconds(.3f);
		}
	}
}
