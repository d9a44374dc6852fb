/*
 * Waits until the scene's BaseController reports that it has finished starting, then wires this
 * menu button once. While the base is disabled, a press shows a locked hint for five seconds.
 * Otherwise a press switches the navigation bar and the active panel to the space base. After that
 * wiring, each frame shows the unlocked hint while the player's level meets the unlock level and
 * the base tutorial is unseen.
 */
using UnityEngine;
using System.Collections;

using Callalix;
using BaseBuilding;


public class SpaceBaseButtonUpdater : MonoBehaviour 
{
	public MenuNavigationBar menuNavigationBar;
	public MenuPanelsManager menuPanelsManager;
	public MenuPanel spaceBasePanel;
	public MenuSpaceBaseHandler menuSpaceBase;
	public GameObject spaceBase;

	private BaseController _baseController;
	private bool _initialized;
	
	void Start()
	{
		// GameObject.Find needs an object named BaseController in the scene at Start.
		_baseController = GameObject.Find("BaseController").GetComponent<BaseController>();
	}
	
	void Update()
	{
		if(!_initialized)
		{
			// The button is wired only once, so later changes to the base's enabled state do not
			// rewire it.
			if(_baseController.ControllerFinishedStart)
			{
				_initialized = true;
				updateSpaceBaseButton();
			}
		}
		else
		{
			if(GameData.Instance.getPlayerLevel() >= BaseBuildingConfig.Instance.BaseBuildingUnlockLevel && !_baseController.GetTutorialSeen())
			{
				_baseController.SetMenuNotificationHint(Localizer.text("BASE_SPACE_BASE_UNLOCKED"), true);
			}
		}
	}
	
	private void updateSpaceBaseButton()
	{
		DelayedButton delayedButton = GetComponent<DelayedButton>();
		// Old listeners are cleared before adding new ones, so only one set of handlers is ever
		// attached.
		delayedButton.onClick.RemoveAllListeners();
		
		if (!_baseController.GetEnabled())
		{
			_baseController.MenuNotificationCount.transform.parent.gameObject.SetActive(false);
			delayedButton.onClick.AddListener(spaceBaseButtonPressed);
		}
		else
		{
			delayedButton.onClick.AddListener(() =>
			{
				menuNavigationBar.ChangeActiveButton(GetComponent<NavigationButton>());
			});
			delayedButton.onClick.AddListener(() =>
			{
				menuPanelsManager.ChangeActivePanel(spaceBasePanel);
			});
		}

		spaceBase.SetActive(_baseController.GetEnabled());
	}
	
	private void spaceBaseButtonPressed()
	{
		// An already visible hint is left alone, so extra presses during its 5-second display
		// start no further hide coroutines.
		if(!_baseController.MenuSpaceBaseNotificationHint.activeSelf)
		{
			_baseController.SetMenuNotificationHint(Localizer.text("BASE_MENU_BUTTON_LOCKED"), false);
			StartCoroutine(hideHint());
		}
	}
	
	private IEnumerator hideHint()
	{
		yield return new WaitForSeconds(5f);
		_baseController.MenuSpaceBaseNotificationHint.SetActive(false);
	}
}
