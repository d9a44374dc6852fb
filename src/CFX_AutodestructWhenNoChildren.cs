using UnityEngine;

public class CFX_AutodestructWhenNoChildren : MonoBehaviour
{
	// Update is called once per frame
	void Update ()
	{
		// Checked every frame, so an object that starts with no children is destroyed at once.
		if(transform.childCount==0)
			GameObject.Destroy(this.gameObject);
	}
}
