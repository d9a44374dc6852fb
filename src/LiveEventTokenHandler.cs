/*
 * Fills a token badge from the price list specs for the token id: the rarity label, the amount
 * shown as a percentage, and colours taken from the specs.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiveEventTokenHandler : MonoBehaviour
{
	public Image FrameImage;
	public Image HighliteImage;
	public Text AmountText;
	public Text RarityText;
    public GameObject Glow;

	public void SetUp( PriceListIds TokenId, int Amount )
	{
		PriceListSpecs Specs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(TokenId);

		RarityText.text  = Specs.getRarityString();

		AmountText.text = Amount.ToString() + "%";

        Glow.SetActive( false );
        // Glow ends up shown for every id except the one whose value is 0.
        if( (int)TokenId != 0 )
        {
            Glow.SetActive( true );
        }

		FrameImage.color = Specs.mediumColor;
		// Adding 0.25 per channel lightens the text against the frame; for example, (0.4, 0.2,
		// 0.6) becomes (0.65, 0.45, 0.85).
		AmountText.color = Specs.mediumColor + new Color(0.25f, 0.25f, 0.25f);
		RarityText.color = Specs.mediumColor + new Color(0.25f, 0.25f, 0.25f);
		HighliteImage.color = Specs.lightColor;
        Glow.GetComponent<Image>().color = Specs.lightColor;
	}
}
