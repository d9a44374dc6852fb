using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// The menu's labels show the chosen language's texts (LocalizeThis through Localizer), the console's
// setLang switches the language and reloads the menu, the choice survives a restart, and a key missing
// from the table shows as such.
public class LocalizationTests : GameTest
{
    static void TypeCommand(string line)
    {
        Assert.True(ConsoleCommandManager.ExecuteCommand(line));
        Assert.True(Engine.RunUntil(() => !TransitionManager.Instance.isTransitioning(), 600));
    }

    // A label of the menu as the scene file holds it: a Text whose content is the key, and LocalizeThis.
    static Text Label(string key)
    {
        var go = new GameObject(key, typeof(RectTransform));
        var text = go.AddComponent<Text>();
        text.text = key;
        go.AddComponent<LocalizeThis>();
        return text;
    }

    [Fact]
    public void LabelsShowTheChosenLanguageAfterSetLangAndARestart()
    {
        ReachMenu();
        Assert.Equal("Quit", Label("SYS_QUIT_TITLE").text);
        Assert.Equal("#NOTFOUND#NO_SUCH_TEXT", Label("NO_SUCH_TEXT").text);

        TypeCommand("setLang fr");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal("Quitter", Label("SYS_QUIT_TITLE").text);
        Assert.Equal("Allez sur la planète 3\npour affronter Xeldar", string.Format(Label("PROCEED_TO_PLANET").text, 3));

        Engine.Reset();
        ReachMenu();
        Assert.Equal("fr", GameData.Instance.GetPlayerLanguage());
        Assert.Equal("Pas de connexion", Label("SYS_NO_CONNECTION_TITLE").text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ALanguageWithoutATableFallsBackToEnglishAndTheKeyModeShowsKeys()
    {
        ReachMenu();
        TypeCommand("setLang xx");
        Assert.Equal("Quit", Label("SYS_QUIT_TITLE").text);

        TypeCommand("setLang string");
        Assert.Equal("SYS_QUIT_TITLE", Label("SYS_QUIT_TITLE").text);
        Assert.Empty(Engine.Exceptions);
    }
}
