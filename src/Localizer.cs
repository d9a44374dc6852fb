/// <summary>
/// Keeps one persistent object that maps text ids to translated strings read from a
/// semicolon-separated text resource. The first instance to wake stores its GameObject in the
/// static field, survives scene loads, loads the player's saved language and registers a "setLang"
/// console command, while later copies destroy themselves. The static text() reaches that instance,
/// so it needs that first Awake to have run. Each loadStrings call rebuilds the whole table.
/// </summary>
public class Localizer : UnityEngine.MonoBehaviour {
	private const string LOCALIZATION_NOTFOUND = "#NOTFOUND#";
	private System.Collections.Generic.Dictionary<string, string> localizedTexts;
	[UnityEngine.TooltipAttribute("If set, all strings will be replaced with ???, useful to see if some string are still hardcoded")]
	public bool replaceAll;
	private System.Collections.Generic.Dictionary<UnityEngine.SystemLanguage, string> supportedLocales = new System.Collections.Generic.Dictionary<UnityEngine.SystemLanguage, string>(){{ UnityEngine.SystemLanguage.English, "en" }, { UnityEngine.SystemLanguage.French, "fr" }, { UnityEngine.SystemLanguage.Italian, "it" }, { UnityEngine.SystemLanguage.German, "de" }, { UnityEngine.SystemLanguage.Spanish, "sp" }, { UnityEngine.SystemLanguage.Portuguese, "pt" }, { UnityEngine.SystemLanguage.Chinese, "zhCN" }, { UnityEngine.SystemLanguage.ChineseSimplified, "zhCN" }, { UnityEngine.SystemLanguage.ChineseTraditional, "zhHK" }, { UnityEngine.SystemLanguage.Korean, "ko" }, { UnityEngine.SystemLanguage.Japanese, "ja" }, { UnityEngine.SystemLanguage.Turkish, "tr" }, { UnityEngine.SystemLanguage.Russian, "ru" }, { UnityEngine.SystemLanguage.Thai, "th" }};
	public static Localizer Instance {
		get {
			// Returns null until an Awake has stored a GameObject, so text() would throw a
			// NullReferenceException if called before that.
			return Localizer.instance != null ? Localizer.instance.GetComponent<Localizer>() : null;
		}
	}
	private void Awake() {
		if (Localizer.instance != null) {
			UnityEngine.Object.Destroy(this.gameObject);
			return;
		}
		this.gameObject.hideFlags = UnityEngine.HideFlags.HideInHierarchy;
		Localizer.instance = this.gameObject;
		UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
		string playerLanguage = GameData.Instance.GetPlayerLanguage();
		this.loadStrings(playerLanguage);
		ConsoleCommandManager.RegisterConsoleCommand("setLang", new System.Action<string>(this.setLangCmd), string.Empty);
	}
	private void setLangCmd(string args) {
		this.loadStrings(args);
		TransitionManager.Instance.transitionTo("MainMenu");
	}
	public static string text(string id) {
		return Localizer.Instance.getLocalizedText(id);
	}
	public string getLocalizedText(string id) {
		if (this.replaceAll) {
			return "???";
		}
		// An unknown id comes back marked rather than failing, e.g. "title" gives
		// "#NOTFOUND#title".
		return this.localizedTexts.ContainsKey(id) ? this.localizedTexts[id] : Localizer.LOCALIZATION_NOTFOUND + id;
	}
	public void loadStrings(string languageId) {
		this.localizedTexts = new System.Collections.Generic.Dictionary<string, string>();
		UnityEngine.SystemLanguage defaultLanguage = UnityEngine.SystemLanguage.English;
		string fallbackLocale = "en";
		string savedLanguage = languageId;
		UnityEngine.TextAsset asset = null;
		// Files are tried in order: the requested id, then English through supportedLocales, then
		// "en" directly; a null or empty id skips the first step.
		if (languageId != null && languageId != string.Empty) {
			asset = UnityEngine.Resources.Load("Localization/" + languageId) as UnityEngine.TextAsset;
		}
		if (asset == null && this.supportedLocales.ContainsKey(defaultLanguage)) {
			asset = UnityEngine.Resources.Load("Localization/" + this.supportedLocales[defaultLanguage]) as UnityEngine.TextAsset;
		}
		if (asset == null) {
			asset = UnityEngine.Resources.Load("Localization/" + fallbackLocale) as UnityEngine.TextAsset;
		}
		// Stores the id as requested, even when a fallback file was loaded.
		GameData.Instance.SetPlayerLanguage(savedLanguage);
		// Row one is skipped as a header; column 0 is the id and column 1 the text. Rows without
		// ';' are ignored, and a repeated id makes Add throw.
		System.Linq.Enumerable.ToList<string>(System.Linq.Enumerable.Skip<string>(asset.text.Split(new char[]{'\n'}), 1)).ForEach(delegate(string row) {
			string[] accessor = row.Split(new char[]{';'});
			if (accessor.Length > 1) {
				// "x" turns every text into "XXXX" and "string" shows the ids themselves.
				if ("x".Equals(languageId)) {
					accessor[1] = "XXXX";
				} else if ("string".Equals(languageId)) {
					accessor[1] = accessor[0];
				} else {
					// Rows were split on '\n' only, so this removes the '\r' that Windows line
					// endings leave behind.
					accessor[1] = accessor[1].Replace("\r\n", string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty);
				}
				this.localizedTexts.Add(accessor[0], accessor[1]);
			}
		});
	}
	private static UnityEngine.GameObject instance = null;
}
