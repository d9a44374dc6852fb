/*
 * Shows the rate-us popup with a spring scale-in and sends the Android back button to closePopup
 * while the popup is enabled. Both buttons end in closePopup, which records the popup as seen and
 * saves before hiding it.
 */
using UnityEngine;

public class RateUsPopupHandler : MonoBehaviour
{
    public GameObject PopupContainer;

    protected virtual void OnEnable()
    {
        GameData.Instance.setAndroidBackButtonAction(closePopup);
        
		iTween.ScaleFrom(gameObject, iTween.Hash("easeType", iTween.EaseType.spring, "scale", new Vector3 (2.5f, 2.5f, 2.5f), "time", 0.25f, "islocal", true, "movetopath", false));
    }
    
    void OnDisable()
    {
        GameData.Instance.setAndroidBackButtonAction(null);
    }
    
	public void RateUsButtonClicked()
    {
        // Opens the store page through the platform before the popup closes.
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.fennoren.outerpioneer");
        
        closePopup();
    }
    
    public void CloseButtonClicked()
    {
        closePopup();
    }
    
    void closePopup()
    {
        // The seen flag is set and saved on either button, so rating and dismissing count the same
        // way.
        GameData.Instance.SawRateUsPopup = true;
        GameData.Instance.savePlayerData();
        
        PopupContainer.SetActive(false);
    }
}
