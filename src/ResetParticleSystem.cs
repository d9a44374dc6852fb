/*
 * On reset, rewinds the particle system's playback time to zero, looking up and caching the
 * component on first use.
 */
using UnityEngine;

public class ResetParticleSystem : MonoBehaviour, IResetable {
	
	private ParticleSystem _particles;

	public void reset(){
		if (_particles == null) {
			_particles = GetComponent<ParticleSystem> ();
		}
		_particles.time = 0;
	}
}
