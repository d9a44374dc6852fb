/*
 * Fills one item slot of a special offer. A coin item shows the coin icon, its amount and its
 * sprite; a gem item does the same with the gem icon. Any other item hides the amount and, if a
 * render parent exists, shows the render image and enables only the child whose name matches the
 * item's asset name.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopSpecialOfferItemHandler : MonoBehaviour {
	public Text HeaderText;
	public Text CurrencyAmountText;
	public Image CoinsIcon;
	public Image GemsIcon;
	public Image MainIcon;

	public GameObject RenderObjectsParent;
	public RawImage RenderImage;

	public void SetShopItem (ShopItem shopItem) {
		HeaderText.text = shopItem.GetLocalizedName ();
		// Coins are checked first, so an item with both coins and gems is shown as coins.
		if (shopItem.CoinsAmount > 0) {
			CoinsIcon.gameObject.SetActive (true);
			GemsIcon.gameObject.SetActive (false);
			CurrencyAmountText.gameObject.SetActive (true);
			CurrencyAmountText.text = shopItem.CoinsAmount + " ";
			if (RenderObjectsParent) {
				RenderObjectsParent.SetActive (false);
			}
			RenderImage.gameObject.SetActive (false);
			MainIcon.gameObject.SetActive (true);
			MainIcon.sprite = shopItem.ShopTileSprite;
		} else if (shopItem.GemsAmount > 0) {
			CoinsIcon.gameObject.SetActive (false);
			GemsIcon.gameObject.SetActive (true);
			CurrencyAmountText.gameObject.SetActive (true);
			CurrencyAmountText.text = shopItem.GemsAmount + " ";
			if (RenderObjectsParent) {
				RenderObjectsParent.SetActive (false);
			}
			RenderImage.gameObject.SetActive (false);
			MainIcon.gameObject.SetActive (true);
			MainIcon.sprite = shopItem.ShopTileSprite;
		} else {
			// Without a render parent, the render image and main icon keep whatever visibility
			// they had before.
			if (RenderObjectsParent) {
				RenderObjectsParent.SetActive (true);
				RenderImage.gameObject.SetActive (true);
				MainIcon.gameObject.SetActive (false);
				for (int i = 0; i < RenderObjectsParent.transform.childCount; i++) {
					Transform renderChild = RenderObjectsParent.transform.GetChild (i);
					// The match is an exact, case-sensitive name comparison, and every
					// non-matching child is hidden.
					renderChild.gameObject.SetActive (shopItem.name.Equals (renderChild.name));
				}
			}
			CurrencyAmountText.gameObject.SetActive (false);
		}
	}
	
}
