/*
 * Shows a live event's title and entrance fee in a popup and, when the player presses start,
 * charges the fee before handing the event to LiveEventsController.playLiveEvent. Setup must be
 * called before startClicked, because the start path reads the stored event.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiveEventsEntrancePopupHandler : MonoBehaviour {

    public Text Title;
    public Text entranceFeeValue;
    public Image entranceFeeCurrencyIcon;
    public Sprite currencyCoinIcon;
    public Sprite currencyGemIcon;

    LiveEvent _liveEvent;

    /// <summary>
    /// While the popup is open, the Android back button closes it; OnDisable clears that action
    /// again.
    /// </summary>
    void OnEnable()
    {
        GameData.Instance.setAndroidBackButtonAction(() => gameObject.SetActive(false));
    }

    void OnDisable()
    {
        GameData.Instance.setAndroidBackButtonAction(null);
    }

    public void Setup (LiveEvent Event)
    {
        _liveEvent = Event;

        Title.text = Localizer.text(_liveEvent.eventType);
        entranceFeeValue.text = _liveEvent.entranceFeeCost.ToString();
        entranceFeeCurrencyIcon.sprite = (_liveEvent.entranceFeeCurrency == GameCurrency.GEMS) ? currencyGemIcon : currencyCoinIcon;
    }

    public void startClicked()
    {
        StartLiveEventMode();
    }

    /// <summary>
    /// A fee of 0 or less skips charging, saving and the purchase report. If the balance is short,
    /// the not-enough message is shown and the popup stays open. For a currency other than coins or
    /// gems, nothing is spent but the data is still saved and reported.
    /// </summary>
    void StartLiveEventMode()
    {
        if(_liveEvent.entranceFeeCost > 0)
        {
            if(_liveEvent.entranceFeeCurrency == GameCurrency.COINS)
            {
                if (GameData.Instance.getCoins() >= _liveEvent.entranceFeeCost)
                {
                    GameData.Instance.spendCoins(_liveEvent.entranceFeeCost);
                }
                else
                {
                    GameData.Instance.notEnoughCoinsForPurchase();
                    return;
                }
            }
            else if (_liveEvent.entranceFeeCurrency == GameCurrency.GEMS)
            {
                if (GameData.Instance.getGems() >= _liveEvent.entranceFeeCost)
                {
                    GameData.Instance.spendGems(_liveEvent.entranceFeeCost);
                }
                else
                {
                    GameData.Instance.notEnoughGemsForPurchase();
                    return;
                }
            }
            GameData.Instance.savePlayerData();
            // Reported as "HC" for gems and "SC" for any other currency.
            SWRVE.SendPurchase("Horde_EntranceFee", (_liveEvent.entranceFeeCurrency == GameCurrency.GEMS)?"HC":"SC", _liveEvent.entranceFeeCost, 1);
        }

        LiveEventsController.Instance.playLiveEvent(_liveEvent);
        // The popup closes after the hand-off, even if playLiveEvent returned early.
        gameObject.SetActive(false);
    }
}
