/*
 * Runs the base-attack failure screen, where the player can return to the menu, restart the base,
 * or revive by paying gems or watching a rewarded ad. Each time the object is enabled, it shows
 * exactly one revive button group, chosen by the controller's NextReviveForAdIfAvailable flag.
 * That flag is cleared first when no rewarded video is ready. Both revive paths end in
 * revivePlayer, which hides the screen, charges gems only on the paid path, and reactivates the
 * player through the level controller. showFailureScreen maps the Android back button to
 * BackToMenuPressed before enabling the object.
 */
using UnityEngine;

public class BaseBuildingFailureScreenHandler : MonoBehaviour {
	
	public GameObject ReviveVideoButtonGroup ;
	public GameObject ReviveHCButtonGroup ;
	
	private BaseController BaseController;
	public int GemsForRevive = 5;
	
	// Use this for initialization
	void Start () {
		BaseController = GameObject.Find("BaseController").GetComponent<BaseController>();
	}

	private void ButtonsUpdate(){
		
		// When no rewarded video is loaded, the flag is cleared on the controller itself, not only
		// for this screen, so the gem option is shown instead.
		if(AdvertisementManager.Instance != null && (AdvertisementManager.Instance.HasRewardedVideo() == false)) BaseController.NextReviveForAdIfAvailable = false;
		
		// check if BC is set to allow a revive ad
		if(BaseController.NextReviveForAdIfAvailable){
			ReviveVideoButtonGroup.SetActive(true);
			ReviveHCButtonGroup.SetActive(false);
		}else{
			ReviveVideoButtonGroup.SetActive(false);
			ReviveHCButtonGroup.SetActive(true);
		}
	}

	public void OnEnable(){

		// OnEnable can run before Start when the object is enabled early, so the controller is
		// looked up here too.
		if(BaseController == null) BaseController = GameObject.Find("BaseController").GetComponent<BaseController>();

		ButtonsUpdate();
	}
	
	
	public void BackToMenuPressed(){
		BaseController.FinishAttack();
		AndroidBackButtonManager.Instance.ClearAndroidBackButton();
		gameObject.SetActive(false);
		
		Time.timeScale = 1;
		
		GameData.Instance.SetMainCampainActive();
		TransitionManager.Instance.transitionTo("MainMenu");
	}
	
	public void BackToBasePressed(){
		AndroidBackButtonManager.Instance.ClearAndroidBackButton();
		
		BaseController.RestartBaseWhilePlayingAttack();
	}
	
	public void reviveForHC(){
		// Gems are only checked here and deducted later inside revivePlayer. For example, with
		// GemsForRevive 5 and 3 gems held, the gem shop opens and no revive happens.
		if( GameData.Instance.getGems() >= GemsForRevive){
			AndroidBackButtonManager.Instance.ClearAndroidBackButton();
			revivePlayer(true);
		}else{
			BaseController.SetGemsShopBackgroundFullBlack();
			BaseController.ShowGemsShop(2);
		}
	}

	public void reviveForVideo(){
		if(AdvertisementManager.Instance != null && AdvertisementManager.Instance.HasRewardedVideo()){

			SWRVE.EventBuilder eb = new SWRVE.EventBuilder ();
			eb.AddParam ("where", "basebuildingrevive");
			SWRVE.SendEvent ("ads.rewardedShow", eb);
				
			AdvertisementManager.Instance.ShowRewardedVideo((success) =>
			{
				SWRVE.EventBuilder eb2 = new SWRVE.EventBuilder ();
				eb2.AddParam ("where", "basebuildingrevive");
				eb2.AddParam ("rewarded", (success ? 1 : 0));
				SWRVE.SendEvent ("ads.rewardedClose", eb2);

				if (success)
				{
					revivePlayer(false);
					// Clearing the flag after a rewarded ad means the next time this screen opens
					// it offers the gem revive.
					BaseController.NextReviveForAdIfAvailable = false;
				}

			});
		}else{
			// The ad became unavailable after the buttons were set, so this switches to the gem
			// option without reviving.
			ReviveVideoButtonGroup.SetActive(false);
			ReviveHCButtonGroup.SetActive(true);
		}
	}

	public void revivePlayer(bool Paid = false){
		gameObject.SetActive(false);		
		
		GameObject LevelController = GameObject.Find ("LevelController");
		// Without a LevelController object the screen still closes, but no gems are charged and
		// the player is not reactivated.
		if (LevelController != null) {
			if(Paid){
				GameData.Instance.spendGems(GemsForRevive);
				GameData.Instance.savePlayerData();

				SWRVE.SendUserAttributes(false);
				SWRVE.SendPurchase("Revive_Base", "HC", GemsForRevive, 1);
					            
				BaseController.GemsAmountDecreesedFX();
			}

			LevelController.GetComponent<BaseBuildingLevelController>().ReactivatePlayer();
		}
	}
	
	public void showFailureScreen() {

		AndroidBackButtonManager.Instance.SetAndroidBackButton(BackToMenuPressed);

		GameData.Instance.setRootWindowOnStack(gameObject);
		gameObject.SetActive(true);
	}
	
	
}
