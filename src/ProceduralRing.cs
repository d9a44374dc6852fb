/*
 * Draws a circle in the local XZ plane with a LineRenderer added in Start. Update rebuilds the
 * points only when Radius has changed by more than 0.01 since the last rebuild. It pushes colour
 * and thickness every frame, and enabling or disabling the component shows or hides the line.
 */
using UnityEngine;

public class ProceduralRing : MonoBehaviour
{
    [Tooltip("Radius used e.g. in animations, the 'base' radius")]
    public float ReferenceRadius = 1f;

    [Tooltip("Current radius of ring")]
    public float Radius = 1f;

    [Tooltip("Current thickness of ring")]
    public float Thickness = 0.1f;

    [Tooltip("Current color of ring")]
    public Color Color = Color.white;

    LineRenderer lineRenderer;
    /// <summary>
    /// The circle is split into 48 segments; the extra position closes the loop.
    /// </summary>
    const int outlineQuality = 48;

    private float prevRadius = 0.1f;

    void OnEnable()
    {
        var line = GetComponent<LineRenderer>();
        // OnEnable runs before Start, so the LineRenderer may not exist yet on the first enable.
        if (line != null)
        {
            line.enabled = true;
        }
    }

    void OnDisable()
    {
        var line = GetComponent<LineRenderer>();
        if (line != null)
        {
            line.enabled = false;
        }
    }

    // Use this for initialization
    void Start()
    {
        lineRenderer = gameObject.AddComponent<LineRenderer>();
        lineRenderer.numPositions = outlineQuality + 1;

        //generate points on a circle
        for (int i = 0; i <= outlineQuality; i++)
        {
            // Angles start at +Z and turn toward +X. For example, i = 12 gives angle π/2 and the
            // point (Radius, 0, 0). i = 48 repeats the point at i = 0, which closes the ring.
            float angle = i * 1f / outlineQuality * Mathf.PI * 2;
            float x = Mathf.Sin(angle);
            float z = Mathf.Cos(angle);
            lineRenderer.SetPosition(i, new Vector3(x, 0, z) * Radius);
        }

        lineRenderer.material = new Material(Shader.Find("Unlit/ColorOnly"));
        lineRenderer.material.SetColor("_Color", Color);
        // Only a start value; Update replaces it with Thickness on every frame.
        lineRenderer.widthMultiplier = 0.1f;
        lineRenderer.useWorldSpace = false;

        // Snaps the ring to its parent's origin.
        this.transform.localPosition = Vector3.zero;
    }

    void Update()
    {
        //expensive generating mesh every frame, only do it on need
        if (Mathf.Abs(Radius - prevRadius) > 0.01f)
        {
            prevRadius = Radius;
            for (int i = 0; i <= outlineQuality; i++)
            {
                float angle = i * 1f / outlineQuality * Mathf.PI * 2;
                float x = Mathf.Sin(angle);
                float z = Mathf.Cos(angle);
                lineRenderer.SetPosition(i, new Vector3(x, 0, z) * Radius);
            }
        }
        lineRenderer.material.SetColor("_Color", Color);
        // Colour and thickness are cheap to set, so they follow the public fields every frame
        // without a change check.
        lineRenderer.widthMultiplier = Thickness;
    }

    /// <summary>
    /// Changes the radius of the ring
    /// </summary>
    /// <param name="value">The new radius of the ring</param>
    public void updateRadius(float value)
    {
        // The ring only redraws on the next Update, and only if the change exceeds 0.01.
        Radius = value;
    }
}
