/*
 * Marks a bestiary button as selected by swapping the colors of its background and icon. The
 * original colors are recorded once, by whichever of Start, select or deselect runs first. select
 * paints each image with the other's color, deselect restores them, and swapIcon changes the
 * sprite and whether the button can be pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class BestiaryButton : MonoBehaviour {
	
	public Image bgImage;
    public Image iconImage;
    
    private Color _iconColor;
    private Color _bgColor;
    
    private bool _initDone;

	// Use this for initialization
	void Start () {
		init();
	}
	
	void init(){
		if(!_initDone){
			_initDone = true;
			_bgColor = bgImage.color;
			_iconColor = iconImage.color;
		}
	}
	
    public void select(){
		init();
       iconImage.color = _bgColor;
       bgImage.color = _iconColor;
    }
    
    public void deselect(){
		init();
       iconImage.color = _iconColor;
       bgImage.color = _bgColor;
    }
    
    public void swapIcon(Sprite icon, bool disabled){
        iconImage.sprite = icon;
        GetComponent<Button>().interactable = !disabled;
    }
}
