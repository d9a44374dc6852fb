/*
 * Shows the current coin count in the text field.
 */
using UnityEngine;
using UnityEngine.UI;
public class CurrencyUpdater : MonoBehaviour {

	/// <summary>
	/// -1 makes the first frame write any non-negative count.
	/// </summary>
	private int _coinsValue = -1;
	
	public Text coinsText;

	void Update () {
		if(_coinsValue!= GameData.Instance.getCoins()){
			_coinsValue = GameData.Instance.getCoins();
			coinsText.text =string.Empty + _coinsValue;
		}
	}
}
