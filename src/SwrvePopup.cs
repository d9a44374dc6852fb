/*
 * Keeps a single persistent popup object across scene loads, destroying any later duplicates. On
 * start it registers SDK button and message listeners, giving the message listener the popup
 * canvas, and then hides that canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwrvePopup : MonoBehaviour
{
    public Canvas popupCanvas;
    private static bool created = false;

    private void Awake()
    {
        if (!created)
        {
            DontDestroyOnLoad(this.gameObject);
            created = true;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
        SwrveComponent.Instance.SDK.GlobalCustomButtonListener = new SwrveButtonListener();
        SwrveComponent.Instance.SDK.GlobalMessageListener = new SwrveMessageListener(popupCanvas);
        popupCanvas.gameObject.SetActive (false);
    }
}
