// The sound and music objects of the menu and mission scenes, as their scene files would hold them: the
// first scene's sound list (SoundConfig, one button click with its pooled source prefab), the menu's
// music (PlayMusic), a button that clicks (ButtonSound), the menu's settings panel and the mission's pause
// screen with their sound and music buttons wired to the toggles.
using UnityEngine;
using UnityEngine.UI;

public class AudioScene
{
    public SettingsScreenHandler Settings;
    public PauseScreenHandler Pause;
    public Button SoundButton, MusicButton;
    public ButtonSound ClickingButton;

    static T Ui<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    static Button ToggleButton(string name, Transform parent, UnityEngine.Events.UnityAction toggle)
    {
        var button = Ui<Button>(name, parent);
        button.onClick.AddListener(toggle);
        return button;
    }

    // The first scene's sound list (kept across scenes).
    public static void CreateSoundConfig()
    {
        var source = GameObject.StandInPrefab("ButtonClick");
        source.AddComponent<AudioSource>();
        Resources.StandInAdd("Prefabs/Sounds/ButtonClick", source);
        var configs = new GameObject("SoundConfig");
        configs.SetActive(false);
        configs.AddComponent<SoundConfig>().specs = new[]
        {
            new SoundSpecs { id = SoundIds.SOUND_BUTTONS, resourcePath = "Prefabs/Sounds/ButtonClick", poolSize = 2, sounds = new[] { new AudioClip() } }
        };
        configs.SetActive(true);
    }

    // The scene's background music.
    public static void CreateMusic()
    {
        new GameObject("Music").AddComponent<PlayMusic>().music = new AudioClip { name = "Theme" };
    }

    // The main menu: music, a clicking button and the settings panel (hidden until opened).
    public static AudioScene Menu()
    {
        var s = new AudioScene();
        CreateMusic();
        var canvas = new GameObject("MainCanvas", typeof(RectTransform), typeof(Canvas)).transform;
        s.ClickingButton = Ui<ButtonSound>("PlayButton", canvas);
        s.ClickingButton.sound = SoundIds.SOUND_BUTTONS;

        s.Settings = Ui<SettingsScreenHandler>("SettingsPanel", canvas);
        Transform panel = s.Settings.transform;
        s.Settings.soundDisabledImage = Ui<Image>("SoundDisabled", panel);
        s.Settings.musicDisabledImage = Ui<Image>("MusicDisabled", panel);
        s.Settings.soundButtonBg = Ui<Image>("SoundButtonBg", panel);
        s.Settings.musicButtonBg = Ui<Image>("MusicButtonBg", panel);
        s.Settings.dimmerImage = Ui<Image>("Dimmer", panel);
        s.Settings.buttonBase = Ui<RectTransform>("Buttons", panel).gameObject;
        s.Settings.disabledColor = Color.gray;
        s.SoundButton = ToggleButton("SoundButton", s.Settings.buttonBase.transform, s.Settings.toggleSounds);
        s.MusicButton = ToggleButton("MusicButton", s.Settings.buttonBase.transform, s.Settings.toggleMusic);
        return s;
    }

    // A mission: its music and the pause screen (hidden until the game is paused).
    public static AudioScene Mission()
    {
        var s = new AudioScene();
        CreateMusic();
        var canvas = new GameObject("IngameCanvas", typeof(RectTransform), typeof(Canvas)).transform;
        s.Pause = Ui<PauseScreenHandler>("PauseScreen", canvas);
        Transform screen = s.Pause.transform;
        s.Pause.soundDisabledImage = Ui<Image>("SoundDisabled", screen);
        s.Pause.musicDisabledImage = Ui<Image>("MusicDisabled", screen);
        s.Pause.soundButtonBg = Ui<Image>("SoundButtonBg", screen);
        s.Pause.musicButtonBg = Ui<Image>("MusicButtonBg", screen);
        s.Pause.dimmerImage = Ui<Image>("Dimmer", screen);
        s.Pause.buttonBase = Ui<RectTransform>("Buttons", screen).gameObject;
        s.Pause.debugButton = Ui<Button>("DebugButton", screen).gameObject;
        s.Pause.disabledColor = Color.gray;
        s.SoundButton = ToggleButton("SoundButton", s.Pause.buttonBase.transform, s.Pause.toggleSounds);
        s.MusicButton = ToggleButton("MusicButton", s.Pause.buttonBase.transform, s.Pause.toggleMusic);
        return s;
    }
}
