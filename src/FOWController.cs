/*
 * Eases an Image material's offset and colour toward public targets each frame on unscaled time;
 * LerpToEnd jumps straight to them.
 */
using UnityEngine;
using UnityEngine.UI;

public class FOWController : MonoBehaviour
{
	Material material;
	public float Offset;
	public Color Color;
	public float LerpFactor = 5f;
    public float DefaultLerpFactor = 5f;

	float lerpedOffset;
	Color lerpedColor;

	// Use this for initialization
	void Start () {
		material = GetComponent<Image>().material;
        // Overwrites any inspector value of DefaultLerpFactor with the starting LerpFactor.
        DefaultLerpFactor = LerpFactor;
	}
	
	// Update is called once per frame
	void Update () {
		// Eased values start at zero and transparent black.
		lerpedOffset = Mathf.Lerp(lerpedOffset, Offset, Utils.UnscaledDeltaLerp * LerpFactor);
		lerpedColor = Color.Lerp(lerpedColor, Color, Utils.UnscaledDeltaLerp * LerpFactor);

		material.SetFloat("_HOffset", lerpedOffset);
		material.SetColor("_Color", lerpedColor);
	}

	public void LerpToEnd()
	{
		lerpedOffset = Offset;
		lerpedColor = Color;

        material.SetFloat("_HOffset", lerpedOffset);
        material.SetColor("_Color", lerpedColor);
	}
}
