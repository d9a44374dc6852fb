/*
 * Opens a reward chest on screen, picks the skill cards inside it, grants their tokens and
 * animates the reveal. OnEnable reads the front config of ChestsConfigs and draws distinct skills,
 * weighted by the frequency of each rarity. It then spreads TotalTokenAmount tokens over those
 * skills, granting each token to GameData at once and turning draws on finished skills into refund
 * gems. TapToOpenClicked plays the chest clip and times the card, coin and continue-button
 * animations from that clip's length. OnContinue pays out coins and gems and may leave the scene,
 * and OnDisable pops the queue and re-enables the panel for the next chest.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Reveals one chest per enable. ChestsConfigs works as a queue and its first entry is always the
/// chest being shown. Card tokens are granted when the panel is enabled; coins and refund gems are
/// granted in OnContinue, or before the another-chest video rolls the chest again.
/// </summary>
public class ChestOpeningPanelHandler : MonoBehaviour
{
    public List<TokenCurrencyChest> ChestsConfigs;
    public GridLayoutGroup TokensGridLayoutGroup;
    public GameObject CurrencyObject;
    public Text CurrencyText;
    public GameObject ContinueButton;
    public GameObject DoubleChestButton;
    /// <summary>
    /// Invoked at most once per OnContinue and then cleared, so a caller must set it again for each
    /// chest it wants to be told about.
    /// </summary>
    public System.Action ContinueButtonAction;
    public GameObject TapToOpen;
    public ParticleSystem SplendorParticles;
    public GameObject ChestsParent;
    public GameObject CardsGrid;
    public GameObject SkillCardPrefab;
    public Button FadeButton;
    public GameObject BonusGemsParent;
    public Text BonusGemsAmountText;
    /// <summary>
    /// Read in OnEnable for every queued chest; OnDisable sets it back to true only when the last
    /// chest closes, so a false set by the caller covers the whole queue.
    /// </summary>
    public bool SendPurchaseAnalytics = true;
    /// <summary>
    /// Loaded by OnContinue only when the active scene is not named "MainMenu".
    /// </summary>
    public string SceneToLoad = "MainMenu";
    /// <summary>
    /// A chest model is chosen when its GameObject name equals the config asset's name; with no
    /// match no model shows and the open delay falls back to one second.
    /// </summary>
    public List<GameObject> ChestsForAnimation;

    /// <summary>
    /// When above zero, caps each card's token count in calculateSkillCardsAmounts; a draw that
    /// would go past the cap grants nothing and is not refunded. TapToOpenClicked resets it to
    /// zero, so it applies to one chest only.
    /// </summary>
    public int ForcedTokensCount = 0;

    /// <summary>
    /// Pool of seven card views built in Awake; a chest must not select more cards than this, since
    /// OnEnable and TapToOpenClicked index it by card position.
    /// </summary>
    private List<SkillCardHandler> SkillCardHandlers;

    /// <summary>
    /// Rebuilt from the current config in each OnEnable, before selection reads it.
    /// </summary>
    private Dictionary<PriceListIds, float> raritiesFrequencies;
    /// <summary>
    /// Set only in AnotherChestClicked and never cleared in this class, so after one rewarded roll
    /// this instance does not offer the another-chest button again.
    /// </summary>
    private bool doubleRewardClicked = false;

    private List<Skill> selectedSkillCards;
    private List<int> selectedSkillCardsAmounts; // [3;5;1;5] (1 in tutorial)
    private int displayedCardsAmount; // 4
    /// <summary>
    /// Both are reset at the start of each amounts calculation; one gem per refunded draw, paid in
    /// OnContinue or before a re-roll.
    /// </summary>
    private int amountOfRefundedCards;
    private int amountOfRefundedGems;

    /// <summary>
    /// Particle effects parented to revealed cards, destroyed on continue or re-roll.
    /// </summary>
    private List<GameObject> cardEffects = new List<GameObject>();

    private Coroutine anotherChestButtonCoroutine;
    
    protected virtual void Awake()
    {
        SkillCardHandlers = new List<SkillCardHandler>();
        // Seven views are created once and reused; OnEnable only activates the first
        // displayedCardsAmount of them.
        for (int i = 0; i < 7; i++)
        {
            var newCard = Instantiate(SkillCardPrefab, this.CardsGrid.transform, false);
            SkillCardHandlers.Add(newCard.GetComponent<SkillCardHandler>());
        }

        // Moved to the end of its parent's child order after the cards have been added.
        this.CurrencyObject.transform.SetAsLastSibling();
    }

    protected virtual void OnEnable()
	{
        GameData.Instance.disableAndroidBackButton();

        // Each enable re-reads the front config, so the frequencies match the chest being shown.
        raritiesFrequencies = new Dictionary<PriceListIds, float>()
        {
            {PriceListIds.LIST_PRICE_COMMON, this.getCurrentChestConfig().CommonTokenFrequency},
            {PriceListIds.LIST_PRICE_RARE, this.getCurrentChestConfig().RareTokenFrequency},
            {PriceListIds.LIST_PRICE_EPIC, this.getCurrentChestConfig().EpicTokenFrequency},
            {PriceListIds.LIST_PRICE_GALACTIC, this.getCurrentChestConfig().GalacticTokenFrequency}
        };

        // Selection and amounts run here, so tokens reach GameData as soon as the panel is
        // enabled, before the player taps.
        this.selectedSkillCards = selectSkillCards();
        this.selectedSkillCardsAmounts = calculateSkillCardsAmounts(selectedSkillCards);
        this.displayedCardsAmount = selectedSkillCards.Count;

        TokensGridLayoutGroup.enabled = true;

        this.BonusGemsParent.SetActive(false);

        bool currencyObjectShouldBeActive = getCurrentChestConfig().CoinsAmount != 0 ;
        this.CurrencyObject.SetActive(currencyObjectShouldBeActive);

        this.TapToOpen.SetActive(true);

        // Column count for the grid: above three cards it is (n + 2) / 2 with integer division, so
        // 4 or 5 cards give 3 columns and 7 give 4; three or fewer cards use 4 columns.
        if (displayedCardsAmount > 3)
        {
            TokensGridLayoutGroup.constraintCount = (displayedCardsAmount + 2) / 2;
        }
        else
        {
            TokensGridLayoutGroup.constraintCount = 4;
        }

        // Shown cards, and the coin object below, start at zero scale; delayedAppearAnimation
        // scales them to 1 after the chest opens.
        for (int i = 0; i < displayedCardsAmount; i++)
        {
            SkillCardHandlers[i].gameObject.transform.localScale = Vector3.zero;
        }
        
        if (getCurrentChestConfig().CoinsAmount != 0)
        {
            this.CurrencyObject.transform.localScale = Vector3.zero;
        }

        for (int i = 0; i < SkillCardHandlers.Count; i++)
        {
            // Pooled cards past the selected count are hidden.
            SkillCardHandlers[i].gameObject.SetActive(i < displayedCardsAmount);
        }

        SplendorParticles.Play();

        // All chest models are hidden, then the matching one is shown posed at the first frame of
        // its clip.
        ChestsForAnimation.ForEach(x =>
        {
            x.gameObject.SetActive(false);
        });
        var chestForAnimation = ChestsForAnimation.Find(x => x.name.Equals(getCurrentChestConfig().name));
        if (chestForAnimation != null)
        {
            chestForAnimation.SetActive(true);
            Animation anim = chestForAnimation.GetComponent<Animation>();
            anim.clip.SampleAnimation(chestForAnimation, 0.0f);
        }

        // The chest grows from zero over 0.6s with overshoot; stopping tweens first keeps the
        // earlier shrink from delayedContinueButtonShow from running against it on a re-enable.
        ChestsParent.transform.localScale = Vector3.zero;
        iTween.Stop(ChestsParent);
        iTween.ScaleTo(ChestsParent, new Hashtable() {
            {"scale", new Vector3(1, 1, 1)},
            {"time", 0.6f},
            {"islocal", true},
            {"easetype", iTween.EaseType.easeOutBack},
            {"delay", 0.02f}
        });

        // Continue, another-chest and fade controls stay off until delayedContinueButtonShow turns
        // them on.
        ContinueButton.SetActive(false);
        DoubleChestButton.SetActive(false);
        this.FadeButton.enabled = false;

        if (SendPurchaseAnalytics)
        {
            SWRVE.SendPurchase(getCurrentChestConfig().ChestName, "HC", getCurrentChestConfig().GemsCost, 1);
        }

        AudioManager.Instance.playSound(getCurrentChestConfig().ChestShowSound);
    }

    /// <summary>
    /// Front of the queue; throws if ChestsConfigs is empty.
    /// </summary>
    protected TokenCurrencyChest getCurrentChestConfig()
	{
        return ChestsConfigs[0];
    }
    

    public void OnDisable()
    {
        if (GameData.Instance)
        {
            GameData.Instance.setAndroidBackButtonAction(null);

            // With more chests queued, the front one is dropped and the re-enable runs on
            // GameData's coroutine runner, since an inactive object cannot run its own coroutines;
            // waiting for the end of the frame lets the current disable finish first.
            if (ChestsConfigs.Count > 1)
            {
                ChestsConfigs.RemoveAt(0);
                GameData.Instance.StartCoroutine(openAnotherChest());
            } else
            {
                this.SendPurchaseAnalytics = true;
            }
        }
    }

    System.Collections.IEnumerator openAnotherChest()
    {
        yield return new WaitForEndOfFrame();
        // If the panel is already active again, as after AnotherChestClicked, SetActive(true) does
        // not run OnEnable a second time.
        this.gameObject.SetActive(true);
    }

    public void TapToOpenClicked()
    {
        TapToOpen.SetActive(false);
        SplendorParticles.Stop();
        // The grid is switched off one frame later, after it has laid out the active cards, so
        // delayedAppearAnimation can read each laid-out position as its move target without the
        // layout group overriding it.
        StartCoroutine(delayedGridLayoutGroupDisable());

        var chestForAnimation = ChestsForAnimation.Find(x => x.name.Equals(getCurrentChestConfig().name));
        float chestAnimationDuration = 1.0f;
        if (chestForAnimation != null)
        {
            Animation anim = chestForAnimation.GetComponent<Animation>();
            // Cards start appearing 0.05s after the clip ends.
            chestAnimationDuration = anim.clip.length + 0.05f;
            anim.Play();
        }

        AudioManager.Instance.playSound(getCurrentChestConfig().ChestOpenSound);

        const float delayDelta = 0.4f;
        // With 4 cards and a 1.0s clip the base is 1.05s: cards appear at 1.05, 1.45, 1.85 and
        // 2.25s, coins at 2.65s, and the continue step at 0.4*4+1+1.05 = 3.65s.
        for (int i = 0; i < displayedCardsAmount; i++)
        {
            StartCoroutine(delayedAppearAnimation(SkillCardHandlers[i].gameObject, i, chestAnimationDuration + i * delayDelta));
        }
        if (getCurrentChestConfig().CoinsAmount != 0)
        {
            // The coin object gets index displayedCardsAmount, which is past the card list, so
            // delayedAppearAnimation gives it gold particles.
            StartCoroutine(delayedAppearAnimation(CurrencyObject, displayedCardsAmount, chestAnimationDuration + displayedCardsAmount * delayDelta));
        }

        StartCoroutine(delayedContinueButtonShow(delayDelta * displayedCardsAmount + 1.0f + chestAnimationDuration));

        // Card views receive their skill and token count here, while still at zero scale.
        for (int i = 0; i < selectedSkillCards.Count; i++)
        {
            int amount = selectedSkillCardsAmounts[i];
            SkillCardHandlers[i].SetMultipleAmount(amount);
            SkillCardHandlers[i].setSkill(selectedSkillCards[i]);
            SkillCardHandlers[i].Refresh();
        }

        GameData.Instance.SendSkillStatusEvent();

        // The cap has already been used by this chest's amounts in OnEnable.
        ForcedTokensCount = 0;

        CurrencyText.text = "x " + getCurrentChestConfig().CoinsAmount.ToString();
    }

    IEnumerator delayedGridLayoutGroupDisable()
    {
        yield return new WaitForEndOfFrame();
        this.TokensGridLayoutGroup.enabled = false;
    }

    System.Collections.IEnumerator delayedContinueButtonShow(float delay)
    {
        yield return new WaitForSeconds(delay);

        // The chest shrinks away over 0.6s once the reveal is done.
        iTween.Stop(ChestsParent);
        iTween.ScaleTo(ChestsParent, new Hashtable() {
            {"scale", new Vector3(0, 0, 0)},
            {"time", 0.6f},
            {"islocal", true},
            {"easetype", iTween.EaseType.easeInBack},
            {"delay", 0.02f}
        });

        this.ContinueButton.SetActive(true);

        // Refund gems are shown only when at least one draw was refunded.
        if (amountOfRefundedGems > 0)
        {
            BonusGemsParent.SetActive(true);
            BonusGemsAmountText.text = amountOfRefundedGems.ToString();
        }

        // The fade button and the another-chest button appear only after the tutorial; the latter
        // also requires a scene other than "MainMenu" and no re-roll already used.
        if (GameData.Instance.isTutorialCompleted() == true)
        {
            this.FadeButton.enabled = true;

            bool isInMainMenu = SceneManager.GetActiveScene().name == "MainMenu";

            if (isInMainMenu == false && doubleRewardClicked == false)
            {
                anotherChestButtonCoroutine = StartCoroutine(updateAnotherChestButton());
            }
        }
    }

    private IEnumerator updateAnotherChestButton()
    {
        // Polls every 0.25s so the button follows ad availability; it runs until
        // AnotherChestClicked stops it or disabling the object stops its coroutines.
        while (true)
        {
            this.DoubleChestButton.SetActive(AdvertisementManager.Instance != null && AdvertisementManager.Instance.HasRewardedVideo());
            yield return new WaitForSeconds(0.25f);
        }
    }

    public void AnotherChestClicked()
    {
        // Effects of the current reveal are removed before the panel re-rolls.
        DestroyUnusedCardEffects();
        this.doubleRewardClicked = true;
        this.DoubleChestButton.SetActive(false);
        if (anotherChestButtonCoroutine != null)
        {
            StopCoroutine(anotherChestButtonCoroutine);
            anotherChestButtonCoroutine = null;
        }

        var evt = new SWRVE.EventBuilder();
        evt.AddParam("where", "anotherChest");
        SWRVE.SendEvent("ads.rewardedShow", evt);

        AdvertisementManager.Instance.ShowRewardedVideo((bool success) =>
        {
            var evt2 = new SWRVE.EventBuilder();
            evt2.AddParam("where", "anotherChest");
            evt2.AddParam("rewarded", success ? 1 : 0);
            SWRVE.SendEvent("ads.rewardedClose", evt2);

            if (success)
            {
                // The shown chest's coins and refund gems are granted first, as the roll below
                // resets them. The config is queued once more, so OnDisable drops only that copy.
                GameData.Instance.addCoins(getCurrentChestConfig().CoinsAmount, getCurrentChestConfig().ChestName, true);
                if (this.amountOfRefundedGems > 0)
                {
                    GameData.Instance.addGems(this.amountOfRefundedGems, "ChestRefund", true);
                }
                ChestsConfigs.Insert(0, getCurrentChestConfig());
                // SetActive(false) runs OnDisable, which removes one copy and leaves the same
                // config at the front; SetActive(true) then runs OnEnable to roll it again,
                // granting new tokens.
                this.gameObject.SetActive(false);
                this.gameObject.SetActive(true);
            }
        });
    }

    private System.Collections.IEnumerator delayedAppearAnimation(GameObject targetObject, int particlesIndex, float delay)
    {
        const float slitAnimationDuration = 0.3f;
        const float etcAnimationDuration = 0.5f;
        
        yield return new WaitForSeconds(delay);

        iTween.ScaleTo(targetObject, new Hashtable() {                          // Slit animation
            { "scale", new Vector3(1.0f, 1.0f, 1.0f) },
            { "time", slitAnimationDuration },
            { "islocal", true },
            { "easetype", iTween.EaseType.easeOutBack },
        });

        // Integer Random.Range excludes its upper bound, so sign is -1 or +1 and the tilt is 30 to
        // 45 degrees; sign -1 with 10 gives -40.
        float sign = Random.Range(0, 2) * 2 - 1;
        float rotationAngle = sign * (30.0f + Random.Range(0.0f, 15.0f));
        targetObject.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, rotationAngle));
        iTween.RotateTo(targetObject, new Hashtable()                           // Return rotation to normal (0 degrees)
        {
            { "rotation", new Vector3(0.0f, 0.0f, 0.0f) },
            { "time", etcAnimationDuration },
            { "islocal", true },
            { "easetype", iTween.EaseType.easeOutBack }
        });

        // The position set by the grid is the target: the object jumps to its parent's centre in X
        // and Y, keeping Z, and slides back.
        Vector3 targetPosition = targetObject.transform.localPosition;
        targetObject.transform.localPosition = new Vector3(0.0f, 0.0f, targetPosition.z);
        iTween.MoveTo(targetObject, new Hashtable()                             // Return position to normal (by X,Y)
        {
            { "position", targetPosition },
            { "time", etcAnimationDuration },
            { "islocal", true },
            { "easetype", iTween.EaseType.easeOutBack }
        });

        AudioManager.Instance.playSound(SoundIds.SOUND_TOKEN_GALACTIC);

        GameObject cardEffect;
        // Indices inside the card list load particles named after the card's GetRarity; any other
        // index, which is the coin object, loads gold.
        if (particlesIndex < selectedSkillCards.Count)
        {
            cardEffect = Instantiate(Resources.Load("Effects/Particles/CardOpeningParticles_" + selectedSkillCards[particlesIndex].GetRarity())) as GameObject;
            cardEffects.Add(cardEffect);
        }
        else
        {
            cardEffect = Instantiate(Resources.Load("Effects/Particles/CardOpeningParticles_Gold")) as GameObject;
            cardEffects.Add(cardEffect);
        }
            
        // Parented so the effect moves and scales with the object, at a fixed local offset,
        // rotation and scale.
        cardEffect.transform.SetParent(targetObject.transform);

        cardEffect.transform.localPosition = new Vector3(0.0f, 0.0f, -15.0f);
        cardEffect.transform.localRotation = Quaternion.Euler(new Vector3(-90.0f, 180.0f, 0.0f));
        cardEffect.transform.localScale = new Vector3(5.0f, 5.0f, 5.0f);
    }
	
	/// <summary>
	/// Initializes the available skills in additional dictionary assembled from all existing skills.
	/// Under each price list id there is a list of skills that have same priceListId and are available for lottery at the moment
	/// They have to meet additional requirements.
    /// Requirements: skill has one, not found yet token, is not maxed level, not in locked category.
	/// </summary>
	/// <returns>available skills</returns>
	private Dictionary<PriceListIds, List<Skill>> getAvailableSkills()
	{
		// Every skill's UpgradePrices must be one of these four keys, or the indexer below throws;
		// grouping puts each skill in exactly one rarity list.
		Dictionary<PriceListIds, List<Skill>> availableSkills = new Dictionary<PriceListIds, List<Skill>> {
			{ PriceListIds.LIST_PRICE_COMMON, new List<Skill>() },
			{ PriceListIds.LIST_PRICE_RARE, new List<Skill>() },
			{ PriceListIds.LIST_PRICE_EPIC, new List<Skill>() },
			{ PriceListIds.LIST_PRICE_GALACTIC, new List<Skill>() }
		};
		
		PioneerSkills skills = GameData.Instance.getSkills();
		foreach (KeyValuePair<string, Skill> pair in skills.SkillsDictionary)
		{			
			Skill skill = pair.Value;
			availableSkills[skill.UpgradePrices].Add(skill);
		}

		// Each list is then filtered to lottery-eligible skills; a rarity with none keeps an empty
		// list.
		return new Dictionary<PriceListIds, List<Skill>> {
			{ PriceListIds.LIST_PRICE_COMMON, getAvailableSkills(availableSkills[PriceListIds.LIST_PRICE_COMMON]) },
			{ PriceListIds.LIST_PRICE_RARE, getAvailableSkills(availableSkills[PriceListIds.LIST_PRICE_RARE]) },
			{ PriceListIds.LIST_PRICE_EPIC, getAvailableSkills(availableSkills[PriceListIds.LIST_PRICE_EPIC]) },
			{ PriceListIds.LIST_PRICE_GALACTIC, getAvailableSkills(availableSkills[PriceListIds.LIST_PRICE_GALACTIC]) }
		};
	}

	private List<Skill> getAvailableSkills(List<Skill> skills)
	{
		List<Skill> availableSkills = new List<Skill>();
		for (int i = 0; i < skills.Count; i++)
		{
			if (isSkillAvailableForLottery(skills[i]))
			{
				availableSkills.Add(skills[i]);
			}
		}
		return availableSkills;
	}

	private bool isSkillAvailableForLottery(Skill skill)
	{  
		// BannedCategories comes from the front config, so eligibility depends on which chest is
		// shown.
		return !skill.IsLocked()
			&& !skill.AreAllTokensFound()
			&& !skill.IsMaxLevel()
			&& !getCurrentChestConfig().BannedCategories.Contains(skill.Category);
	}

	/// <summary>
	/// picks random skill from list of skills
	/// </summary>
	/// <returns>The random skill card.</returns>
	/// <param name="skills">Skills.</param>
	private Skill pickRandomSkillFromList(List<Skill> skills)
	{
		if (skills.Count == 0)
		{
			return null;
		}
		
		int randomSkillIndex = Random.Range(0, skills.Count);
		return skills[randomSkillIndex];
    }

	/// <summary>
	/// Picks random skill card to include in lottery
	/// </summary>
	/// <returns>The random skill card.</returns>
	/// <param name="availableSkills">Available skills.</param>
	private Skill selectSkillCard(Dictionary<PriceListIds, List<Skill>> availableSkills)
    {
        // picking non-empty rarities
        List<PriceListIds> nonEmptyPriceLists = new List<PriceListIds>();
		List<float> nonEmptyPriceListFrequencies = new List<float>();

        foreach (KeyValuePair<PriceListIds, List<Skill>> availableSkillsPair in availableSkills)
		{
			// A rarity qualifies only with at least one eligible skill and a positive frequency;
			// with frequencies 60, 30, 10, 0 and no eligible rare skill, common and epic remain,
			// weighted 60 and 10.
			if (availableSkillsPair.Value.Count > 0 && raritiesFrequencies[availableSkillsPair.Key] > 0)
			{
				nonEmptyPriceLists.Add(availableSkillsPair.Key);
				nonEmptyPriceListFrequencies.Add(raritiesFrequencies[availableSkillsPair.Key]);
			}
        }

        if (nonEmptyPriceLists.Count == 0)
        {
            return null;
        }

        // picking rarity with frequencies in consideration
        int listIndex = Utils.PickRandomIndex(nonEmptyPriceListFrequencies);
        PriceListIds priceListId = nonEmptyPriceLists[listIndex];

        // picking a specific skill card of corresponding rarity
        Skill selected = pickRandomSkillFromList(availableSkills[priceListId]);
        if (selected != null)
        {
            // Removing the winner keeps later calls in the same selection from picking it again.
            removeSkillFromAvailableList(selected, availableSkills);
        }

        return selected;
    }

	private void removeSkillFromAvailableList(Skill skill, Dictionary<PriceListIds, List<Skill>> availableSkills)
	{
		// removing skill from availableSkillsList list in availableSkills
		foreach (KeyValuePair<PriceListIds, List<Skill>> availableSkillsPair in availableSkills)
		{
			// Stops at the first list holding the skill, which is its only list after grouping.
			if (availableSkillsPair.Value.Contains(skill))
			{
				availableSkillsPair.Value.Remove(skill); // modifying actually goes to availableSkillsPair.Value list itself
				return;
			}
		}
	}

	/// <summary>
	/// Picks two skills to force in tutorial chest if haven't been collected within previous tutorial chests already
	/// </summary>
	/// <returns>The tutorial chest skills.</returns>
	/// <param name="availableSkills">Available skills.</param>
	private List<Skill> selectTutorialChestSkills(Dictionary<PriceListIds, List<Skill>> availableSkills)
    {
        List<Skill> result = new List<Skill>();

        Skill healthPassive = GameData.Instance.getSkills().PassiveIncreasedHealth;
        Skill healthPack = GameData.Instance.getSkills().HealthPack;

        // Adds at most one skill: the health passive while it has no token and level 0, otherwise
        // the health pack under the same test.
        if (GameData.Instance.getTokenCount(healthPassive.Id) < 1 && GameData.Instance.getSkillLevel(healthPassive.Id) == 0)
        {
            result.Add(healthPassive);
            removeSkillFromAvailableList(healthPassive, availableSkills);
        }
        else if (GameData.Instance.getTokenCount(healthPack.Id) < 1 && GameData.Instance.getSkillLevel(healthPack.Id) == 0)
        {
            result.Add(healthPack);
            removeSkillFromAvailableList(healthPack, availableSkills);
        }

        return result;
    }

    /// <summary>
    /// Selects skill cards for lottery.
    /// </summary>
    /// <returns>Skill cards for lottery.</returns>
    private List<Skill> selectSkillCards()
    {
		Dictionary<PriceListIds, List<Skill>> availableSkills = getAvailableSkills();

		List<Skill> selectedSkillCards = new List<Skill>();
		if (GameData.Instance.isTutorialCompleted() == false)
		{
			selectedSkillCards = selectTutorialChestSkills(availableSkills);
		}
		
		// Tutorial picks count toward the configured card count; 4 configured with one forced
		// skill leaves 3 draws.
		int remainingCardAmount = getCurrentChestConfig().DisplayedCardsAmount - selectedSkillCards.Count;
		for (int i = 0; i < remainingCardAmount; i++)
		{
			Skill selected = selectSkillCard(availableSkills);
			if (selected != null)
			{
				selectedSkillCards.Add(selected);
			}
			else
			{
				// Ends early once no rarity has eligible skills, so a chest can show fewer cards
				// than configured.
				break;
			}
		}
		
		return selectedSkillCards;
    }
	
    /// <summary>
    /// Calculates the skill card amounts randomly based on normalized rarities.
    /// </summary>
    /// <returns>The skill card amounts.</returns>
    /// <param name="selectedSkills">Selected skills.</param>
    private List<int> calculateSkillCardsAmounts(List<Skill> selectedSkills)
    {
        // first, fill minimum amount of cards: 1 per skill card
        List<int> amounts = new List<int>();
        for (int i = 0; i < selectedSkills.Count; i++)
        {
            amounts.Add(1);
            // This guaranteed token is granted to GameData right away, like every token drawn
            // below.
            GameData.Instance.addTokens(selectedSkills[i].Id, 1);
        }

        List<float> cardFrequencies = this.calculateCardNormalizedFrequencies(selectedSkills);

        // then fill the rest of cards amounts with random lottery
        int remainingCardAmount = getCurrentChestConfig().TotalTokenAmount - amounts.Count;
        this.amountOfRefundedCards = 0;
        this.amountOfRefundedGems = 0;
        for (int i = 0; i < remainingCardAmount; i++)
        {
            int randomIndex = Utils.PickRandomIndex(cardFrequencies);
            // A draw on a skill whose tokens are all found becomes one refunded card and one gem;
            // the Count check comes first, so an empty selection never indexes the list.
            if (selectedSkills.Count == 0 || selectedSkills[randomIndex].AreAllTokensFound())
            {
                amountOfRefundedCards++;
                amountOfRefundedGems += 1;
            }
            else if (ForcedTokensCount == 0 || ((ForcedTokensCount > 0) && (amounts[randomIndex] < ForcedTokensCount)))
            {
                amounts[randomIndex]++;
                GameData.Instance.addTokens(selectedSkills[randomIndex].Id, 1);
            }
        }

        return amounts;
    }

    private List<float> calculateCardNormalizedFrequencies(List<Skill> selectedSkills)
	{
        // amounts counter of skill cards per pricelist (priceListId)
        Dictionary<PriceListIds, int> skillCardsInRarityAmounts = new Dictionary<PriceListIds, int>();
        skillCardsInRarityAmounts[PriceListIds.LIST_PRICE_COMMON] = 0;
        skillCardsInRarityAmounts[PriceListIds.LIST_PRICE_RARE] = 0;
        skillCardsInRarityAmounts[PriceListIds.LIST_PRICE_EPIC] = 0;
        skillCardsInRarityAmounts[PriceListIds.LIST_PRICE_GALACTIC] = 0;

        // Only cards still missing tokens are counted per rarity.
        for (int i = 0; i < selectedSkills.Count; i++)
        {
            if (selectedSkills[i].AreAllTokensFound() == false)
            {
                skillCardsInRarityAmounts[selectedSkills[i].UpgradePrices]++;
            }
        }

		// rarity frequencies divided by corresponding amounts for each of the cards are considered actual skills' frequencies
        List<float> cardFrequencies = new List<float>();
        for (int i = 0; i < selectedSkills.Count; i++)
        {
			PriceListIds priceListId = selectedSkills[i].UpgradePrices;
            float cardInRarityFrequency = 0;
            // A card's weight is its rarity frequency split evenly among the counted cards of that
            // rarity: common at 60 with two counted cards gives 30 each. A card gets 0 only when
            // no counted card shares its rarity.
            if (skillCardsInRarityAmounts[priceListId] != 0)
            {
				cardInRarityFrequency = raritiesFrequencies[priceListId] / skillCardsInRarityAmounts[priceListId];
            }
            cardFrequencies.Add(cardInRarityFrequency);
        }

        return cardFrequencies;
    }

    public void ClosePanel()
	{
		// Disabling runs OnDisable, which takes the chest off the queue.
		this.gameObject.SetActive(false);
    }

    public void OnContinue()
	{
        DestroyUnusedCardEffects();
        // Pays the front config's coins and any refund gems, then runs the callback and saves.
        GameData.Instance.addCoins(getCurrentChestConfig().CoinsAmount, getCurrentChestConfig().ChestName, true);
		if (this.amountOfRefundedGems > 0)
		{
			GameData.Instance.addGems(this.amountOfRefundedGems, "ChestRefund", true);
		}
		
		if (ContinueButtonAction != null)
		{
			ContinueButtonAction();
            ContinueButtonAction = null;
        }
		
		GameData.Instance.savePlayerData();

        // Outside the "MainMenu" scene, time scale is restored to 1 before moving to SceneToLoad.
        if (SceneManager.GetActiveScene().name != "MainMenu")
        {
            Time.timeScale = 1.0f;
            TransitionManager.Instance.transitionTo(this.SceneToLoad);
        }
    }

    public void OnContinueClicked()
    {
        GameData.Instance.setAndroidBackButtonAction(null);
        // Rewards first: closing takes the chest off the queue.
        this.OnContinue();
        this.ClosePanel();
    }

    private void DestroyUnusedCardEffects()
    {
        for (var i = 0; i < cardEffects.Count; i++)
        {
            // Entries already destroyed compare equal to null through Unity's object equality and
            // are skipped.
            if (cardEffects[i] != null)
            {
                Destroy(cardEffects[i]);
            }
        }
    }
}
