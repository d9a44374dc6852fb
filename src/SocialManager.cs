/*
 * A persistent front for Google Play Games and Facebook. Start initialises both services, checks
 * for a Facebook auto-login and signs in to Play Games unless the player has disabled or cancelled
 * automatic sign-in. Achievement calls are forwarded to the Play Games manager.
 */
using UnityEngine;

public class SocialManager : MonoBehaviour
{
    /// <summary>
    /// This static flag makes the first instance survive scene loads. Any later Awake destroys only
    /// its own component.
    /// </summary>
    private static bool created = false;

    private PlayGamesServicesManager currentPlayGamesManager = new PlayGamesServicesManager();

    private static SocialManager instance;
    public static SocialManager Instance
    {
        get
        {
            if (instance == null)
            {
				// The instance is found lazily with a scene search the first time it is asked for.
				instance = FindObjectOfType<SocialManager>();
			}
            return instance;
        }
    }

	void Awake ()
    {
        if (!created)
        {
            DontDestroyOnLoad(this.gameObject);
            created = true;

        }
        else
        {
            Destroy(this);
        }
    }

    void Start () {
        InitGooglePlayGames();
        InitFB();
        CheckFaceBookAutologin();

        // Automatic sign-in is skipped if either stored GameData flag is set.
        if (!GameData.Instance.GetDoNotAutomaticallyAuthGooglePlay() && !GameData.Instance.GetUserCancelledAutoAuthGooglePlay())
        {
            LogInGooglePlayGames();

        }
    }


    public void InitGooglePlayGames()
    {
        currentPlayGamesManager.InitPlayGamesPlatform();
    }

    public void LogInGooglePlayGames()
    {
        currentPlayGamesManager.LogIn();
    }

    public void LogoutPlayGameServices()
    {
        currentPlayGamesManager.LogoutFromPlayGamesPlatform();
    }

    // FB
    void InitFB()
    {
        FBManager.InitFaceBookManager();
    }

    void CheckFaceBookAutologin()
    {
        FBManager.CheckAutoLogin();
    }

    // Achievements

    public void UnlockAchievement(string achID)
    {
        currentPlayGamesManager.UnlockAchievementOnPlayGamesPlatform(achID);
    }

    public void ShowAchievements()
    {
        currentPlayGamesManager.ShowGoogleGamesPlatformAchievements();
    }
}
