using UnityEngine;

public class CameraSettings : MonoBehaviour {

	// Set the quality settings of the camera

	void Awake()
	{
		// Runs in Awake so quality settings are in place before any Start.
		QualityManager.CalculateQualitySettings();
	}

	void Start () 
	{
		
	}
}
