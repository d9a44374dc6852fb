using UnityEngine;

/// <summary> CAMERA EFFECT ADD vignetting in IMAGE</summary>
[ExecuteInEditMode]
public class VignetteCameraEffect : MonoBehaviour
{
    public float intensity = 0;
    public float maskSize;
    public Texture2D maskOfEffect;
    public Color colorOfTheScreen;

    private Material material;

    private void Awake()
    {
        // Shader.Find only finds shaders included in the build; a null result leaves the effect
        // off.
        material = new Material(Shader.Find("Custom/VignetteShader"));
    }

    // Called by camera to apply image effect
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (intensity == 0 || material == null)
        {
            // While the effect is off the image is copied through unchanged.
            Graphics.Blit(source, destination);
            return;
        }

        // Property names must match those declared by the shader; a name it lacks is silently
        // ignored.
        material.SetFloat("_Power", intensity);
        material.SetFloat("_MaskSize", maskSize);
        material.SetColor("_Color", colorOfTheScreen);
        material.SetTexture("_MaskTex", maskOfEffect);
        Graphics.Blit(source, destination, material);
    }
}
