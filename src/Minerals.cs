/*
 * Holds a random mineral amount and shows it on an optional label. On collection it adds the
 * amount to the resource meter of the object named GameController, then destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class Minerals : MonoBehaviour
{
	public Text amountTxt;
	
	public float MineralAmount;
	
	public float MaxMinerals = 500;
	public float minMinerals = 10;
	
	GameObject gamecontroller;


	public void Start()
	{

		gamecontroller = GameObject.Find("GameController");
		MineralAmount = Random.Range(minMinerals,MaxMinerals);
		
		if (amountTxt)
		{
			amountTxt.text = string.Empty + MineralAmount;
		}
	}
	
	public void CollectMinerals()
	{
		gamecontroller.GetComponent<InventoryController>().resourceMeter += MineralAmount;
		Destroy(gameObject);
	}
	
}
