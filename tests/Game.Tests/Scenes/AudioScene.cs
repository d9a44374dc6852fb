// The sound and music objects of the menu and mission scenes, as their scene files would hold them: the
// first scene's sound list (SoundConfig, one button click with its pooled source prefab), the menu's
// music (PlayMusic), a button that clicks (ButtonSound), the menu's settings panel and the mission's pause
// screen with their sound and music buttons wired to the toggles.
using UnityEngine;
using UnityEngine.UI;
using static MenuScene;

public class AudioScene
{
    public SettingsScreenHandler Settings;
    public PauseScreenHandler Pause;
    public Button SoundButton, MusicButton;
    public ButtonSound ClickingButton;

    // The first scene's sound list (kept across scenes).
    public static void CreateSoundConfig()
    {
        MissionScene.Configs.Prefab("Prefabs/Sounds/ButtonClick", typeof(AudioSource));
        var configs = new GameObject("SoundConfig");
        configs.SetActive(false);
        configs.AddComponent<SoundConfig>().specs = new[]
        {
            new SoundSpecs { id = SoundIds.SOUND_BUTTONS, resourcePath = "Prefabs/Sounds/ButtonClick", poolSize = 2, sounds = new[] { new AudioClip() } }
        };
        configs.SetActive(true);
    }

    // A scene's canvas and background music.
    static Transform Canvas(string name)
    {
        new GameObject("Music").AddComponent<PlayMusic>().music = new AudioClip { name = "Theme" };
        return Go(name, null, typeof(Canvas)).transform;
    }

    // The main menu: music, a clicking button and the settings panel (hidden until opened).
    public static AudioScene Menu()
    {
        var s = new AudioScene();
        Transform canvas = Canvas("MainCanvas");
        s.ClickingButton = Ui<ButtonSound>("PlayButton", canvas, b => b.sound = SoundIds.SOUND_BUTTONS);
        s.Settings = Ui<SettingsScreenHandler>("SettingsPanel", canvas, p => { p.disabledColor = Color.gray; p.buttonBase = Go("Buttons", p.transform); });
        s.SoundButton = ButtonObject(s.Settings.buttonBase, "SoundButton", s.Settings.toggleSounds).GetComponent<Button>();
        s.MusicButton = ButtonObject(s.Settings.buttonBase, "MusicButton", s.Settings.toggleMusic).GetComponent<Button>();
        return s;
    }

    // A mission: its music and the pause screen (hidden until the game is paused).
    public static AudioScene Mission()
    {
        var s = new AudioScene();
        s.Pause = PauseScreen(Canvas("IngameCanvas"));
        s.SoundButton = ButtonObject(s.Pause.buttonBase, "SoundButton", s.Pause.toggleSounds).GetComponent<Button>();
        s.MusicButton = ButtonObject(s.Pause.buttonBase, "MusicButton", s.Pause.toggleMusic).GetComponent<Button>();
        return s;
    }

    // The mission's pause screen (MissionScene's too).
    public static PauseScreenHandler PauseScreen(Transform canvas)
    {
        return Ui<PauseScreenHandler>("PauseScreen", canvas, p => { p.disabledColor = Color.gray; p.buttonBase = Go("Buttons", p.transform); });
    }
}
