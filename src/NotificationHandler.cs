/*
 * Gives a notification icon an endless wobble and pulse with iTween, and shows the icon only while
 * IsNotificationActive returns true. Subclasses override that check; NotificationCounter also
 * calls it to decide which notifications to count.
 */
using UnityEngine;


public class NotificationHandler : MonoBehaviour
{
    public GameObject NotificationImage;

    protected virtual void Awake()
    {
        // Starting at -10 degrees lets the ping-pong to +10 swing symmetrically around upright.
        NotificationImage.transform.rotation = Quaternion.Euler(0.0f, 0.0f, -10.0f);
        iTween.RotateTo(
            NotificationImage,
            new System.Collections.Hashtable()
            {
            {"z", 10.0f},
            {"time", 0.5f},
            {"islocal", true},
            {"looptype", iTween.LoopType.pingPong },
            {"easetype", iTween.EaseType.easeInOutSine }
            });
        iTween.ScaleTo(
            NotificationImage,
            new System.Collections.Hashtable()
            {
            {"scale", new Vector3(0.8f, 0.8f, 0.8f)},
            {"time", 0.75f},
            {"islocal", true},
            {"looptype", iTween.LoopType.pingPong },
            {"easetype", iTween.EaseType.easeInOutSine }
            });
    }

    public virtual bool IsNotificationActive()
    {
        return true;
    }

    protected virtual void Update()
    {
        // Runs every frame, so the icon follows any change in the overridden condition
        // immediately.
        NotificationImage.SetActive(IsNotificationActive());
    }
}
