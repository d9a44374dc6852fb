// Stand-in for the Swrve Unity SDK's SwrveComponent: the MonoBehaviour that holds the SDK object.
// Scenes are not written here, so Instance makes a persistent holder object when none exists.
using UnityEngine;

public class SwrveComponent : MonoBehaviour
{
    private static SwrveComponent instance;

    public SwrveSDK SDK = new SwrveSDK();

    public static SwrveComponent Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<SwrveComponent>();
                if (!instance)
                {
                    GameObject holder = new GameObject("SwrveComponent");
                    DontDestroyOnLoad(holder);
                    instance = holder.AddComponent<SwrveComponent>();
                }
            }
            return instance;
        }
    }

    private void Awake()
    {
        if (!instance) instance = this;
    }

    // The SDK sends what is still queued when the component goes away (the game also calls it).
    public void OnDestroy()
    {
        SDK.SendQueuedEvents();
    }
}
