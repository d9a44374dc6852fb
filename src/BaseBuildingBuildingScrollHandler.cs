/*
 * Builds and tears down the scrolling list of buildings the player can place on the selected base
 * slot. ShowBuildingList reads the selected slot from BaseController and filters the building
 * configuration by enabled state, slot type and instance limits. It then creates one panel per
 * remaining building in a horizontal row and fills in icon, texts, first-level time, price and
 * availability. HideBuildingList destroys those panels and resets the controller's panel flags,
 * back button and window stack. RefreshBuildingsList and AutoBuyBuildingClick act on the panels
 * currently under BuildingsContainer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BaseBuildingBuildingScrollHandler : MonoBehaviour {
	public BaseController BaseController;
	public BaseBuildingInGameTutorial TutorialHandler;

	public GameObject BuildingsScroll;
	public GameObject BuildingsContainer;
	public Text BuildingsContainerNoElementsText;
	public GameObject BuildingsContainerElementPrefab;

    public void ShowBuildingList() {
        // Until the tutorial has been seen, horizontal scrolling stays off and no back-button
        // action is registered.
        bool TutorialSeen = this.BaseController.GetTutorialSeen();

		int BuildingSlotId = this.BaseController.GetSlotIndexSelectedByPlayer();
		int BuildingSlotIdBegingBuilt = this.BaseController.SlotBeingBuiltIndex;
		// The selected index is used directly, so it must be a valid position in SlotList.
		BaseSlot BaseSlot = this.BaseController.SlotList[BuildingSlotId];

        BuildingsScroll.GetComponent<ScrollRect>().horizontal = TutorialSeen;

        // When the panel is already open, its old entries are destroyed before the early return
        // below can happen.
        if (this.BaseController.GetBuildingListPanelIsActive()) {
            // Clear Current Panel
            foreach(Transform child in BuildingsContainer.transform) {
                Destroy(child.gameObject);
            }
        }

        this.BaseController.SetBuildingListPanelIsActive(true);
		//check if selected building slot is one we already are building at
		if (BuildingSlotId != BuildingSlotIdBegingBuilt && BuildingSlotIdBegingBuilt != -1) {
            this.BaseController.ShowUpgradeInProgressPanel();
            return;
		}

		if (TutorialSeen) 
		{
			AndroidBackButtonManager.Instance.SetAndroidBackButton(this.BaseController.HideBuildingListByClickingOutside);
		}

		BuildingsContainerNoElementsText.gameObject.SetActive(false);
		BuildingsScroll.SetActive(true);

		// Destroy takes effect at the end of the frame, so the old children still exist during
		// this call and the new panels are added next to them.
		foreach(Transform child in BuildingsContainer.transform) {
			Destroy(child.gameObject);
		}
        
		Vector3 BaseBuildingPanelPivotPoint = BuildingsContainer.transform.position;
		BaseBuildingPanelPivotPoint.x += 2.5f;//bag fix - cant change master container pivot point, or it will impact everything

		// Counter counts panels created and sets each one's x offset: panel n sits n * 5 units
		// right of the shifted pivot, so the third panel (Counter 2) is 10 units out.
		Int32 Counter = 0;
		Int32 Distance = 5;

		//for player base
		foreach (BuildingConfig BuildingConfig in BaseBuildingConfig.Instance.BuildingsConfiguration)
		{
			// Only buildings whose level list length equals their declared maximum level and whose
			// slot type fits the selected slot are listed.
			if (BuildingConfig.Enabled == true /*disabled buildings are never created*/
				&& BuildingConfig.MaximumBuildLevel == BuildingConfig.BuildLevels.Count//building with build levels, is the one just created, if it was tampered with, this needs to be removed
				&& BuildingConfig.SlotType == BaseSlot.Type)
			{
				// A MaximumNumberOfInstances below 1 means no limit; otherwise the building is
				// skipped once that many exist, e.g. a limit of 2 with 2 built hides it.
				if (BuildingConfig.MaximumNumberOfInstances >= 1)
				{
					Int32 TotalNumberOfInstances = this.BaseController.GetAlreadyBuiltNumber(BuildingConfig.Type);
					if (TotalNumberOfInstances >= BuildingConfig.MaximumNumberOfInstances)
					{
						continue;//dont add this building to the list
					}
				}
				
				Int32 TimeUnitAmountInSeconds = 60 * 60;
				TimeUnit TimeUnitType = TimeUnit.TIMEUNIT_HOUR;
				Int32 TimeUnitsAmount = 1;

				// Only the first build level is shown, since this list offers new buildings; the
				// first entries of both the time and price arrays must exist.
				TimeUnitAmountInSeconds = this.BaseController.TimeUnitToSeconds(BuildingConfig.BuildTimesAsArray[0].TimeUnit, BuildingConfig.BuildTimesAsArray[0].TimeUnitsAmount);
				TimeUnitType = BuildingConfig.BuildTimesAsArray[0].TimeUnit;
				TimeUnitsAmount = BuildingConfig.BuildTimesAsArray[0].TimeUnitsAmount;
				// With time gates off the panel shows a zero build time, while the time unit is
				// kept.
				if (BaseController.GetTimeGatesEnabled() == false)
				{
					TimeUnitsAmount = 0;
				}
				
				Int32 Crystals = BuildingConfig.BuildPricesAsArray[0].CrystalAmount;
				Int32 Coins = BuildingConfig.BuildPricesAsArray[0].CoinAmount;
              
				GameObject PanelClone = Instantiate(BuildingsContainerElementPrefab);
				PanelClone.transform.SetParent(BuildingsContainer.transform, false);
				Vector3 NewPosition = BaseBuildingPanelPivotPoint + new Vector3(Counter * Distance, 0, 0);
				PanelClone.transform.position = NewPosition;
				Counter++;
				
				BaseBuildingPanel BaseBuildingPanel = PanelClone.GetComponent<BaseBuildingPanel>();
				
				RenderTexture renderTexture = null;
				if (BaseBuildingRenderedTextures.Instance != null) {
					renderTexture = BaseBuildingRenderedTextures.Instance.GetBuildingIconTexture (BuildingConfig.Type, 1);
				}
				BaseBuildingPanel.SetBuildingIcon (renderTexture);
                BaseBuildingPanel.SetName(Localizer.text(BuildingConfig.Name));
                BaseBuildingPanel.SetDescription(Localizer.text(BuildingConfig.Description));
                BaseBuildingPanel.SetBuildTime(TimeUnitType, TimeUnitsAmount);
				BaseBuildingPanel.SetCrystalsAmount(Crystals);
				BaseBuildingPanel.SetCoinsAmount(Coins);
				BaseBuildingPanel.SetBuildingType(BuildingConfig.Type);
				BaseBuildingPanel.SetFirstBuild(true);
				// Counter was already incremented, so Counter-1 is this panel's zero-based
				// position, giving BuildButton_0 for the first panel.
				BaseBuildingPanel.SetFakeButtonName("BuildButton_" + (Counter-1));
				
				//check if can be build
				Int32 AvaliabilityId = this.BaseController.CheckBuildingUpgradeByPlayerLevelAvailability(BuildingConfig, BaseSlot.Level+1);
				if (AvaliabilityId == 0)
				{
					BaseBuildingPanel.SetBuildingAvailability(0);
				}
				else
				{
					BaseBuildingPanel.SetBuildingAvailability(AvaliabilityId);
				}
				if (AvaliabilityId == 0)
				{
					//quick price check for buying coins and resources
					Boolean IsEnough = this.BaseController.CheckBuildingUpgradeByCoinsAndResourcesAvailability(BuildingConfig, BaseSlot.Level);
					if (!IsEnough)
					{
						BaseBuildingPanel.SetBuildingAvailability(-1);
					}
				}
			}
			this.gameObject.SetActive(true);
		}


		// No building passed the filters, so the empty-list text is shown instead.
		if (Counter == 0)
		{
            this.BuildingsContainerNoElementsText.gameObject.SetActive(true);
		}

		this.BaseController.SetBuildingListPanelIsActive(true);
		this.BaseController.SetOnUiPanelIsShownAction(true);
        // Pushed onto the window stack here; HideBuildingList pops one window from it.
        GameData.Instance.pushWindowOnStack(this.gameObject);
    }

	/// <summary>
	/// Destroys the panels, hides this object and clears the controller flags and back-button
	/// action set when the list was shown.
	/// </summary>
	public void HideBuildingList()
	{
        foreach(Transform child in BuildingsContainer.transform) {
            Destroy(child.gameObject);
        }
        this.gameObject.SetActive(false);

        this.BaseController.SetBuildingListPanelIsActive(false);
        this.BaseController.SetOnUiPanelIsShownAction(false);
        AndroidBackButtonManager.Instance.ClearAndroidBackButton();
		this.BaseController.ResetNumberOfUiPanelIsShownAtTheMoment();
        GameData.Instance.popLastWindowFromStack();
    }

	//to get rid of "build" glitch after poping up costs panel
	public void RefreshBuildingsList()
	{
		// Only re-checks coin and resource availability on existing panels; it does not rebuild
		// the list or re-check player level.
		if (this.BaseController.GetBuildingListPanelIsActive())
		{
			foreach (Transform child in this.BuildingsContainer.transform)
			{
				BaseBuildingPanel BaseBuildingPanel = child.gameObject.GetComponent<BaseBuildingPanel>();
				if (BaseBuildingPanel != null)
				{
					BaseBuildingPanel.RefreshCoinAndResourceBuildingAvailability();
				}
			}
		}
	}
	
	/// <summary>
	/// Triggers auto-build on each listed panel of that type; if the type is not listed, nothing
	/// happens.
	/// </summary>
	public void AutoBuyBuildingClick(BaseBuildingType BuildingType)
	{
		foreach (Transform child in this.BuildingsContainer.transform)
		{
			BaseBuildingPanel BaseBuildingPanel = child.gameObject.GetComponent<BaseBuildingPanel>();
			if (BaseBuildingPanel != null)
			{
				if (BaseBuildingPanel.GetAssignedBuildingType() == BuildingType)
				{
					BaseBuildingPanel.AutoBuildPress();
				}
			}
		}
	}
}
