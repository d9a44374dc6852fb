/*
 * Turns off emission on every particle system under this object when it is enabled. One frame
 * later it turns emission back on and restarts each system together with its children.
 */
using UnityEngine;
using System.Collections;

public class CFX_ShurikenThreadFix : MonoBehaviour 
{

	private ParticleSystem[] systems;

	void OnEnable()
	{
		systems = GetComponentsInChildren<ParticleSystem>();

		for(int i = 0; i<systems.Length; i++) // disable all emission
		{
			ParticleSystem.EmissionModule emission = systems[i].emission;
			emission.enabled = false;
		}

		StartCoroutine("WaitFrame");
	}

	IEnumerator WaitFrame()
	{
		yield return null;
		for(int i = 0; i<systems.Length; i++) // enables emission and run the particles.
		{
			ParticleSystem.EmissionModule emission = systems[i].emission;
			emission.enabled = true;
			systems[i].Play(true);
		}
	}


}
