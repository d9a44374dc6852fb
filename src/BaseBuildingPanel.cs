/*
 * Drives the panel that shows a base building's build or upgrade offer: the name, description,
 * stat changes, costs, build time and a 3D preview, plus the buttons that act on that offer. A
 * caller fills the panel through the Set methods (costs, availability, type, upgrade text) before
 * the player presses a button, because the press handlers spend and report whatever those setters
 * last stored. Every call into BaseController goes through a lazily found instance. While the
 * in-game tutorial is unseen, the close and instant-upgrade buttons stay locked, a cover is shown
 * for buildings other than the tutorial's, and build or upgrade presses skip spending and
 * analytics.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BaseBuildingPanel : MonoBehaviour
{
    public GameObject MainPanel;
    public GameObject TimeElements;
    public GameObject RotatedBuildingObject;

    public RawImage BuildingIcon;
    public Text BuildingTime;

    public Text BuildingName;
    public Text BuildingDescription;
    public Text UpgradeToLevelText;
    public Text UnlockAtLevelText;
    public Text UpgradeDescription;
    public Text UpgradeToDescription;

    public Image Resource1Image;
    public Text Resource1Amount;
    public Image Resource2Image;
    public Text Resource2Amount;

    public Image GemsImage;
    public Text GemsAmount;

    public Button BuildUpgradeButton;
    public Button InstantUpgradeButton;

    public Text InstantUpgradeButtonTextHeader;
    public Text StandardUpgradeButtonTextHeader;

    public Button CloseButton;
    public GameObject TutorialCover;
    private BaseBuildingInGameTutorial Tutorial;
    public GameObject Object3DRoot;

    public GameObject[] RobotLevels2And3;
    public GameObject[] ArmourLevels2And3;

    public GameObject BuildingHolder;
    public Button FakeButton;

    private BaseController BaseController;

    /// <summary>
    /// Costs start at -1 so that, until a setter runs, SpendCoinsAndCrystals treats them as nothing
    /// to spend, because it skips any amount that is not positive.
    /// </summary>
    private int CrystalsAmount = -1;
    private int CoinsAmount = -1;
    private int InstantGemsAmount = -1;

    private bool FirstBuild = false;

    private int TargetPlayerLevel;
    private bool NotEnoughResources = false;

    private BaseBuildingType AssignedBuildingType;

    /// <summary>
    /// True while CheckForTutorialToEnd should keep polling; the coroutine clears it once the
    /// tutorial is reported seen.
    /// </summary>
    private bool CheckIfTutorialHasEnded = false;

    // Use this for initialization
    private void Start()
    {
        // Start may run after OnEnable, and OnEnable already fetched the controller; the fetch is
        // a no-op once the reference is set.
        BaseControllerFetch();

        // With time gates off, the whole build-time group is hidden for the life of the panel;
        // Start never shows it again.
        if (!BaseController.GetTimeGatesEnabled())
        {
            if (TimeElements != null)
            {
                TimeElements.SetActive(false);
            }
        }

        // The tutorial component is optional: if no object named "InGameTutorial" exists, Tutorial
        // stays null.
        GameObject TutorialGameObject = GameObject.Find("InGameTutorial");

        if (TutorialGameObject != null)
        {
            Tutorial = TutorialGameObject.GetComponent<BaseBuildingInGameTutorial>();
        }
    }

    /// <summary>
    /// Polls every half second until the tutorial is seen, then unlocks the close and
    /// instant-upgrade buttons that OnEnable locked. Unity stops coroutines when the object is
    /// deactivated, so OnEnable restarts this each time the panel opens.
    /// </summary>
    IEnumerator CheckForTutorialToEnd()
    {
        while (CheckIfTutorialHasEnded == true)
        {
            yield return new WaitForSeconds(0.5f);

            if (BaseController.GetTutorialSeen() == true)
            {
                // OnEnable only starts this coroutine when CloseButton is set, so this check
                // matches that path; without it the flag would never clear and the loop would keep
                // running.
                if (CloseButton != null)
                {
                    CloseButton.interactable = true;
                    InstantUpgradeButton.interactable = true;
					CheckIfTutorialHasEnded = false;
                }
            }
        }
    }

    private void OnEnable()
    {
		// The unlock hint starts hidden each time the panel opens; SetUnlockAtLevel turns it back
		// on only for levels that have a next unlock.
		if (UnlockAtLevelText != null) {
			UnlockAtLevelText.gameObject.SetActive (false);
		}

        BaseControllerFetch();

        // CloseButton serves as the marker that this panel variant has tutorial-lockable buttons;
        // InstantUpgradeButton is then assumed to be assigned as well.
        if (CloseButton != null)
        {
            if (BaseController.GetTutorialSeen() == false)
            {
                CloseButton.interactable = false;
                InstantUpgradeButton.interactable = false;
				CheckIfTutorialHasEnded = true;
                StartCoroutine(CheckForTutorialToEnd());
            }
            else
            {
                CloseButton.interactable = true;
                InstantUpgradeButton.interactable = true;
            }
        }
    }

    private void OnDisable()
    {
        // Re-enables the locked buttons on close so that a panel reopened after the tutorial has
        // not left them non-interactable. This relies on BaseController already having been
        // fetched by Start or OnEnable.
        if (BaseController.GetTutorialSeen() == false)
        {
            if (CloseButton != null)
            {
                CloseButton.interactable = true;
                InstantUpgradeButton.interactable = true;
            }
        }

        // Clears the 3D preview so the next ShowBuildingIcon call starts from an empty holder.
        HideAllTextureRendered();
    }

    /// <summary>
    /// Turns the rotating preview on or off and shows the model for BuildingType at CurrentLevel,
    /// which counts from 1. Two types toggle pre-placed objects and the rest instantiate a prefab;
    /// nothing is hidden here, so callers rely on HideAllTextureRendered (run on disable) to clear
    /// the previous preview.
    /// </summary>
    public void ShowBuildingIcon(bool Active, BaseBuildingType BuildingType = BaseBuildingType.BUILDING_NONE, int CurrentLevel = -1)
    {
        BaseControllerFetch();

        RotatedBuildingObject.SetActive(Active);

        switch (BuildingType)
        {
            case BaseBuildingType.BUILDING_STANDARD_A:
                {
                    // Levels 1 and 2 share the first pre-placed model and levels 3 to 6 share the
                    // second; any other level, including the default -1, shows nothing.
                    switch (CurrentLevel)
                    {
                        case 1:
                        case 2:
                            {
                                ArmourLevels2And3[0].SetActive(true);

                                break;
                            }
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                            {
                                ArmourLevels2And3[1].SetActive(true);

                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }

                    break;
                }
            case BaseBuildingType.BUILDING_STANDARD_E:
                {
                    switch (CurrentLevel)
                    {
                        case 1:
                        case 2:
                            {
                                RobotLevels2And3[0].SetActive(true);

                                break;
                            }
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                            {
                                RobotLevels2And3[1].SetActive(true);

                                break;
                            }

                        default:
                            {
                                break;
                            }
                    }

                    break;
                }
            case BaseBuildingType.BUILDING_STANDARD_B:
            case BaseBuildingType.BUILDING_STANDARD_C:
            case BaseBuildingType.BUILDING_STANDARD_D:
            case BaseBuildingType.BUILDING_STANDARD_F:
            case BaseBuildingType.BUILDING_DEFENCE_A:
            case BaseBuildingType.BUILDING_DRONE:
                {
                    // Every enabled configuration entry whose type matches creates its own
                    // instance, because the loop does not stop at the first match.
                    foreach (var BuildingConfiguration in BaseBuildingConfig.Instance.BuildingsConfiguration)
                    {
                        if (BuildingConfiguration.Enabled == false)
                        {
                            continue;
                        }

                        if (BuildingType == BuildingConfiguration.Type)
                        {
                            // Prefab paths are indexed from zero, so level 1 loads
                            // BuildingPrefabsPaths[0].
                            GameObject go = Instantiate(Resources.Load(BuildingConfiguration.BuildingPrefabsPaths[CurrentLevel - 1])) as GameObject;

                            go.transform.SetParent(BuildingHolder.transform);
                            // Parenting first and then zeroing localPosition centres the model on
                            // the holder, which is where the preview camera or holder layout
                            // expects it.
                            go.transform.localPosition = Vector3.zero;

                            BuildingHolder.SetActive(true);

                            // Sets the Animator's integer "state" parameter to 2 on the new
                            // instance; the prefab must have an Animator, or GetComponent returns
                            // null and this line throws.
                            go.GetComponent<Animator>().SetInteger("state", 2);

                            // When the controller supplies an override material, it replaces the
                            // material of only the first SkinnedMeshRenderer found in the model's
                            // children.
                            if (BaseController.BaseUpgradePanelBuildingOverrideMaterial != null)
                            {
                                SkinnedMeshRenderer SkinnedRenderer = go.GetComponentInChildren<SkinnedMeshRenderer>();

                                if (SkinnedRenderer != null)
                                {
                                    SkinnedRenderer.material = BaseController.BaseUpgradePanelBuildingOverrideMaterial;
                                }
                            }
                        }
                    }

                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// A null render texture hides the icon rather than showing a blank image; nothing happens if
    /// no icon is assigned.
    /// </summary>
    public void SetBuildingIcon(RenderTexture RT)
    {
        if (BuildingIcon != null)
        {
            if (RT != null)
            {
                BuildingIcon.texture = RT;

                BuildingIcon.gameObject.SetActive(true);
            }
            else
            {
                BuildingIcon.gameObject.SetActive(false);
            }
        }
    }

    public void SetName(string Name)
    {
        BuildingName.text = Name.ToUpper();
    }

    /// <summary>
    /// The level is inserted into the localized format string as argument {0}.
    /// </summary>
    public void SetUpgradeToLevel(int level)
    {
        if (UpgradeToLevelText != null)
        {
            UpgradeToLevelText.text = string.Format(Localizer.text("BASE_BUILD_UPGRADE_TO_LEVEL"), level);
        }
    }

	public void SetDescription(string Desc)
    {
		BuildingDescription.text = Desc.ToUpper();
    }

    public void SetUpgradeDescription(string Desc)
    {
        UpgradeDescription.text = Desc.ToUpper();
    }

    public void SetUpgradeToDescription(string Desc)
    {
        if (UpgradeToDescription != null)
        {
            UpgradeToDescription.text = Desc.ToUpper();
        }
    }

	/// <summary>
	/// Maps the current level to the level at which the next building unlocks: levels 1 and 2 give
	/// 3, levels 3 and 4 give 5, and any other level gives 0. For example, CurrentLevel 4 shows the
	/// hint with 5, while CurrentLevel 5 hides it.
	/// </summary>
	public void SetUnlockAtLevel(int CurrentLevel)
	{
		int LevelToUnclockNextBuilding = -1;

		switch (CurrentLevel)
		{
		case 1:
		case 2:
			LevelToUnclockNextBuilding = 3;
			break;
		case 3:
		case 4:
			LevelToUnclockNextBuilding = 5;
			break;
		default:
			LevelToUnclockNextBuilding = 0;
			break;
		}

		if (UnlockAtLevelText != null) {
			if (LevelToUnclockNextBuilding > 0) {

				UnlockAtLevelText.gameObject.SetActive (true);
				// The localized format receives three arguments in order: an opening color tag,
				// the unlock level and the closing tag, so the translation decides where the
				// colored number sits.
				UnlockAtLevelText.text = string.Format(Localizer.text("BASE_BUILD_UNLOCK_AT_LEVEL"), "<color=#11ff44>",LevelToUnclockNextBuilding,"</color>");
			} else
			{
				UnlockAtLevelText.gameObject.SetActive (false);
			}
		}
	}

    /// <summary>
    /// Deactivates both sets of pre-placed preview models and destroys every instantiated child of
    /// the holder. Unity defers Destroy to the end of the frame, so the children stay in the
    /// transform list while the loop walks over it.
    /// </summary>
    public void HideAllTextureRendered()
    {
        // Hide all Objects
        foreach (var renderTexture in RobotLevels2And3)
        {
            if (renderTexture != null)
            {
                renderTexture.SetActive(false);
            }
        }

        // Hide all Objects
        foreach (var renderTexture in ArmourLevels2And3)
        {
            if (renderTexture != null)
            {
                renderTexture.SetActive(false);
            }
        }

        // Reset The Objects
        if (BuildingHolder != null)
        {
            foreach (Transform child in BuildingHolder.transform)
            {
                Destroy(child.gameObject);
            }

            BuildingHolder.SetActive(false);
        }
    }

    /// <summary>
    /// Stores the crystal cost used later by the press handlers; a cost of zero or less hides the
    /// icon and number instead of showing 0.
    /// </summary>
    public void SetCrystalsAmount(int Amount)
    {
        CrystalsAmount = Amount;

        if (Resource1Image != null && Resource1Amount != null)
        {
            if (CrystalsAmount > 0)
            {
                Resource1Image.gameObject.SetActive(true);
                Resource1Amount.gameObject.SetActive(true);

                Resource1Amount.text = CrystalsAmount.ToString();
            }
            else
            {
                Resource1Image.gameObject.SetActive(false);
                Resource1Amount.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Same rule as SetCrystalsAmount for the coin cost shown in the second resource slot.
    /// </summary>
    public void SetCoinsAmount(int Amount)
    {
        CoinsAmount = Amount;

        if (Resource2Image != null && Resource2Amount != null)
        {
            if (CoinsAmount > 0)
            {
                Resource2Image.gameObject.SetActive(true);
                Resource2Amount.gameObject.SetActive(true);

                Resource2Amount.text = CoinsAmount.ToString();
            }
            else
            {
                Resource2Image.gameObject.SetActive(false);
                Resource2Amount.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Stores the gem price for an instant upgrade. If the price is not positive or time gates are
    /// off, the instant-upgrade button and its header are hidden. The positive branch shows only
    /// the gem icon and number and does not reactivate the button.
    /// </summary>
    public void SetInstantGemsAmount(int Amount)
    {
        BaseControllerFetch();

        InstantGemsAmount = Amount;

        if (InstantGemsAmount > 0 && BaseController.GetTimeGatesEnabled())
        {
            GemsImage.gameObject.SetActive(true);
            GemsAmount.gameObject.SetActive(true);

            GemsAmount.text = InstantGemsAmount.ToString();
        }
        else
        {
            InstantUpgradeButton.gameObject.SetActive(false);
            InstantUpgradeButtonTextHeader.gameObject.SetActive(false);
            GemsImage.gameObject.SetActive(false);
            GemsAmount.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Writes the amount followed by an upper-case unit letter, for example 5 minutes gives "5M". A
    /// TimeUnit outside the three cases leaves the previous text unchanged.
    /// </summary>
    public void SetBuildTime(TimeUnit TimeUnit, int TimeUnitAmount)
    {
        switch (TimeUnit)
        {
            case TimeUnit.TIMEUNIT_SECOND:
                {
					BuildingTime.text = TimeUnitAmount.ToString () + ("s").ToUpper ();
                    break;
                }
            case TimeUnit.TIMEUNIT_MINUTE:
                {
					BuildingTime.text = TimeUnitAmount.ToString() + ("m").ToUpper();
                    break;
                }
            case TimeUnit.TIMEUNIT_HOUR:
                {
					BuildingTime.text = TimeUnitAmount.ToString() + ("h").ToUpper();
                    break;
                }
        }

        // A zero duration hides the label, but a later non-zero call does not reactivate it.
        if (TimeUnitAmount == 0)
        {
            BuildingTime.gameObject.SetActive(false);
        }
    }

    public void SetBuildingType(BaseBuildingType BuildingType)
    {
        AssignedBuildingType = BuildingType;
    }

    public void SetFirstBuild(bool InFirstBuild)
    {
        FirstBuild = InFirstBuild;
    }

    public void RefreshCoinAndResourceBuildingAvailability()
    {
    }

    /// <summary>
    /// Decodes the availability value: a positive value disables the build button. A value of -1
    /// leaves it enabled but marks resources as short, so a press opens the not-enough-resources
    /// popup instead of spending. Zero or any other negative enables a normal build.
    /// </summary>
    public void SetBuildingAvailability(int InTargetPlayerLevel)
    {
        NotEnoughResources = false;
        TargetPlayerLevel = InTargetPlayerLevel;

        if (TargetPlayerLevel > 0)
        {
            BuildUpgradeButton.interactable = false;
        }
        else if (TargetPlayerLevel == -1)
        {
            NotEnoughResources = true;
            BuildUpgradeButton.interactable = true;
        }
        else
        {
            BuildUpgradeButton.interactable = true;
        }
    }

    /// <summary>
    /// Finds the controller once by the object name "BaseController" and caches it; if no such
    /// object exists, the lookup throws. Handlers that do not call this themselves rely on Start,
    /// OnEnable or Update having already run it.
    /// </summary>
    private void BaseControllerFetch()
    {
        if (BaseController == null)
        {
            BaseController = GameObject.Find("BaseController").GetComponent<BaseController>();
        }
    }

    /// <summary>
    /// Runs every frame, so the cover follows the tutorial state and the tutorial's active building
    /// without the caller having to notify the panel.
    /// </summary>
    private void Update()
    {
        BaseControllerFetch();

        if (TutorialCover != null)
        {
            // The cover goes up only while the tutorial is unseen and this panel's building is not
            // the one the tutorial is currently on, which blocks every other building's panel. The
            // activeInHierarchy checks avoid calling SetActive every frame.
            if (BaseController.GetTutorialSeen() == false && AssignedBuildingType != BaseController.GetTutorialActiveBuilding() && TutorialCover.activeInHierarchy == false)
            {
                TutorialCover.SetActive(true);
            }
            else if (BaseController.GetTutorialSeen() == true && TutorialCover.activeInHierarchy == true)
            {
                TutorialCover.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Non-positive amounts are skipped, so the -1 defaults spend nothing. The player data is saved
    /// on every call, even when nothing was spent.
    /// </summary>
    private void SpendCoinsAndCrystals(int Coins = 0, int Crystals = 0)
    {
        BaseControllerFetch();

        if (Coins > 0)
        {
            GameData.Instance.spendCoins(Coins);

            BaseController.CoinAmountTextUpdate();
        }

        if (Crystals > 0)
        {
            // The crystal decrease effect is triggered before the crystals are deducted and before
            // the resource text is refreshed.
            BaseController.CrystalsAmountDecreesedFX();

            GameData.Instance.spendCrystals(Crystals);

            BaseController.ResourceAmountTextUpdate();
        }

        GameData.Instance.savePlayerData();
    }

    /// <summary>
    /// Spends the stored costs and starts the build with no tutorial, availability or resource
    /// check; those checks are done only in BuildPressed.
    /// </summary>
    public void AutoBuildPress()
    {
        SpendCoinsAndCrystals(CoinsAmount, CrystalsAmount);

        BaseController.StartBuilding(AssignedBuildingType);

        // Reports the crystal cost only; the coin cost is spent but not included in the analytics
        // event.
        SendBuildingAnalytics(AssignedBuildingType, CrystalsAmount, "build");
    }
	

    /// <summary>
    /// Sends one custom event named "base." plus the action (for example "base.build"), then a
    /// purchase record of the same crystal amount with quantity 1, then the user attributes.
    /// </summary>
    private void SendBuildEvents(string Item, int CrystalsAmount, string buildOrUpgrade)
    {
        global::SWRVE.EventBuilder tBuilder = new global::SWRVE.EventBuilder();
        tBuilder.AddParam("item", Item);
        tBuilder.AddParam("currency", "Crystals");
        tBuilder.AddParam("amount", CrystalsAmount);
        tBuilder.AddParam("user_level", GameData.Instance.getPlayerLevel());
        SWRVE.SendEvent("base."+buildOrUpgrade, tBuilder);
        SWRVE.SendPurchase(Item, "Crystals", CrystalsAmount, 1);
        SWRVE.SendUserAttributes(false);
    }

    private void SendBuildingAnalytics(BaseBuildingType BuildingType, int CrystalsAmount, string buildOrUpgrade)
    {

		// Only the seven types listed here send analytics; any other type, BUILDING_DRONE
		// included, sends nothing.
		switch (BuildingType)
        {
            case BaseBuildingType.BUILDING_STANDARD_A:
                {
                    SendBuildEvents("Base_Armory", CrystalsAmount, buildOrUpgrade);
                    break;
                }
            case BaseBuildingType.BUILDING_STANDARD_B:
                {
                    SendBuildEvents("Base_ResourceGenerator", CrystalsAmount, buildOrUpgrade);
                    break;
                }
            case BaseBuildingType.BUILDING_STANDARD_C:
                {
                    SendBuildEvents("Base_CoinMint", CrystalsAmount, buildOrUpgrade);
                    break;
                }
            case BaseBuildingType.BUILDING_STANDARD_D:
                {
                    SendBuildEvents("Base_ResearchLab", CrystalsAmount, buildOrUpgrade);
                    break;
                }
            case BaseBuildingType.BUILDING_STANDARD_E:
                {
                    SendBuildEvents("Base_RobotWorkshop", CrystalsAmount, buildOrUpgrade);
                    break;
                }
            case BaseBuildingType.BUILDING_STANDARD_F:
                {
                    SendBuildEvents("Base_Storage", CrystalsAmount, buildOrUpgrade);
                    break;
                }
            case BaseBuildingType.BUILDING_DEFENCE_A:
                {
                    SendBuildEvents("Base_Turret", CrystalsAmount, buildOrUpgrade);
                    break; }
        }
    }

    public void BuildPressed()
    {
        // While the tutorial is unseen, the build starts without spending, without the resource
        // check and without analytics.
        if (BaseController.GetTutorialSeen() == false)
        {
            BaseController.StartBuilding(AssignedBuildingType);
        }
        else
        {
            if (NotEnoughResources)
            {
                BaseController.ShowNotEnoughResourcesPopup(CrystalsAmount, AssignedBuildingType);
            }
            else
            {
                // The Android back-button target is cleared before spending, so a back press
                // during the build does not return to this panel.
                AndroidBackButtonManager.Instance.SetAndroidBackButton(null);

                SpendCoinsAndCrystals(CoinsAmount, CrystalsAmount);

                BaseController.StartBuilding(AssignedBuildingType);

                SendBuildingAnalytics(AssignedBuildingType, CrystalsAmount, "build");
            }
        }
    }

    /// <summary>
    /// Upgrade counterpart of AutoBuildPress: spends the stored costs and upgrades without any
    /// checks.
    /// </summary>
    public void AutoUpgradePress()
    {
        SpendCoinsAndCrystals(CoinsAmount, CrystalsAmount);

        BaseController.UpgradeBuilding(false);

        SendBuildingAnalytics(AssignedBuildingType, CrystalsAmount, "upgrade");
    }

    public void UpgradePressed()
    {
        // During the tutorial the upgrade is free and unreported, mirroring BuildPressed.
        if (BaseController.GetTutorialSeen() == false)
        {
            AndroidBackButtonManager.Instance.SetAndroidBackButton(null);

            BaseController.UpgradeBuilding(false);
        }
        else
        {
            if (NotEnoughResources)
            {
                BaseController.ShowNotEnoughResourcesForUpgradePopup(CrystalsAmount, AssignedBuildingType);
            }
            else
            {
                SpendCoinsAndCrystals(CoinsAmount, CrystalsAmount);

                AndroidBackButtonManager.Instance.SetAndroidBackButton(null);

                BaseController.UpgradeBuilding(false);

                SendBuildingAnalytics(AssignedBuildingType, CrystalsAmount, "upgrade");
            }
        }
    }

    public void InstantUpgradePressed()
    {
        // Compares the stored gem price with the player's gems; the panel itself deducts nothing.
        // A price equal to the balance still counts as affordable.
        if (InstantGemsAmount <= GameData.Instance.getGems())
        {
            BaseController.InstantUpgradeBuilding();
			// The purchase is reported under the currency code "HC" with the stored gem price and
			// quantity 1.
			SWRVE.SendUserAttributes (false);
			SWRVE.SendPurchase ("Base_InstantUpgrade", "HC", InstantGemsAmount, 1);
        }
        else
        {
            BaseController.SetGemsShopBackgroundFullBlack();

            // With too few gems, the shop opens over a fully black background; 2 is passed through
            // as given.
            BaseController.ShowGemsShop(2);
        }
    }

    public BaseBuildingType GetAssignedBuildingType()
    {
        return AssignedBuildingType;
    }

    /// <summary>
    /// Fills the title, description, target level and the two stat columns for upgrading from
    /// CurrentLevel, which counts from 1. DescriptionFrom holds the current values and
    /// DescriptionTo holds the gains, line by line so the two texts align. A building type without
    /// a branch below leaves both columns empty.
    /// </summary>
    public void SetUpgradeBuildingInformation(BuildingConfig BuildingCfg, int CurrentLevel)
    {
        BaseControllerFetch();

        // The title becomes the localized name, a dash and the localized level text, for example
        // "NAME - LEVEL 2" after upper-casing in SetName.
        SetName(Localizer.text(BuildingCfg.Name) + " - " + string.Format(Localizer.text("BASE_BUILD_LEVEL"), CurrentLevel));

        SetDescription(Localizer.text(BuildingCfg.Description));

        SetUpgradeToLevel(CurrentLevel + 1);

        string DescriptionFrom = string.Empty;

        string DescriptionTo = string.Empty;

        if (BuildingCfg.Type == BaseBuildingType.BUILDING_STANDARD_A)
        {
            if (BuildingCfg.BuildLevels != null)
            {
				float from_XPBoost = 0;
				float from_HPBoost = 0;
				int from_VisualTier = 0;

                float to_XPBoost = 0;
				float to_HPBoost = 0;
				int to_VisualTier = 0;

				// Scans every row of the parameter table and picks the rows for the current and
				// next level; if a level has no row, its values stay 0.
				foreach (var AP in BaseBuildingConfig.Instance.ArmoryIngameParams)
				{
					if (AP.Level == CurrentLevel)
					{
						from_XPBoost = AP.XPBoost;
						from_HPBoost = AP.HPBoost;
						from_VisualTier = AP.VisualTier;
					}

					if (AP.Level == CurrentLevel + 1)
					{
						to_XPBoost = AP.XPBoost;
						to_HPBoost = AP.HPBoost;
						to_VisualTier = AP.VisualTier;
					}
				}

				// Boosts are stored as fractions and shown as whole percentages, with the int cast
				// truncating toward zero. For example, a from value of 0.1 and a to value of 0.25
				// show 10 on the left and about +15% on the right.
				DescriptionFrom += string.Format (Localizer.text ("BASE_BUILD_XPBONUS"), (int)(from_XPBoost * 100.0f));
				DescriptionTo += "<color=#11ff44>+" + (int)((to_XPBoost - from_XPBoost) * 100.0f) + "%</color>";

				DescriptionFrom += "\n" + string.Format (Localizer.text ("BASE_BUILD_HPBONUS"), (int)(from_HPBoost * 100.0f));
				DescriptionTo += "\n<color=#11ff44>+" + (int)((to_HPBoost - from_HPBoost) * 100.0f) + "%</color>";

				// The target tier is shown only when it rises. Otherwise a bare newline keeps the
				// right column's line count equal to the left column's.
				if (to_VisualTier > from_VisualTier)
				{					
					DescriptionFrom += "\n" + string.Format (Localizer.text ("BASE_BUILD_VISUALTIER"), from_VisualTier);
					DescriptionTo += "\n<color=#11ff44>" + string.Format (Localizer.text ("BASE_BUILD_TIER"), to_VisualTier) + "</color>";
				} else
				{
					DescriptionFrom += "\n" + string.Format (Localizer.text ("BASE_BUILD_VISUALTIER"), from_VisualTier);
					DescriptionTo += "\n";
				}

				// Only the two building types that call this show the unlock hint; for the other
				// types it keeps the hidden state set in OnEnable.
				SetUnlockAtLevel (CurrentLevel);
            }
        }
        else if (BuildingCfg.Type == BaseBuildingType.BUILDING_STANDARD_B)
        {
            if (BuildingCfg.GrindLevels != null)
            {
                float CurrentGrindPerHour = 0.0f;

                float UpgradeGrindPerHour = 0.0f;

                // The per-second grind rate is multiplied by 3600 to give a rate per hour. For
                // example, 0.5 per second gives 1800 per hour.
                if (BuildingCfg.GrindLevels.Count > 0)
                {
                    if (BuildingCfg.GrindLevelsAsArray.Length > 0 && CurrentLevel <= BuildingCfg.GrindLevelsAsArray.Length)
                    {
                        // The current level's entry is at index CurrentLevel - 1, so level 1 reads
                        // element 0.
                        CurrentGrindPerHour = BaseController.GrindAmountPerSecond(BuildingCfg.GrindLevelsAsArray[CurrentLevel - 1].TimeUnit, BuildingCfg.GrindLevelsAsArray[CurrentLevel - 1].TimeUnitsAmount, BuildingCfg.GrindLevelsAsArray[CurrentLevel - 1].AmountPerTime)*60*60;
                    }
                    else
                    {
                        Debug.LogError("Wrong Configuration of GrindLevels...");
                    }

                    // The next level's entry is at index CurrentLevel and exists only below the
                    // array length; at the last level the gain stays 0 and no right-hand line is
                    // added.
                    if (CurrentLevel < BuildingCfg.GrindLevelsAsArray.Length)
                    {
                        if (BuildingCfg.GrindLevelsAsArray.Length > 0 && (CurrentLevel + 1) <= BuildingCfg.GrindLevelsAsArray.Length)
                        {
                            // The gain is the difference of the two hourly rates after truncation.
                            // For example, 2700 per hour at the next level against 1800 now shows
                            // +900.
                            UpgradeGrindPerHour = (int)(BaseController.GrindAmountPerSecond(BuildingCfg.GrindLevelsAsArray[CurrentLevel].TimeUnit, BuildingCfg.GrindLevelsAsArray[CurrentLevel].TimeUnitsAmount, BuildingCfg.GrindLevelsAsArray[CurrentLevel].AmountPerTime) * 60 * 60) - (int)CurrentGrindPerHour;
                        }
                        else
                        {
                            Debug.LogError("Wrong Configuration of GrindLevels...");
                        }
                    }

                    DescriptionFrom += string.Format(Localizer.text("BASE_BUILD_CRYSTALS_PER_HOUR"), (int)CurrentGrindPerHour);
                    if (UpgradeGrindPerHour > 0.0f)
                        DescriptionTo += "<color=#11ff44>+" + (int)UpgradeGrindPerHour + "</color>";
                }
            }
        }
        else if (BuildingCfg.Type == BaseBuildingType.BUILDING_STANDARD_C)
        {
            if (BuildingCfg.BuildLevels != null)
            {
				float from_CoinDropBonus = 0.0f;
				float to_CoinDropBonus = 0.0f;
				
				foreach (var CP in BaseBuildingConfig.Instance.CoinDropBonusIngameParams)
				{
					if (CP.Level == CurrentLevel)
					{
						from_CoinDropBonus = CP.CoinDropBonus;
					}
					
					if (CP.Level == CurrentLevel + 1)
					{
						to_CoinDropBonus = CP.CoinDropBonus;
					}
				}
				
				DescriptionFrom += string.Format (Localizer.text ("BASE_BUILD_COIN_DROPRATE_BONUS"), (int)(from_CoinDropBonus * 100.0f));
				DescriptionTo += "<color=#11ff44>+" + (int)((to_CoinDropBonus - from_CoinDropBonus) * 100.0f) + "%</color>";
				
			}
        }
		else if (BuildingCfg.Type == BaseBuildingType.BUILDING_STANDARD_E)
		{
			if (BuildingCfg.BuildLevels != null)
			{
				float from_DamageBoost = 0.0f;
				float from_HPBoost = 0.0f;
				int from_VisualTier = 0;
					
				float to_DamageBoost = 0.0f;
				float to_HPBoost = 0.0f;
				int to_VisualTier = 0;

				foreach (var AP in BaseBuildingConfig.Instance.RobotWorkshopIngameParams)
				{
					if (AP.Level == CurrentLevel)
					{
						from_DamageBoost = AP.DamageBoost;
						from_HPBoost = AP.HPBoost;
						from_VisualTier = AP.VisualTier;
					}
						
					if (AP.Level == CurrentLevel + 1)
					{
						to_DamageBoost = AP.DamageBoost;
						to_HPBoost = AP.HPBoost;
						to_VisualTier = AP.VisualTier;
					}
				}
					
				DescriptionFrom += string.Format (Localizer.text ("BASE_BUILD_DMGBONUS"), (int)(from_DamageBoost * 100.0f));
				DescriptionTo += "<color=#11ff44>+" + (int)((to_DamageBoost - from_DamageBoost) * 100.0f) + "%</color>";
					
				DescriptionFrom += "\n" + string.Format (Localizer.text ("BASE_BUILD_HPBONUS"), (int)(from_HPBoost * 100.0f));
				DescriptionTo += "\n<color=#11ff44>+" + (int)((to_HPBoost - from_HPBoost) * 100.0f) + "%</color>";

				if (to_VisualTier > from_VisualTier)
				{
					DescriptionFrom += "\n" + string.Format (Localizer.text ("BASE_BUILD_VISUALTIER"), from_VisualTier);
					DescriptionTo += "\n<color=#11ff44>" + string.Format (Localizer.text ("BASE_BUILD_TIER"), to_VisualTier) + "</color>";
				} else
				{
					DescriptionFrom += "\n" + string.Format (Localizer.text ("BASE_BUILD_VISUALTIER"), from_VisualTier);
					DescriptionTo += "\n";
				}

				SetUnlockAtLevel (CurrentLevel);
			}
		}
		else if (BuildingCfg.Type == BaseBuildingType.BUILDING_STANDARD_F)
		{
			if (BuildingCfg.StorageLevels != null)
			{
				// The left column shows the controller's current maximum crystal capacity rather
				// than a value from this building's level table.
				int MaxStorageAmount = BaseController.GetMaximumStorageCapacity(BuildingResourceType.RESOURCE_CRYSTAL);

                DescriptionFrom += string.Format(Localizer.text("BASE_BUILD_CRYSTALS_CAPBONUS"), MaxStorageAmount);

                int StorageUpgradeAmount = 0;

				if (BuildingCfg.StorageLevels.Count > 0 && CurrentLevel < BuildingCfg.StorageLevelsAsArray.Length)
				{
                    if (BuildingCfg.StorageLevelsAsArray.Length > 0 && (CurrentLevel + 1) <= BuildingCfg.StorageLevelsAsArray.Length)
                    {
                        // The right column shows the next level's capacity entry, read at index
                        // CurrentLevel; at the last level nothing is added.
                        StorageUpgradeAmount = BuildingCfg.StorageLevelsAsArray[CurrentLevel].GrindStorageCapacity;
                    }
                    else
                    {
                        Debug.LogError("Wrong Configuration of Storage Levels...");
                    }
				}
                if (StorageUpgradeAmount > 0)
                    DescriptionTo += "<color=#11ff44>+" + StorageUpgradeAmount + "</color>";
			}
		}
        else if (BuildingCfg.Type == BaseBuildingType.BUILDING_DEFENCE_A)
        {
            if (BuildingCfg.BuildLevels != null)
            {
                float CurrentAttackStrength = 0.0f;

                float UpgradeAttackStrength = 0.0f;

                float CurrentHealthStrength = 0.0f;

                float UpgradeHealthStrength = 0.0f;

                // Health and attack each fill one line. The health line comes first, so the attack
                // line starts with a newline.
                if (BuildingCfg.HealthLevels.Count > 0)
                {
                    if (BuildingCfg.HealthLevelsAsArray.Length > 0 && CurrentLevel <= BuildingCfg.HealthLevelsAsArray.Length)
                    {
                        CurrentHealthStrength = BuildingCfg.HealthLevelsAsArray[CurrentLevel - 1].MaxHealth;
                    }
                    else
                    {
                        Debug.LogError("Wrong Configuration of Health Levels...");
                    }

                    // Next-level values are read only while CurrentLevel is 5 or less. At level 6
                    // the upgrade value stays 0, the difference is negative, and no gain is shown.
                    if (CurrentLevel + 1 < 7)
                    {
                        if (BuildingCfg.HealthLevelsAsArray.Length > 0 && (CurrentLevel + 1) <= BuildingCfg.HealthLevelsAsArray.Length)
                        {
                            UpgradeHealthStrength = BuildingCfg.HealthLevelsAsArray[CurrentLevel].MaxHealth;
                        }
                        else
                        {
                            Debug.LogError("Wrong Configuration of Health Levels...");
                        }
                    }

                    DescriptionFrom += string.Format(Localizer.text("BASE_BUILD_HP"), (int)CurrentHealthStrength);
                    // A gain is shown only when the next level is strictly stronger; equal or
                    // lower values add no right-hand line.
                    if (UpgradeHealthStrength - CurrentHealthStrength > 0.0f)
                        DescriptionTo += "<color=#11ff44>+" + (int)(UpgradeHealthStrength - CurrentHealthStrength) + "</color>";
                }

                if (BuildingCfg.AttackLevels.Count > 0)
                {
                    if (BuildingCfg.AttackLevelsAsArray.Length > 0 && CurrentLevel <= BuildingCfg.AttackLevelsAsArray.Length)
                    {
                        CurrentAttackStrength = BuildingCfg.AttackLevelsAsArray[CurrentLevel - 1].Strength;
                    }
                    else
                    {
                        Debug.LogError("Wrong Configuration of Attack Levels...");
                    }

                    if (CurrentLevel + 1 < 7)
                    {
                        if (BuildingCfg.AttackLevelsAsArray.Length > 0 && (CurrentLevel + 1) <= BuildingCfg.AttackLevelsAsArray.Length)
                        {
                            UpgradeAttackStrength = BuildingCfg.AttackLevelsAsArray[CurrentLevel].Strength;
                        }
                        else
                        {
                            Debug.LogError("Wrong Configuration of Attack Levels...");
                        }
                    }

                    DescriptionFrom += "\n" + string.Format(Localizer.text("BASE_BUILD_DMG"), (int)CurrentAttackStrength);

                    if (UpgradeAttackStrength - CurrentAttackStrength > 0.0f)
                        DescriptionTo += "\n<color=#11ff44>+" + (int)(UpgradeAttackStrength - CurrentAttackStrength) + "</color>";
                }
            }
        }

        // Both texts pass through the setters, which upper-case them, including the color tags
        // inside DescriptionTo.
        SetUpgradeDescription(DescriptionFrom);

        SetUpgradeToDescription(DescriptionTo);
    }

    /// <summary>
    /// Renames the button's GameObject; any later lookup by object name, such as GameObject.Find,
    /// sees the new name.
    /// </summary>
    public void SetFakeButtonName(string NewName)
    {
        if (FakeButton != null)
        {
            FakeButton.gameObject.name = NewName;
        }
    }
}
