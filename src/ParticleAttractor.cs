/*
 * Pulls a particle system's live particles toward a target transform after each frame's update.
 */
using UnityEngine;

public class ParticleAttractor : MonoBehaviour 
{
	[SerializeField] private Transform _attractorTransform;
	
	private ParticleSystem _particleSystem;
	private ParticleSystem.Particle[] _particles = new ParticleSystem.Particle[250]; // the maximum amount of particles ever emitted by a particle emitter at once
	
	public void Start() 
	{
		_particleSystem = GetComponent<ParticleSystem>();
	}
	
	public void LateUpdate() 
	{		
		if (_particleSystem.isPlaying) 
		{
			int count = _particleSystem.GetParticles(_particles);
			Vector3 targetPosition = _attractorTransform.position;
			for (int i = 0; i < count; i++) {
				// Each particle moves the fraction unscaledDeltaTime / remainingLifetime of its
				// gap, capped at 1, so it reaches the target as its life ends; e.g. a 0.02 s frame
				// with 0.5 s left moves it 4% of the way.
				_particles[i].position = _particles[i].position + (targetPosition - _particles[i].position) * Mathf.Min(Time.unscaledDeltaTime / _particles[i].remainingLifetime, 1f);
			}
			_particleSystem.SetParticles(_particles, count);
		}
	}
}
