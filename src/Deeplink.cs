/*
 * Runs a semicolon-separated command string, where each command is a keyword followed by
 * space-separated arguments, to grant currencies, tokens, weapons and chests, set tiers, switch
 * menu panels or open a URL. If the string contains a "bundle" command, the first execute call
 * only records the coin price, gem price and IAP id in static fields and sets _executeBundle.
 * LateUpdate then starts the in-app purchase through the Purchaser on this object and waits for
 * PurchaseComplete. Once no purchase is pending, it charges the coin and gem prices and calls
 * execute again with executeBundle true, which grants the contents.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections;
using System.Collections.Generic;

public class Deeplink : MonoBehaviour
{
    #region Singleton
    private static Deeplink _instance = null;
    /// <summary>
    /// Unity's bool conversion treats a destroyed object as false, so this returns null both before
    /// Awake and after the instance is destroyed.
    /// </summary>
    public static Deeplink Instance
    {
        get
        {
            if (_instance)
            {
                return _instance;
            }

            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// The first instance to wake becomes the singleton, and any later copy destroys its whole
    /// GameObject.
    /// </summary>
    void Awake()
    {
        if (!_instance)
        {
            _instance = this;
        }

        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }
    #endregion

    #region MemberFields
    [SerializeField]
    public MenuPanelsManager panelsManager;
    public MenuPanel gearPanel, shopPanel, weaponsPanel;
    public List<TokenCurrencyChest> chests;
    public ChestOpeningPanelHandler chestOpeningPanel;
    #endregion

    #region Bundle
    /// <summary>
    /// These fields are static, so bundle state is shared by every instance and carries from one
    /// execute call to the LateUpdate that finishes it.
    /// </summary>
    private static bool _isBundle;
    private static string _bundleDeeplink;
    private static int _bundlePriceCoins;
    private static int _bundlePriceGems;
    private static string _bundleIAP;
    private static bool _executeBundle, systemTransactionInProgress, purchaserRegistered;
    #endregion

    private static Dictionary<string, int> biv;//bundle inventory for inventory count
    #region MemberMethods
    void LateUpdate()
    {
        // Adds the Purchaser to the shop's list only once, on the first frame that ShopManager
        // exists.
        if(!purchaserRegistered)
        {
            if(ShopManager.Instance != null)
            {
                ShopManager.Instance.AddPurchaserToList(GetComponent<Purchaser>());
                purchaserRegistered = true;
            }
        }

        if (_executeBundle)
        {
            // While an IAP id is set, the purchase is started on the first frame only, and the
            // flag set below blocks the coin and gem step until PurchaseComplete clears both.
            if (!string.IsNullOrEmpty(_bundleIAP))
            {

                if (!systemTransactionInProgress)
                {
                    Purchaser purchaser = GetComponent<Purchaser>();
                    purchaser.ChangeProductID(_bundleIAP);
                    purchaser.GenerateListOfProducts();
                    ShopManager.Instance.IsNormalPurchase = true;
                    purchaser.BuyProductID(_bundleIAP);
                }

                systemTransactionInProgress = true;
            }
            // Clears _executeBundle before the affordability check, so a player who can't pay both
            // prices loses the pending bundle and nothing is charged.
            if (!systemTransactionInProgress)
            {
                _executeBundle = false;

                if (GameData.Instance.getCoins() >= _bundlePriceCoins && GameData.Instance.getGems() >= _bundlePriceGems)
                {
                    GameData.Instance.spendCoins(_bundlePriceCoins);
                    GameData.Instance.spendGems(_bundlePriceGems);
                    // Running execute again with executeBundle true skips the price parsing and
                    // runs the bundle's reward commands.
                    execute(_bundleDeeplink, true);
                }
            }
        }
    }

    public void PurchaseComplete(Product product)
    {
        // Clearing the IAP id and the flag lets the next LateUpdate go on to the coin and gem
        // charge, with prices of 0 if none were given.
        _bundleIAP = null;
        systemTransactionInProgress = false;
    }

    private bool _leftApp;

    /// <summary>
    /// A pause soon after OpenURL is taken as proof that another app opened the link.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            _leftApp = true;
        }
    }

    /// <summary>
    /// Tries the app link first, then opens the web link only if the app did not pause within one
    /// real-time second.
    /// </summary>
    private IEnumerator OpenURLWithFallback(string appLink, string webLink)
    {
        _leftApp = false;
        Application.OpenURL(appLink);
        yield return new WaitForSecondsRealtime(1.0f);
        if (!_leftApp)
        {
            Application.OpenURL(webLink);
        }
    }

    private void ChangeMenuPanel(MenuPanel menuPanel)
    {
        panelsManager.ChangeActivePanel(menuPanel);
    }

    /// <summary>
    /// A link with the app scheme prefix is kept as the app link, and its web form is built by
    /// rewriting the "profile?id=" form. A web profile link is turned into an app-scheme profile
    /// link instead. Any other link is opened directly.
    /// </summary>
    private void OpenURL(string link)
    {
        string fbFallback = string.Empty;
        string fbLink = string.Empty;
        if (link.StartsWith("fb://"))
        {
            fbFallback = link;
            fbLink = link.Replace("fb://profile?id=", "https://facebook.com/").Replace("fb://", "https://facebook.com/");
        }
        else if (link.Contains("facebook.com/"))
        {
            fbLink = link;
            string replaceString = link.Contains("www.facebook.com/") ? "www.facebook.com/" : "facebook.com/";
            fbFallback = "fb://" + link.Replace(replaceString, "profile?id=").Replace("https://", string.Empty).Replace("http://", string.Empty);
        }

        // Removes trailing slashes from the app link so a web link ending in "/" still gives a
        // usable profile id.
        fbFallback = fbFallback.TrimEnd('/');

        if (fbFallback != string.Empty || fbLink != string.Empty)
        {
            StartCoroutine(OpenURLWithFallback(fbFallback, fbLink));
        }
        else
        {
            Application.OpenURL(link);
        }
    }

    /// <summary>
    /// executeBundle true means this is the second, paying pass of a bundle. The stored bundle
    /// fields are then left as they are, and every reward command runs.
    /// </summary>
    public void execute(string deeplink, bool executeBundle = false)
    {
        // The chest list is rebuilt on every call, so only chests named in this string are shown.
        chestOpeningPanel.ChestsConfigs = new List<TokenCurrencyChest>();
        string[] commands = deeplink.Split(';');

        //assign default bundle deeplink params
        if (!executeBundle)
        {
            _isBundle = false;
            _bundlePriceCoins = 0;
            _bundlePriceGems = 0;
            _bundleIAP = null;
        }

        for (int c = 0; c < commands.Length; ++c)
        {
            string baseCommand = commands[c].Trim();
            string[] args = baseCommand.Split(' ');

            for (int a = 0; a < args.Length; ++a)
            {
                args[a] = args[a].Trim();
            }

            //seperating the arguments
            int intArg = 0;
            // TryParse leaves intArg at 0 when the argument is missing or not a number. For
            // example, "addcoins x" adds 0 coins.
            if (args.Length > 1)
            {
                Int32.TryParse(args[1], out intArg);
            }

            string strArg = null;
            if (args.Length > 1 && !string.IsNullOrEmpty(args[1]))
            {
                strArg = args[1].Trim();
            }

            //bundle execution
            if (!executeBundle)
            {
                // _isBundle becomes true only when the "bundle" command is reached. Commands
                // placed before it in the string still run on this first pass, and they run again
                // on the paying pass.
                switch (args[0].ToLower())
                {
                    case "bundle":
                        _isBundle = true;
                        _bundleDeeplink = deeplink;
                        break;
                    case "coinsprice":
                        _bundlePriceCoins = intArg;
                        break;
                    case "gemsprice":
                        _bundlePriceGems = intArg;
                        break;
                    case "iap":
                        _bundleIAP = strArg;
                        break;
                }
            }

            //executing commands
            if (executeBundle || !_isBundle)
            {
                // Empty commands, such as the one after a trailing ';', are skipped.
                if (args[0].Length > 0)
                {
                    switch (args[0].ToLower())
                    {
                        case "addcoins":
                            GameData.Instance.addCoins(intArg, "Deeplink", true);
                            break;
                        case "addchest":
                            // Chest names are matched without regard to case, and an unknown name
                            // adds nothing.
                            TokenCurrencyChest chest = chests.Find(x => x.ChestName.ToUpper().Equals(args[1].ToUpper()));
                            if (chest != null)
                            {
                                chestOpeningPanel.ChestsConfigs.Add(chest);
                            }
                            break;
                        case "addgems":
                            GameData.Instance.addGems(intArg, "Deeplink", true);
                            break;
                        case "addcrystals":
                            GameData.Instance.addCrystals(intArg, "Deeplink");
                            break;
                        case "addxp":
                            GameData.Instance.addXp(intArg);
                            break;
                        case "menushop":
                            ChangeMenuPanel(shopPanel);
                            break;
                        case "menugear":
                            ChangeMenuPanel(gearPanel);
                            break;
                        case "menuweapons":
                            ChangeMenuPanel(weaponsPanel);
                            break;
                        case "addtoken":
                            // With a count argument the token amount is parsed from args[2],
                            // otherwise one token is added. The skill status event is sent even
                            // when no name was given.
                            if (args.Length > 2)
                            {
                                Int32.TryParse(args[2], out intArg);
                                GameData.Instance.addTokens(args[1].ToUpper(), intArg);
                            }
                            else if (args.Length > 1)
                            {
                                GameData.Instance.addTokens(args[1].ToUpper(), 1);
                            }

                            GameData.Instance.SendSkillStatusEvent();
                            break;
                        case "addweapon":
                            if (args.Length > 1)
                            {
                                GameData.Instance.AddBoughtSkillId(args[1].ToUpper());
                                GameData.Instance.savePlayerData();
                            }
                            break;
                        case "setarmourtier":
                            GameData.Instance.setPlayerArmourTier(intArg);
                            break;
                        case "setrobottier":
                            GameData.Instance.setRobotTier(intArg);
                            break;
                        // The bundle keywords are read in the parsing step above, so they do
                        // nothing here.
                        case "bundle":
                        case "coinsprice":
                        case "gemsprice":
                        case "iap":
                            break;
                        default:
                            // Any unrecognised keyword makes the whole trimmed command be treated
                            // as a URL.
                            OpenURL(baseCommand);
                            break;
                    }
                }
            }
        }
        // The chest panel opens only if at least one named chest matched.
        if (chestOpeningPanel.ChestsConfigs.Count > 0)
        {
            chestOpeningPanel.gameObject.SetActive(true);
        }
        GameData.Instance.savePlayerData();
        // A bundle's first pass leaves _executeBundle true for LateUpdate, and the paying pass
        // clears it.
        _executeBundle = _isBundle && !executeBundle;
        systemTransactionInProgress = false;
    }
    #endregion
}
