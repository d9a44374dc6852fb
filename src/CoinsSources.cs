/*
 * Lists where coins come from: objectives, bonus objectives or enemies.
 */
using UnityEngine;
public enum CoinsSources
{
    SOURCE_MANDATORY_OBJECTIVE,
    SOURCE_BONUS_OBJECTIVE,
    SOURCE_ENEMY,
}
