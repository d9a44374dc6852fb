/*
 * Static wrapper over the Facebook Unity SDK. It initializes or activates the app, logs in with
 * read permissions, refreshes the access token, and stores the user's id in GameData.
 * OnFBSDKInitialized is raised at most once. CheckAutoLogin raises it directly when there is no
 * usable session, or the token refresh callback raises it after fetching the profile.
 */
using Facebook.Unity;
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// For Facebook Unity SDK
/// </summary>
public static class FBManager {
	public static bool IsFirstLogIn = false;
	public static bool IsInLoginState = false;
	public static bool IsLoggedIn {
		get {
			return FB.IsLoggedIn;
		}
	}
	public static bool IsInitialized {
		get {
			return FB.IsInitialized;
		}
	}

	/// <summary>
	/// Starts as an empty delegate so invoking it with no subscribers does not throw.
	/// </summary>
	public static System.Action OnFBSDKInitialized = delegate() {};
	private static bool fbSDKInitializedEventRaised = false;

	// DELEGATES
	private static InitDelegate initDelegate;
	private static HideUnityDelegate hideDelegate;
	private static FacebookDelegate<IAccessTokenRefreshResult> refreshTokenDelegate;
	private static FacebookDelegate<ILoginResult> loginCallback;
	private static FacebookDelegate<IGraphResult> graphCallbackProfilePicture;

	// VARIABLES
	//quick test for login fb
	public static bool AutoLoginDebugBool = false;

	/// <summary>
	/// An SDK that is already initialized is only activated. Otherwise SetInit activates the app
	/// once Init completes.
	/// </summary>
	public static void InitFaceBookManager()
	{
		if(Facebook.Unity.FB.IsInitialized)
		{
			Facebook.Unity.FB.ActivateApp ();
		}
		else
		{
			Facebook.Unity.FB.Init (SetInit, OnHideHG, null);
		}
	}

	private static void SetInit()
	{
		Facebook.Unity.FB.ActivateApp ();
	}

	private static void OnHideHG(bool isGameShow)
	{

	}

	public static void CheckAutoLogin()
	{
		// A refresh is tried only when a stored id, a connection and an SDK session all exist.
		// Otherwise the session is logged out, the stored id is cleared, and the event is raised
		// at once.
		if(GameData.Instance.GetPlayerFaceBookID() != string.Empty && InternetConnectionManager.Instance.isConnected() && Facebook.Unity.FB.IsLoggedIn)
		{
			Facebook.Unity.FB.Mobile.RefreshCurrentAccessToken(RefreshCallback);
		}
		else
		{
			FBlogout ();

			// EVENT
			RaiseInitializationEvent();
		}
	}

	private static void RaiseInitializationEvent()
	{
		// The flag keeps a second CheckAutoLogin or refresh from raising the event again.
		if (!fbSDKInitializedEventRaised) {
			fbSDKInitializedEventRaised = true;
			OnFBSDKInitialized ();
		}
	}

	public static void FBlogin()
	{
		// Without a connection nothing happens and IsInLoginState stays unchanged.
		if(InternetConnectionManager.Instance.isConnected()) {
			IsInLoginState = true;
			List<string> perms = new List<string>(){"public_profile", "email", "user_friends"};
			Facebook.Unity.FB.LogInWithReadPermissions(perms, ReadAuthCallback);
		}
	}

	public static void FBlogout()
	{
		try {
			if(Facebook.Unity.FB.IsLoggedIn) {
				FB.LogOut();
				GameData.Instance.SetPlayerFaceBookID(string.Empty);
			}
		}
		catch (System.Exception e) {
			Debug.LogError("FaceBook: Logout error: " + e.Data);
		}
	}

	private static void ReadAuthCallback(IResult result)
	{
		// Cancelled
		if(result.Cancelled) {
		}

		// Authorized but error occurs
		else if(result.Error != null) {
		}
		// Login success
		else {
			// Get profile
			FBManager.GetProfile();

			if (!IsFirstLogIn) {
				IsFirstLogIn = true;
			}
		}
		// Cleared for every outcome, including cancellation and errors, which do nothing else.
		IsInLoginState = false;
	}

	private static void RefreshCallback(IAccessTokenRefreshResult result)
	{
		if(FB.IsLoggedIn) {
			// Get profile
			FBManager.GetProfile();
		}

		// EVENT
		RaiseInitializationEvent();
	}

	private static void GetProfile()
	{
		// Asks only for the id field, and GetID reads the result.
		FB.API("/me?fields=id", HttpMethod.GET, GetID);
	}

	private static void GetID(IResult result)
	{
		try {
			if(result.Error == null) {
				string curID = GameData.Instance.GetPlayerFaceBookID();
				// Overwrites the stored id with the one returned. A missing "id" key throws and is
				// caught and logged below.
				GameData.Instance.SetPlayerFaceBookID(result.ResultDictionary["id"].ToString());
				if(GameData.Instance.GetPlayerFaceBookID() != curID) {
				}
			}
		}
		catch (System.Exception e) {
			Debug.LogError("FaceBook: GetID error " + e.Data);
		}
	}
}
