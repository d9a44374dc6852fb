using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's own Google Play Games manager (sign-in and achievements), which also keeps the
/// platform's part: the platform is not on this machine, so the manager keeps its state itself:
/// the platform is activated, a local user signs in, and unlocked achievement ids are recorded for
/// the signed-in user.
/// </summary>
public class PlayGamesServicesManager
{
	public const string LocalUserName = "Local Player";

	public bool IsPlatformInitialized { get; private set; }
	public bool IsSignedIn { get; private set; }

	private HashSet<string> unlockedAchievements = new HashSet<string>();

	public void InitPlayGamesPlatform()
	{
		IsPlatformInitialized = true;
	}

	/// <summary>
	/// Signs the local user in; the platform must have been initialised first.
	/// </summary>
	public void LogIn()
	{
		if (!IsPlatformInitialized)
		{
			Debug.Log("PlayGamesServicesManager: platform not initialized, cannot log in");
			return;
		}
		IsSignedIn = true;
		Debug.Log("PlayGamesServicesManager: signed in as " + LocalUserName);
	}

	public void LogoutFromPlayGamesPlatform()
	{
		IsSignedIn = false;
	}

	/// <summary>
	/// Achievements are reported only for a signed-in user; reporting one twice changes nothing.
	/// </summary>
	public void UnlockAchievementOnPlayGamesPlatform(string achievementId)
	{
		if (!IsSignedIn)
		{
			Debug.Log("PlayGamesServicesManager: not signed in, achievement " + achievementId + " not reported");
			return;
		}
		if (unlockedAchievements.Add(achievementId))
		{
			Debug.Log("PlayGamesServicesManager: achievement unlocked " + achievementId);
		}
	}

	/// <summary>
	/// Shows the achievements list, signing in first when needed.
	/// </summary>
	public void ShowGoogleGamesPlatformAchievements()
	{
		if (!IsSignedIn)
		{
			LogIn();
		}
		if (IsSignedIn)
		{
			Debug.Log("PlayGamesServicesManager: achievements: " + string.Join(", ", unlockedAchievements));
		}
	}
}
