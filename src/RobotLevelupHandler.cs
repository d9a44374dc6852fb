/*
 * On wake, picks a robot model and weapon settings from the shared robot tier. It then spawns that
 * model under the object tagged RobotFriend and wires the model's head and barrel transforms into
 * the ShootingHandler on this object.
 */
using UnityEngine;

	public  class RobotLevelupHandler : MonoBehaviour
	{
		private GameObject parentObject;
		private GameObject robotModel;
		private Transform robotHead;
		private string modelName;
		private int nrOfBarrels;
		private string pathToRobotModel = "Prefabs/Skills/Friend/";
		private ShootingHandler robotShootingHandler;

		private void Awake(){
			robotShootingHandler = GetComponent<ShootingHandler> ();
			SpawnRobotModel ();
		}

		private void SpawnRobotModel(){
			parentObject = GameObject.FindGameObjectWithTag ("RobotFriend");
			// Tiers 2 and 3 get four barrels and the tier 2 weapon. Any other tier falls back to
			// the level 1 model with two barrels and leaves attackSound unchanged.
			switch (GameData.Instance.robotTier) {
				case 2:
					modelName = "RobotRoot_Level2";
					robotShootingHandler.weaponId = WeaponIds.WEAPON_ROBOT_TIER_2_BASIC;
					robotShootingHandler.attackSound = SoundIds.SOUND_PLAYER_LASER_GUN;
					nrOfBarrels = 4;
				break;
				case 3:
					modelName = "RobotRoot_Level3";
					robotShootingHandler.weaponId = WeaponIds.WEAPON_ROBOT_TIER_2_BASIC;
					robotShootingHandler.attackSound = SoundIds.SOUND_PLAYER_LASER_GUN;
					nrOfBarrels = 4;
				break;
				default:
				 	modelName = "RobotRoot_Level1";
					robotShootingHandler.weaponId = WeaponIds.WEAPON_ROBOT_TIER_1_BASIC;
					nrOfBarrels = 2;
				break;
			}
			robotModel = Instantiate(Resources.Load(pathToRobotModel + modelName), Vector3.zero, Quaternion.Euler(Vector3.zero), parentObject.transform) as GameObject;
			// Reset locally so the model sits exactly at the parent's origin.
			robotModel.transform.localPosition = Vector3.zero;
			robotModel.transform.localRotation = Quaternion.Euler(Vector3.zero);
			Transform[] childList = robotModel.gameObject.GetComponentsInChildren<Transform>();

			// Takes the first transform, in GetComponentsInChildren order, whose name contains
			// Head.
			for(int i = 0; i < childList.Length; i++){
				if(childList[i].gameObject.name.Contains("Head")){
					robotHead = childList[i];
				break;
				}
			}
			robotShootingHandler.rotatedTransform = robotHead;
			// Indices 0 and 1 are always filled, and 2 and 3 only for four-barrel tiers.
			robotShootingHandler.bulletSpawns = new Transform[nrOfBarrels];
			robotShootingHandler.bulletSpawns[0] = robotHead.transform.FindChild("Barrelright");
			robotShootingHandler.bulletSpawns[1] = robotHead.transform.FindChild("BarrelLeft");

			if(nrOfBarrels > 2){
				robotShootingHandler.bulletSpawns[2] = robotHead.transform.FindChild("Barrelright_down");
				robotShootingHandler.bulletSpawns[3] = robotHead.transform.FindChild("BarrelLeft_down");
			}
		}
	}
