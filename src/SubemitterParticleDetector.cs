/*
 * A single persistent instance that scans all active particle systems every frame and records a
 * label for each one with sub-emitters enabled. Scene objects are labeled by scene name plus
 * hierarchy path, and clones by their own name marked as a prefab. subemitterParticles keeps a
 * system from being processed twice, and subemitterStrings gathers unique labels.
 */
using System.Collections.Generic;
using UnityEngine;

public class SubemitterParticleDetector : MonoBehaviour
{
	private static SubemitterParticleDetector _instance;

	public static SubemitterParticleDetector Instance => _instance;

	private ParticleSystem[] particleSystems;

	private List<ParticleSystem> subemitterParticles = new List<ParticleSystem>();

	public List<string> subemitterStrings = new List<string>();

	private void Awake()
	{
		// A second copy destroys its own game object, so the first one survives scene loads alone.
		if (_instance && _instance != this)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}

		_instance = this;
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	/// <summary>
	/// Builds a slash-separated path from the root down, for example Root/Ship/Exhaust.
	/// </summary>
	private string GetPath(Transform transform)
	{
		string text = transform.name;
		while (transform.parent != null)
		{
			transform = transform.parent;
			text = transform.name + "/" + text;
		}

		return text;
	}

	private void Update()
	{
		particleSystems = UnityEngine.Object.FindObjectsOfType(typeof(ParticleSystem)) as ParticleSystem[];
		ParticleSystem[] array = particleSystems;
		foreach (ParticleSystem particleSystem in array)
		{
			string text;
			if (!particleSystem.name.Contains("(Clone)"))
			{
				string name = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
				text = name + "/" + GetPath(particleSystem.transform);
			}
			else
			{
				text = particleSystem.name + " < PREFAB";
			}

			// Systems with sub-emitters off are not remembered, so they are checked again each
			// frame in case they get enabled later.
			if (!particleSystem.subEmitters.enabled || subemitterParticles.Contains(particleSystem))
			{
				continue;
			}

			subemitterParticles.Add(particleSystem);
			bool flag = false;
			foreach (string subemitterString in subemitterStrings)
			{
				if (subemitterString == text)
				{
					flag = true;
				}
			}

			if (!flag)
			{
				subemitterStrings.Add(text);
			}
		}
	}
}
