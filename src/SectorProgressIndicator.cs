/*
 * Fills the indicator with one numbered element per galaxy sector, counting constant and random
 * sectors together, and puts a connector between neighbours. The elements go to the attached
 * HorizontalBrowser, and activating one zooms the galaxy to that sector. Init, run from Awake,
 * publishes this instance as Active and hooks up the callback.
 */
using UnityEngine;

public class SectorProgressIndicator : ProgressIndicator, IInitializable
{
	/// <summary>
	/// Gets the active instance of the indicator.
	/// </summary>
	/// <value>The active.</value>
	public static SectorProgressIndicator Active { get; private set; }
	/// <summary>
	/// Element representing typical mission.
	/// </summary>
	[Tooltip("Element representing typical mission")]
	public ProgressIndicatorElement StandardElementPrefab;
	/// <summary>
	/// Element representing connection between other types of elements.
	/// </summary>
	[Tooltip("Element representing connection between other types of elements")]
	public ProgressIndicatorElement ConnectorPrefab;
	/// <summary>
	/// Boss indicator line reference. Drop here
	/// </summary>
	[Tooltip("Drop here boss indicator line reference")]
	public RectTransform BossIndicatorLine;

	public void Init()
	{
		Active = this;
		Browser = GetComponent<HorizontalBrowser>();
		Browser.OnActivateElement = OnActivateElement;

		Active = this;
	}

	void Awake()
	{
		Init();
	}

	protected override void OnActivateElement(int sectorIndex, string customTag)
	{
		// Negative indices are ignored.
		if (sectorIndex >= 0)
			GalaxyManager.Instance.ZoomToSector(sectorIndex, GalaxyManager.AnimationType.Short);
	}

	public void SetIndicatorForGalaxy()
	{
		BossIndicatorLine.gameObject.SetActive(false);

		Clear();
		var browsableElements = new System.Collections.Generic.List<IBrowsableElement>();
		IBrowsableElement elementToActivate = null;
		bool shouldBrowse = true;
		for (int i = 0, n = GameData.Instance.GalaxyConfigPrefab.ConstantSectors.Count
			+ GameData.Instance.GalaxyConfigPrefab.RandomSectors.Count; i < n; i++)
		{
			var sectorCompleted = GalaxyManager.Instance.IsSectorCompleted(i);
			var element = Instantiate<ProgressIndicatorElement>(StandardElementPrefab);
			if (sectorCompleted)
				element.EnabledColor = Color.green;

			// The first sector is always browsable, and each later one only if the previous sector
			// is completed; elementToActivate ends on the last browsable one. With sectors 0 and 1
			// completed, elements 0 to 2 are browsable and element 2 is activated.
			if (shouldBrowse) {
				element.SetBrowsable (true);
				elementToActivate = element;
			}
			element.SetLabel((i + 1).ToString());
			shouldBrowse = sectorCompleted;
			element.ParentIndicator = this;
			element.transform.SetParent(ContentPanel, false);
			CurrentElements.Add(element);
			browsableElements.Add(element);
			if (i < (n - 1))
			{
				// Connectors are only parented to the content panel, not tracked or browsable;
				// Clear removes them with the other children.
				var connector = Instantiate<ProgressIndicatorElement>(ConnectorPrefab);
				connector.ParentIndicator = this;
				connector.transform.SetParent(ContentPanel, false);
			}
		}
		Browser.SetBrowsableElements(browsableElements.ToArray());
		Browser.ActivateElement(elementToActivate);
	}
}
