/*
 * Each test starts the game from the first scene, waits for the main menu and builds the audio
 * scene's settings objects, then taps the settings buttons and checks the newest music and sound
 * sources of the audio manager together with the panel's disabled images. One test resets the
 * engine and starts again, so only what GameData kept carries the muted state across. The other
 * moves to the Game scene and uses the pause screen's music button.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

// Sound and music switched off in the menu's settings silence the audio manager's sources, show as
// off on the panel and stay off after a restart; the mission's pause screen switches them back.
public class SettingsAndAudioTests : GameTest
{
    static AudioScene StartInMenu()
    {
        FirstScene.Create();
        AudioScene.CreateSoundConfig();
        // Waiting for the transition to finish as well as for the scene name means the menu
        // objects are created only once the main menu is fully in place.
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && !TransitionManager.Instance.isTransitioning(), 600));
        var menu = AudioScene.Menu();
        Engine.Run(2);
        return menu;
    }

    /// <summary>
    /// The music source checked is the last one the audio manager added.
    /// </summary>
    static AudioSource Music { get { return AudioManager.Instance._musics.Last(); } }

    /// <summary>
    /// Plays the click, then returns the newest sound source, so its mute shows the setting in
    /// force when the click played.
    /// </summary>
    static AudioSource Click(AudioScene scene)
    {
        scene.ClickingButton.playSound();
        return AudioManager.Instance._sounds.Last();
    }

    [Fact]
    public void SoundAndMusicSwitchedOffInSettingsStayOffAfterARestart()
    {
        AudioScene menu = StartInMenu();
        Assert.True(Music.isPlaying);
        Assert.False(Music.mute);
        Assert.False(Click(menu).mute);

        menu.Settings.openSettings();
        MenuScene.Tap(menu.SoundButton);
        MenuScene.Tap(menu.MusicButton);
        Assert.True(Music.mute);
        Assert.True(Click(menu).mute);
        Assert.True(menu.Settings.soundDisabledImage.gameObject.activeSelf);
        Assert.True(menu.Settings.musicDisabledImage.gameObject.activeSelf);
        Assert.Equal(Color.gray, menu.Settings.musicButtonBg.color);

        // After the reset, only the settings stored by GameData survive, so the checks that follow
        // test persistence rather than leftover objects.
        Engine.Reset();
        menu = StartInMenu();
        Assert.False(GameData.Instance.isSoundEnabled());
        Assert.False(GameData.Instance.isMusicEnabled());
        Assert.True(Music.isPlaying);
        Assert.True(Music.mute);
        Assert.True(Click(menu).mute);
        menu.Settings.openSettings();
        Assert.True(menu.Settings.soundDisabledImage.gameObject.activeSelf);
        Assert.True(menu.Settings.musicDisabledImage.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ThePauseScreenSwitchesOnlyTheMusicBackOn()
    {
        AudioScene menu = StartInMenu();
        menu.Settings.openSettings();
        MenuScene.Tap(menu.SoundButton);
        MenuScene.Tap(menu.MusicButton);

        TransitionManager.Instance.transitionTo("Game");
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Game" && !TransitionManager.Instance.isTransitioning(), 600));
        AudioScene mission = AudioScene.Mission();
        Engine.Run(2);
        Assert.False(mission.Pause.gameObject.activeSelf);
        Assert.True(Music.mute);

        mission.Pause.togglePause();
        Assert.True(mission.Pause.musicDisabledImage.gameObject.activeSelf);
        // Only the music button is tapped, so the sound stays disabled, as the next checks
        // confirm.
        MenuScene.Tap(mission.MusicButton);
        Assert.False(Music.mute);
        Assert.False(mission.Pause.musicDisabledImage.gameObject.activeSelf);
        Assert.True(mission.Pause.soundDisabledImage.gameObject.activeSelf);
        Assert.True(GameData.Instance.isMusicEnabled());
        Assert.False(GameData.Instance.isSoundEnabled());
        Assert.Empty(Engine.Exceptions);
    }
}
