// The host's part of the first scene: Unity would load it from the scene file, which is not written, so the
// host creates its objects here, in the order the scene holds them: GameData first (the others read it in
// their Awake), then the persistent managers.
using UnityEngine;
using UnityEngine.UI;

public static class FirstScene
{
    public static void Create()
    {
        new GameObject("GameData").AddComponent<GameData>();

        var transition = new GameObject("TransitionManager").AddComponent<TransitionManager>();
        transition.transitionTime = 0.5f;
        var canvas = new GameObject("FadeCanvas", typeof(RectTransform));
        canvas.AddComponent<Canvas>();
        canvas.transform.SetParent(transition.transform);
        var fade = new GameObject("FadeImage", typeof(RectTransform));
        fade.transform.SetParent(canvas.transform);
        transition.fadeImage = fade.AddComponent<Image>();
        fade.SetActive(false);

        new GameObject("Localizer").AddComponent<Localizer>();
        new GameObject("AudioManager").AddComponent<AudioManager>();
        new GameObject("SWRVE").AddComponent<SWRVE>();
        new GameObject("ConsoleManager").AddComponent<ConsoleManager>();
        new GameObject("SWIMManager").AddComponent<SWIMManager>();
        new GameObject("SocialManager").AddComponent<SocialManager>();

        // The prefab that SWIMManager instantiates when cloud save is switched on (the asset file's part).
        var socialSdk = GameObject.StandInPrefab("SocialSDK");
        socialSdk.AddComponent<Swim.Social.SocialSDK>();
        Resources.StandInAdd("Prefabs/Managers/SocialSDK", socialSdk);
    }
}
