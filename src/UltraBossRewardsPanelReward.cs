/*
 * Holds one reward label whose text the rewards panel sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class UltraBossRewardsPanelReward : MonoBehaviour 
{
    public Text	RewardText;

	public void SetRewardText( string TextToSet )
	{
		RewardText.text = TextToSet;
	}
}
