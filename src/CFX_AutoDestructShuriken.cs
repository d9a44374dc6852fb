/*
 * Polls the particle system every half second after each enable and, once neither it nor its
 * children have live particles, deactivates or destroys the whole game object.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
	public bool OnlyDeactivate;

	private void OnEnable()
	{
		ps = this.GetComponent<ParticleSystem>();
		// Started by name so it can be stopped by name; re-enabling fetches the component again
		// and starts a fresh poll.
		this.StartCoroutine("CheckIfAlive");
	}
    
	IEnumerator CheckIfAlive()
	{		
		while(ps!=null)
		{
			yield return new WaitForSeconds(0.5f);
			if(!ps.IsAlive(true))
			{
				if(OnlyDeactivate)
				{
					this.gameObject.SetActive(false);
				}
				else
					GameObject.Destroy(this.gameObject);

				break;
			}
		};		
	}

	private ParticleSystem ps;
}
