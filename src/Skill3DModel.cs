/*
 * Links a Skill to its scene model and caches the model's child renderers. Initialize must run
 * first so that SetMaterial can swap the material on every renderer.
 */
using System;
using UnityEngine;


[Serializable]
public class Skill3DModel
{
	public Skill Skill;
	public GameObject Model;

	private Renderer[] renderers;

	public void Initialize()
	{
		renderers = Model.GetComponentsInChildren<Renderer>();
	}

	public void SetMaterial(Material material)
	{
		for (int i = 0; i < renderers.Length; ++i)
		{
			renderers[i].material = material;
		}
	}
}
