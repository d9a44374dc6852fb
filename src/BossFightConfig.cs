/*
 * Asset holding a boss's enemy type, its weighted action containers and three star-condition
 * slots.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewBossFight", menuName = "Config/BossFight")]
public class BossFightConfig : ScriptableObject
{
    public EnemyIds EnemyType;
    public List<BossActionContainer> ActionContainers = new List<BossActionContainer>();

    public StarConditionScript[] starConditions = new StarConditionScript[3];
}
