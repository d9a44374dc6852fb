/*
 * SkillUpgradeType is an upgrade asset whose Id comes from its asset name and whose texts come
 * from the Localizer. SkillUpgrade pairs such a type with a list of values, one per level.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

[CreateAssetMenu(fileName = "NewSkillUpgradeType", menuName = "Config/SkillUpgradeType")]
public class SkillUpgradeType : ScriptableObject
{
    public string Id;
    public Sprite Icon;

    public string ValueDisplayFormat;

    public string GetShortDescription() {
        return Localizer.text(Id);
    }

    public string GetValueDisplayFormat(){
        string startTag = "<lang>";
        // Only the first lang tag pair is replaced. For "x<lang>K</lang>y" the pair is cut out and
        // Localizer.text("K") is inserted where it began, giving x, the text, then y.
        int startTagIndex = ValueDisplayFormat.IndexOf(startTag);
        if (startTagIndex >= 0) {
            string endTag = "</lang>";
            int endTagIndex = ValueDisplayFormat.IndexOf(endTag);
            string languageId = ValueDisplayFormat.Substring(startTagIndex + startTag.Length, endTagIndex - startTagIndex - startTag.Length);
            string stringClearFromTags = ValueDisplayFormat.Remove(startTagIndex, endTagIndex - startTagIndex + endTag.Length);
            return stringClearFromTags.Insert(startTagIndex, Localizer.text(languageId));
        }
        return ValueDisplayFormat;
    }

    protected virtual void OnValidate() {
        initialize();
    }

    protected virtual void Awake() {
        initialize();
    }

    private void initialize() {
        // Splits before each capital except the first character, so "DamageIncreaseUpgrade"
        // becomes "DAMAGE_INCREASE_UPGRADE".
        Id = string.Join("_", Regex.Split(name, @"(?<!^)(?=[A-Z])")).ToUpper();
    }
}

[System.Serializable]
public class SkillUpgrade
{
    public SkillUpgradeType UpgradeType;
    public List<float> Values;

    public float GetUpgradeValue(int level){
        // Negative levels give 0 rather than a list value.
        if (level < 0) {
            return 0f;
        }
        // Levels past the end clamp to the last value: with Values [5, 10, 15], level 7 returns
        // 15.
        level = Mathf.Min(level, Values.Count - 1);
        return Values[level];
    }
}
