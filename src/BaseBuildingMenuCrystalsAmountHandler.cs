/*
 * Shows the player's crystal count in a text label. When a new amount is set, it also plays
 * currency effects and, if a shine material is assigned, swaps the icon to that material for 1.5
 * seconds.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class BaseBuildingMenuCrystalsAmountHandler : MonoBehaviour
{
	private BaseCurrencyEffectsHandler BaseCurrencyEffects;

	public Text CrystalsAmount;

	public GameObject IconObject;

	public Material ShineMaterial;

	public void Awake()
	{
		BaseCurrencyEffects = GetComponent<BaseCurrencyEffectsHandler>();
	}

	private void Start()
	{
		CrystalsAmount.text = GameData.Instance.getCrystals().ToString();
	}

	public void ActivateShine()
	{
		BaseCurrencyEffects.CurrencySpecialParticles();
		IconObject.GetComponent<Image>().material = ShineMaterial;
		// Invoke finds DeactivateShine by its name string, so renaming that method would leave the
		// shine in place.
		Invoke("DeactivateShine", 1.5f);
	}

	private void DeactivateShine()
	{
		IconObject.GetComponent<Image>().material = null;
	}

	public void SetAmount(int NewAmount, bool NoParticles = false)
	{
		if (!NoParticles)
		{
			BaseCurrencyEffects.CurrencyAmountIncreased();
		}
		// ActivateShine plays its own special particles, so a shine still emits particles even
		// when NoParticles is true.
		if (ShineMaterial != null)
		{
			ActivateShine();
		}
		CrystalsAmount.text = NewAmount.ToString();
	}

	public GameObject GetIconObject()
	{
		return IconObject;
	}
}
