using System;

/// <summary>
/// Sets what the Android back button does next. The action is kept by GameData, whose
/// executeAndroidBackButtonAction the back-button handlers run, so both ways of setting it share
/// one slot. Needs no scene object: Instance is made on first use.
/// </summary>
public class AndroidBackButtonManager {
	private static AndroidBackButtonManager _instance;

	public static AndroidBackButtonManager Instance {
		get {
			if(_instance == null) {
				_instance = new AndroidBackButtonManager();
			}
			return _instance;
		}
	}

	/// <summary>
	/// action runs on the next back press; null clears it.
	/// </summary>
	public void SetAndroidBackButton(Action action) {
		GameData.Instance.setAndroidBackButtonAction(action);
	}

	public void ClearAndroidBackButton() {
		GameData.Instance.setAndroidBackButtonAction(null);
	}
}
