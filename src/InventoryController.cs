using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows resourceMeter each frame. Minerals.CollectMinerals adds to it.
/// </summary>
public class InventoryController : MonoBehaviour {

	public Text resourceText;
	public float resourceMeter;
	
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
		resourceText.text = string.Empty + resourceMeter;
	}
}
