/*
 * Asset storing one resource prefix string for a skill category.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewSkillCategory", menuName = "Config/SkillCategory")]
public class SkillCategory : ScriptableObject {
    public string ResourcePrefix;
}
