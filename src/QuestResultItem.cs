/*
 * Inspector references for one quest result row.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestResultItem : MonoBehaviour
{
    public Text baseName;
    public Image statusImage;
    public Text xpRewardText;
    public Text coinRewardText;
}
