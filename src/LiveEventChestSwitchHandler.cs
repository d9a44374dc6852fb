/*
 * Shows or hides chest objects by index or by id. The second half of Chests pairs with
 * ChestsOpened, whose animation is posed at a set time. All chests are hidden on start and again
 * on disable.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiveEventChestSwitchHandler : MonoBehaviour
{
	public GameObject[] Chests;
	public GameObject[] ChestsOpened;
	public float[] ChestsOpenedTimePoints;
	public string[] Ids;
	public Texture[] RenderTextures;

	public void SetChest( int  Index, bool State)
	{
		Chests[Index].SetActive(State);
		// Example: with 6 chests, index 4 poses ChestsOpened[1] at ChestsOpenedTimePoints[1].
		if(Index >= Chests.Length / 2)
		{
			int index = Index - Chests.Length / 2;
			Animation animation = ChestsOpened[index].GetComponent<Animation>();
			animation.clip.SampleAnimation(ChestsOpened[index],ChestsOpenedTimePoints[index]);
		}
	}

	public int SetChestByName( string Name, bool State )
	{
		for (int i = 0; i < Ids.Length; i++)
		{
			// The first id that contains the name, ignoring case, wins; the method returns -1 if
			// none does.
			if ( Ids[i].ToLower().Contains( Name.ToLower() ) )
			{
				SetChest (i, State);
				return (i);
			}
		}
		return -1;
	}

	public void HideAllChests()
	{
		for(int i = 0; i < Chests.Length; i++)
		{
			Chests[i].SetActive(false);
		}
	}
	
	public void OnDisable()
	{
		HideAllChests();
	}

	public void Start()
	{
		HideAllChests();
	}
}
