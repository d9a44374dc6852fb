/*
 * Runs every rendered image of this camera through one shared effect material, created by the
 * first instance to wake, and exposes it in a public field.
 */
using UnityEngine;

public class DropInSpaceEffect : MonoBehaviour
{
    static Material dropInSpaceMaterial;
    public Material ExposedMaterial;

    void Awake()
    {
        if (dropInSpaceMaterial == null) { 
            dropInSpaceMaterial = new Material(Shader.Find("Hidden/DropInSpaceShader"));
        }
    }

    void Start () {
        ExposedMaterial = dropInSpaceMaterial;
	}
	
	void OnRenderImage(RenderTexture source, RenderTexture destination) 
    {
		Graphics.Blit (source, destination, dropInSpaceMaterial);
	}
}
