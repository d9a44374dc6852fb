/*
 * Clears the attached trail on every enable, discarding old segments.
 */
using UnityEngine;

public class ResetTrailRendererOnEnable : MonoBehaviour {

	protected virtual void OnEnable()
	{
		this.GetComponent<TrailRenderer>().Clear();
	}
   
}
