/*
 * Holds the references for a skill stat row: current and next value texts, a start width, a
 * RectTransform and an active flag. It has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillStatsContainer : MonoBehaviour
{

	public Text skillCurrentText;
	public Text skillNextText;

	public float startWidth;

	public RectTransform rectTrans;

	public bool isActive = false;

}
