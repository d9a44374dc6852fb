using UnityEngine;

/// <summary>
/// On a window that covers the menu: while the window is active, the top bar (level, XP, name) is
/// drawn above it and stays clickable.
/// </summary>
public class LinkTopBarVisibility : MonoBehaviour {
	void OnEnable() {
		TopBarHandler topBar = FindObjectOfType<TopBarHandler>();
		if(topBar != null) {
			topBar.MoveToTop();
		}
	}

	void OnDisable() {
		TopBarHandler topBar = FindObjectOfType<TopBarHandler>();
		if(topBar != null) {
			topBar.RemoveFromTop();
		}
	}
}
