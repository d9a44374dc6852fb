/*
 * Shows up to three star conditions during a boss fight and turns their progress into earned
 * stars. Start hides the panel unless the session is a boss level without an ultra boss. Otherwise
 * it instantiates the conditions for stars not yet obtained and binds each one to a UI row. Update
 * ticks every live condition each frame, and the success and failure callbacks restyle their rows.
 * checkStarConditions stores a star for each condition that reports success.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StarConditionsIngameHandler : MonoBehaviour
{
	[System.Serializable]
	public struct StarConditionRow
	{
		public GameObject rowContainer;
		public Text description;
		public Image Star;
		public Image Progress;
		public Image Color;
	}

	public GameObject starConditionsPanel;

	public StarConditionRow[] starConditionRows = new StarConditionRow[3];

	private int _absoluteSystemIndex;
	/// <summary>
	/// Holds one entry per configured condition, up to the point where rows ran out. Entries are
	/// null for stars already obtained or for empty config slots, so a list index is the star index
	/// used by setStar and the callbacks.
	/// </summary>
	private List<StarConditionScript> _starConditionScripts = new List<StarConditionScript>();

	private void Start()
	{
		var sessionLevel = GameData.Instance.getSessionLevel();
		var isBossLevel = GameData.Instance.isBossLevel(sessionLevel);
		var isUltraBossLevel = GameData.Instance.GalaxyConfigPrefab.IsMissionWithUltraBoss(sessionLevel + 1);
		if (!isBossLevel || isUltraBossLevel)
		{
			starConditionsPanel.SetActive(false);
			return;
		}

		_absoluteSystemIndex = GameData.Instance.getCurrentGalaxyAbsoluteSystemIndex();
		initStarConditions();
		starConditionsPanel.SetActive(true);
	}

	private void initStarConditions()
	{
		for (var index = 0; index < starConditionRows.Length; index++)
			starConditionRows[index].rowContainer.SetActive(false);

		var bossFightConfig = GameData.Instance.getBossFightConfigForSystem(_absoluteSystemIndex);
		// i counts filled rows and j counts config entries; i only advances when a condition is
		// created. Example: three conditions with star 0 already obtained give the list [null, c1,
		// c2], with c1 in row 0 and c2 in row 1.
		for (int i = 0, j = 0; j < bossFightConfig.starConditions.Length && i < starConditionRows.Length; j++)
		{
			StarConditionScript starCondition = null;

			if (bossFightConfig.starConditions[j] && !GameData.Instance.isStarObtained(_absoluteSystemIndex, j))
				starCondition = Instantiate(bossFightConfig.starConditions[j]);
			_starConditionScripts.Add(starCondition);

			if (starCondition)
			{
				starCondition.init(j, starConditionRows[i].Star, starConditionRows[i].Progress, starConditionRows[i].Color, starConditionRows[i].description);
				starConditionRows[i].rowContainer.SetActive(true);

				starCondition.OnSuccess += OnSuccessAction;
				starCondition.OnFailure += OnFailureAction;

				// The dot colour is picked by row, not by star index.
				starCondition.GetColorDotImage().color = MissionController.Instance.MandatoryObjectivesColors[i];

				i++;
			}
		}
	}

	private void Update()
	{
		for (var i = 0; i < _starConditionScripts.Count; i++)
		{
			if (_starConditionScripts[i])
				_starConditionScripts[i].update();
		}
	}

	public void checkStarConditions()
	{
		for (var i = 0; i < _starConditionScripts.Count; i++)
		{
			if (_starConditionScripts[i] && _starConditionScripts[i].GetIsSuccess(false))
				GameData.Instance.setStar(_absoluteSystemIndex, i);
		}
	}

	public List<StarConditionScript> getStarConditions()
	{
		return _starConditionScripts;
	}

	public int getStarEarnedCount()
	{
		var count = 0;
		for (var i = 0; i < _starConditionScripts.Count; i++)
		{
			if (_starConditionScripts[i] && _starConditionScripts[i].GetIsSuccess(true))
				count++;
		}

		return count;
	}

	private void OnSuccessAction(int Index)
	{
		var starCondition = _starConditionScripts[Index];
		if (starCondition != null)
		{
			starCondition.GetStarImage().gameObject.SetActive(true);
			starCondition.GetColorDotImage().gameObject.SetActive(false);
			starCondition.GetProgressFillImage().gameObject.SetActive(false);
		}
	}

	private void OnFailureAction(int Index)
	{
		var starCondition = _starConditionScripts[Index];
		if (starCondition == null)
			return;

		var descriptionColor = starCondition.GetDescriptionText().color;
		// A failed condition is dimmed to 30% opacity in both its text and its dot, and the dot is
		// reset to white first.
		descriptionColor.a = 0.3f;
		starCondition.GetDescriptionText().color = descriptionColor;

		var dotColor = Color.white;
		dotColor.a = 0.3f;
		starCondition.GetColorDotImage().color = dotColor;
	}
}
