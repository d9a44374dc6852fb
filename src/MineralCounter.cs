/*
 * Darkens the object's material toward black as its mineral count drains from a random start, and
 * untags the object once the count is empty.
 */
using UnityEngine;

public class MineralCounter : MonoBehaviour {
	
	
	public int mineralType;
	int startCount;
	[HideInInspector]
	public int mineralCount; 
	void Start ()
	{
		// Random.value lies in 0..1, so the start count is between 50 and 150.
		mineralCount = (int)(Random.value*100f+50f);
		startCount = mineralCount;
	}
	
	// Update is called once per frame
	void Update ()
	{
		float colorScale = ((float)(mineralCount))/((float)(startCount));
		GetComponent<MeshRenderer>().material.color = new Color(colorScale,colorScale,colorScale);
		
		if (mineralCount <=0)
		{
			gameObject.tag = "Untagged";
		}
	}
}
