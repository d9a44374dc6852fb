using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Caches a reference to the camera rendering the level.
/// Keeps a single instance across scene loads and destroys duplicates.
/// </summary>
public class CameraMain : MonoBehaviour
{
    /// <summary>
    /// Gets the camera.
    /// </summary>
    /// <value>The main.</value>
    public static Camera main { get; private set; }

    /// <summary>
    /// A static constructor runs once per type, so the handler is subscribed once however many
    /// instances exist.
    /// </summary>
    static CameraMain()
    {
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    /// <summary>
    /// On the transition scene, main keeps the previous scene's camera.
    /// </summary>
    private static void SceneManager_sceneLoaded(Scene scene, LoadSceneMode loadMode)
    {
        //On Transition Scene dont try to search for the Main Camera
        if(scene.name != "EmptyTransitionScene")
            main = Camera.main;
    }

    public void Awake()
    {
        //If a camera already exists in the scene destroy this one
        if (FindObjectsOfType<CameraMain>().Length > 1)
        {
            Destroy(gameObject);
            return;
        }

        main = Camera.main;
        DontDestroyOnLoad(gameObject);
    }
}
