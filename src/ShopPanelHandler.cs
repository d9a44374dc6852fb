/*
 * Sends a store-entry event and the user attributes each time the shop panel is enabled.
 */
using UnityEngine;

public class ShopPanelHandler : MonoBehaviour {

	void OnEnable () {
        SendEventEnterStore();
	}

	void SendEventEnterStore () {
        SWRVE.SendEvent("menu.store");
        SWRVE.SendUserAttributes();
	}

}
