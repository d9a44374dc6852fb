/*
 * Shows a no-connection message whenever the connection manager reports no connection, using
 * either a native popup or the assigned in-game popup, and sends analytics events. Start chooses
 * the native path from a remote setting; Update polls every frame, and showPopup skips all work
 * while either popup is already open.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CheckInternetConnection : MonoBehaviour
{
    public  PopupHandler noConnectionPopup;
    public  bool checkConnectionInTheBackground = true;
    public  bool showNoConnectionPopup = true;
    private bool _showNativePopup;
    private bool _nativePopupShowing;
	private void Start()
    {
        // Defaults to false, which selects the in-game popup.
        _showNativePopup = SWRVE.GetResourceAttribute("InternetConnectionPopup", "ShowNativePopup", false);
    }

    private void Update ()
    {
        if(checkConnectionInTheBackground && !InternetConnectionManager.Instance.isConnected() && showNoConnectionPopup)
        {
            showPopup();
        }
    }

    /// <summary>
    /// Returns false only when popups are disabled, otherwise true even if a popup was already
    /// open.
    /// </summary>
    public bool showPopup(Action retryDelegate = null)
    {
        if(!showNoConnectionPopup)
        {
            return false;
        }

        // Nothing is shown or sent to analytics while the in-game or native popup is open.
        if(!noConnectionPopup.gameObject.activeSelf && !_nativePopupShowing)
        {
            if(_showNativePopup)
            {
                // Set before showing so later frames don't open another; either button clears it,
                // then calls the retry action.
                _nativePopupShowing = true;
                Utils.showNativePopup(Localizer.text("SYS_NO_CONNECTION_TITLE"), Localizer.text("SYS_NO_CONNECTION_MESSAGE"), Localizer.text("SYS_NO_CONNECTION_RETRY"), 
                    positiveButtonAction: () => { _nativePopupShowing = false; if(retryDelegate != null) retryDelegate(); },
                    negativeButtonAction: () => { _nativePopupShowing = false; if(retryDelegate != null) retryDelegate(); });
            }
            else
            {
                noConnectionPopup.ShowPopup(
                    Localizer.text("SYS_NO_CONNECTION_TITLE").ToUpper(),
                    Localizer.text("SYS_NO_CONNECTION_MESSAGE").ToUpper(),
                    "InternetConnectionCheckPopup",
                    Localizer.text("SYS_NO_CONNECTION_RETRY").ToUpper(),
                    positiveButtonAction: retryDelegate);
            }

			SWRVE.SendEvent("internet.connectionOff");
			SWRVE.SendUserAttributes();
        }

        return true;
    }
}
