/*
 * Pushes fog colours, radius and shadow colour into global shader properties on request, and the
 * player position every frame.
 */
using UnityEngine;

public class FogShaderHelper : MonoBehaviour {

    public Transform player;

	public FogShaderHelper() {
		
	}

	public void SetSpecs(FogSpecs specs)
    {
		Shader.SetGlobalColor ("_colorEdge", specs.fogEdge);
		Shader.SetGlobalColor ("_colorCenter", specs.fogCenter);
		Shader.SetGlobalFloat ("_FogRadius", specs.fogRadius);
		Shader.SetGlobalColor ("_ShadowColor",specs.ShadowColor);
		// Set here too so shaders have it before the next Update.
		Shader.SetGlobalVector ("_playerpos", player.transform.position);

	}

	// Update is called once per frame
	void Update () {
		Shader.SetGlobalVector ("_playerpos", player.transform.position);
	}
}
