/*
 * A config asset for one player skill, holding a list of values per upgrade type, indexed by
 * level. initialize() derives Id from the asset name and pads or trims every value list to the
 * length of the first one. On enable, and again on each active-scene change, the values, BuyCost
 * and LevelRequirement are overwritten from SWRVE resources, with the current values used as
 * defaults. The query methods combine the level and token counts from GameData with the price list
 * specs to report value, progress and upgradability.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "NewSkill", menuName = "Config/Skill")]
public class Skill : ScriptableObject {
    public string Id;
    public string AssociatedSpecsId;
    public Sprite Icon;
    public PriceListIds UpgradePrices;
    public int LevelRequirement;
    public SkillCategory Category;
    public int BuyCost;


    /// <summary>
    /// The serialised list is the source of truth; the SkillUpgrades dictionary is rebuilt from it,
    /// keyed by upgrade type.
    /// </summary>
    [SerializeField] List<SkillUpgrade> skillUpgrades = new List<SkillUpgrade>(); 

    public Dictionary<SkillUpgradeType, SkillUpgrade> SkillUpgrades = new Dictionary<SkillUpgradeType, SkillUpgrade>();


    /// <summary>
    /// Levels is the length of the first upgrade's value list, so at least one upgrade entry must
    /// exist.
    /// </summary>
    public int Levels {
        get
        {
            return skillUpgrades[0].Values.Count;
        }
    }

    /// <summary>
    /// OnValidate reruns normalisation whenever the asset is edited in the inspector.
    /// </summary>
    protected virtual void OnValidate() {
        initialize();
    }

    protected virtual void Awake() {
        initialize();
    }


    void OnEnable() {
        // Remote values are read now and again after every active-scene switch.
        SceneManager.activeSceneChanged += updateVariables;
        updateVariables();
    }

    private void updateVariables()
    {
        // Each upgrade's values are looked up under this prefix, keyed by the name of the upgrade
        // type, and the existing list is passed as the fallback.
        var prefix = Category.ResourcePrefix + name;

        for (int index = 0; index < skillUpgrades.Count; index++)
        {
            var upgradeKey = skillUpgrades[index].UpgradeType.name;
            skillUpgrades[index].Values = SWRVE.GetResourceAttributeArray<float>(prefix, upgradeKey, skillUpgrades[index].Values.ToArray()).ToList();
        }

        BuyCost = SWRVE.GetResourceAttribute<int>(prefix, "BuyCost", BuyCost);
        LevelRequirement = SWRVE.GetResourceAttribute<int>(prefix, "LevelRequirement", LevelRequirement);

        refreshUpgradesDictionary();
    }

    void updateVariables(Scene sceneA, Scene sceneB) {
        updateVariables();
    }

    void initialize() {
        // The name is split before every capital letter except the first, joined with underscores
        // and upper-cased, so "AirStrike" becomes "AIR_STRIKE".
        Id = string.Join("_", Regex.Split(name, @"(?<!^)(?=[A-Z])")).ToUpper();

        // If the first list has 5 values, a list of 7 loses its last 2 and a list of 3 gets two 0
        // values appended.
        for (int i = 0; i < skillUpgrades.Count; i++) {
            int skillsAmount = skillUpgrades[i].Values.Count;
            if (skillsAmount > Levels) {
                skillUpgrades[i].Values.RemoveRange(Levels, skillsAmount - Levels);
            } else if (skillsAmount < Levels) {
                int amountToAdd = Levels - skillsAmount;
                for (int j = 0; j < amountToAdd; j++) {
                    skillUpgrades[i].Values.Add(0f);
                }

            }
        }

        refreshUpgradesDictionary();
    }

    void refreshUpgradesDictionary() {
        SkillUpgrades.Clear();
        for (int i = 0; i < skillUpgrades.Count; i++) {
            if (skillUpgrades[i].UpgradeType != null) {
                // Entries without a type are skipped. Two entries with the same type make
                // Dictionary.Add throw.
                SkillUpgrades.Add(skillUpgrades[i].UpgradeType, skillUpgrades[i]);
            }
        }
    }

    public float GetSkillValue(SkillUpgradeType upgradeType, int level) {
        // This throws if the skill has no such upgrade type; HasUpgradeType can check first.
        return SkillUpgrades[upgradeType].GetUpgradeValue(level);
    }

    public float GetSkillValue(SkillUpgradeType upgradeType) {
        int level = GameData.Instance.getSkillLevel(Id);
        return GetSkillValue(upgradeType, level);
    }

    public bool HasUpgradeType(SkillUpgradeType upgradeType) {
        return SkillUpgrades.ContainsKey(upgradeType);
    }

    public bool IsLevelRequirementMet() {
        return LevelRequirement <= GameData.Instance.getPlayerLevel();
    }

    public bool AreAllTokensFound() {
        int requiredTokens = GetAmountOfTokensNeededToMax();
        int heldTokens = GetAggregatedAmountOfTokens();
        return heldTokens >= requiredTokens;
    }

    /// <summary>
    /// Levels are zero-based, so upgrading from level i costs the tokens of price level i. With
    /// Levels 4, the costs of levels 0, 1 and 2 are summed.
    /// </summary>
    public int GetAmountOfTokensNeededToMax() {
        PriceListSpecs priceListSpecs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(UpgradePrices);
        int amount = 0;
        for (int i = 0; i < Levels - 1; i++) {
            int requiredTokensAtLevel = priceListSpecs.getRequiredTokensAtLevel(i);
            amount += requiredTokensAtLevel;
        }
        return amount;
    }

    /// <summary>
    /// The costs of every level already passed are added to the tokens currently held. At level 2,
    /// the costs of levels 0 and 1 are counted.
    /// </summary>
    public int GetAggregatedAmountOfTokens() {
        PriceListSpecs priceListSpecs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(UpgradePrices);

        int currentLevel = GameData.Instance.getSkillLevel(Id);
        int amount = 0;
        for (int i = 0; i < Levels - 1; i++) {
            int requiredTokensAtLevel = priceListSpecs.getRequiredTokensAtLevel(i);
            if (currentLevel > i) {
                amount += requiredTokensAtLevel;
            }
        }
        amount += GameData.Instance.getTokenCount(Id);

        return amount;
    }

    public bool IsMaxLevel() {
        int currentLevel = GameData.Instance.getSkillLevel(Id);
        int maxLevel = Levels - 1;
        return currentLevel == maxLevel;
    }

    public string GetName() {
        return Localizer.text("SKILL_" + Id);
    }

    public string GetRarity() {
        PriceListSpecs priceListSpecs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(UpgradePrices);
        return priceListSpecs.getRarityString();
    }

    public string GetDescription() {
        return Localizer.Instance.getLocalizedText("SKILL_" + Id + "_DESC");
    }

    public List<SkillUpgrade> GetSkillUpgrades() {
        return skillUpgrades;
    }

    /// <summary>
    /// A skill is locked only while the player is below the level requirement and has not bought
    /// it.
    /// </summary>
    public bool IsLocked() {
        return GameData.Instance.getPlayerLevel() < LevelRequirement && !GameData.Instance.GetBoughtSkillsIds().Contains(Id);
    }

    /// <summary>
    /// The held tokens must cover the cost at the current level, and the skill must not already be
    /// at level Levels - 1.
    /// </summary>
    public bool CanSkillBeUpgraded() {
        int currentLevel = GameData.Instance.getSkillLevel(Id);
        int maxLevel = Levels - 1;
        int tokensCount = GameData.Instance.getTokenCount(Id);
        PriceListSpecs priceListSpecs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(UpgradePrices);
        int requiredTokens = priceListSpecs.getRequiredTokensAtLevel(currentLevel);
        return tokensCount >= requiredTokens && currentLevel < maxLevel;
    }
}
