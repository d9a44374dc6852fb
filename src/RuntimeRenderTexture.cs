using UnityEngine;
using UnityEngine.UI;

public class RuntimeRenderTexture : MonoBehaviour
{
	///NORMAL 2D RenderTexture
	public RenderTexture tempTexture;
	public Camera RenderCamera;
	public RawImage outPutImage;

	/// <summary>
	/// The texture is sized to the screen at Awake, with a 16-bit depth buffer, and is not resized
	/// later.
	/// </summary>
	private void Awake()
	{
		int width = Screen.width;
		int height = Screen.height;

		//Create a Temporary RenderTexture
		tempTexture = new RenderTexture(width, height, 16, RenderTextureFormat.ARGB32);
		////Assign the RenderTexture as the target for the Render Camera
		RenderCamera.targetTexture = tempTexture;
		//Assign the RenderTexture as the texture for the RawImage
		outPutImage.texture = (Texture)tempTexture;
	}

	// Update is called once per frame
	void Update()
	{
	
	}

	void OnDisable()
	{
	  
	}
}
