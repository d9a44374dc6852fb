using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Answers whether the device can reach the internet. Needs no scene object: Instance is made on
/// first use.
/// </summary>
public class InternetConnectionManager {
	private static InternetConnectionManager _instance;

	public static InternetConnectionManager Instance {
		get {
			if(_instance == null) {
				_instance = new InternetConnectionManager();
			}
			return _instance;
		}
	}

	public bool isConnected() {
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	/// <summary>
	/// Coroutine for the caller to run: after one frame, calls onConnected when the device is
	/// online and onNotConnected otherwise. Either may be null.
	/// </summary>
	public IEnumerator checkConnection(Action onConnected, Action onNotConnected) {
		yield return null;

		if(isConnected()) {
			if(onConnected != null) {
				onConnected();
			}
		} else if(onNotConnected != null) {
			onNotConnected();
		}
	}
}
