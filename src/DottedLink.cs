/*
 * Draws a link by giving this object a shared quad mesh and a new material whose shader receives
 * the Begin-to-End vector.
 */
using UnityEngine;

public class DottedLink : MonoBehaviour
{
	public Vector3 Begin, End;
	public float Gap = 1.3f;

	static Mesh smartQuad = null;

	// Use this for initialization
	void Start () {
		if (smartQuad == null) 
		{
			smartQuad = Resources.Load<Mesh>("Models/smartQuad");
			// Enlarged bounds stop frustum culling from hiding the quad.
			smartQuad.bounds = new Bounds(Vector3.zero, Vector3.one * 100f);
		}

		this.gameObject.AddComponent<MeshFilter>().mesh = smartQuad;

		Material mat = new Material(Shader.Find("Unlit/LinkShader"));
		mat.SetVector("_Target", End - Begin);

		MeshRenderer mr = this.gameObject.AddComponent<MeshRenderer>();
		mr.material = mat;
	}
	
}
