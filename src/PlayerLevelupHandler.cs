/*
 * Sets up the pioneer character on Awake. It keeps or spawns the body model that matches the
 * armour tier and strips the weapon mount down to its barrel markers. It then attaches a gun and
 * wires the model, gun, head collider and barrel points into the PlayerController, ShadowHandler,
 * PlayerShootingHandler and PlayerHealthHandler on the same object. The three setup steps must run
 * in this order, because each one reads fields the previous one fills. A static flag gives the
 * first handler the player's active weapon and every later one the ghost's weapon until a handler
 * is disabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerLevelupHandler : MonoBehaviour
{
    private GameObject parentObject, pioneerModel;
    private Collider pineerHead;
    private Transform weaponHandler;
    private Transform[] listOfGuns;
    private Transform currentMesh;
    private Animator mainAnimator;
    private string pathToPoneerModel = "Prefabs/Characters/";
    private string modelName;

    private List<GameObject> listOfAttachedWeapons = new List<GameObject>();

    [Tooltip("Changing the avatar at runtime is not fully supported so we need here references")]
    public Avatar[] AvatarsOfPioneerModel;
    private Avatar currentModelAvatar;

    public bool HidePioneerModel = false;

    /// <summary>
    /// Shared across all instances: false means the next handler to set up a weapon takes the
    /// player's weapon rather than the ghost's.
    /// </summary>
    private static bool hasPlayerWeapon = false;

    private PlayerShootingHandler playerShootingHandler;

    void Awake ()
    {
        playerShootingHandler = GetComponent<PlayerShootingHandler>();
        SpawnPioneerModel();
        SetWeaponForPioneerModel();
        SetDataForSpawnedModel();

        if(HidePioneerModel)
        {
            // Hides only the first skinned mesh found under this object. GameObject.Find searches
            // the whole scene for an active object named "weapon".
            gameObject.GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
            GameObject.Find("weapon").SetActive(false);
        }
    }

    void OnDisable()
    {
        // Resets the shared flag so the next handler set up after this one gets the player's
        // weapon again.
        hasPlayerWeapon = false;
    }

    private void SpawnPioneerModel()
    {
        parentObject =  this.gameObject;
        mainAnimator = parentObject.GetComponent<Animator>();

        // Tier 2 and tier 3 pick their own models; any other value, including 1 or 0, falls back
        // to the tier 1 model.
        switch (GameData.Instance.playerArmourTier)
        {
            case 2:
                modelName = "SK_NewPioneer_2";
                currentModelAvatar = AvatarsOfPioneerModel[1];
                break;

            case 3:
                modelName = "SK_NewPioneer_3";
                currentModelAvatar = AvatarsOfPioneerModel[2];
                break;

            default:
                modelName = "SK_NewPioneer_1";
                currentModelAvatar = AvatarsOfPioneerModel[0];
                break;
        }

        Transform modelFound = null;
        // Walks the children backwards so that indices stay valid while children are handled.
        // Models of other tiers are destroyed, and a child already matching the tier is reused
        // instead of spawning a duplicate.
        for(int i = this.transform.childCount - 1; i >= 0; i--)
        {
            Transform currentChild = this.transform.GetChild(i);

            if(currentChild.name.Contains("SK_NewPioneer_"))
            {
                if (!currentChild.name.Contains(modelName))
                {
                    Destroy(currentChild.gameObject);
                }
                else
                {
                    modelFound = currentChild;
                }
            }
        }

        if (modelFound && modelFound.name.Contains(modelName))
        {
            pioneerModel = modelFound.gameObject;
        }
        else
        {
            pioneerModel = Instantiate(Resources.Load(pathToPoneerModel + modelName + "prefab"), Vector3.zero, Quaternion.Euler(Vector3.zero), parentObject.transform) as GameObject;
        }

        pioneerModel.transform.localPosition = Vector3.zero;
        pioneerModel.transform.localRotation = Quaternion.Euler(Vector3.zero);

        currentMesh = pioneerModel.gameObject.transform.FindChild(modelName);

        // Rebinds the Animator so it picks up the bones of the model just kept or spawned.
        GetComponent<Animator>().Rebind();
    }

    private void SetWeaponForPioneerModel()
    {                             
        Transform[] transformList = pioneerModel.gameObject.GetComponentsInChildren<Transform>();

        // Stops at the first transform whose name contains "weapon". A "Head" collider is only
        // picked up if it appears before that transform in this order.
        for (int i = 0; i < transformList.Length; i++)
        {
            if(transformList[i].gameObject.name.Contains("weapon"))
            {                                  
                weaponHandler = transformList[i];
                break;
            }

            if(transformList[i].gameObject.name.Contains("Head"))
            {
                pineerHead = transformList[i].gameObject.GetComponent<Collider>();
            }
        }

        // GetComponentsInChildren includes the weapon handler itself, which is why "weapon" is in
        // the keep list below.
        listOfGuns = weaponHandler.gameObject.GetComponentsInChildren<Transform>();

        if (listOfGuns == null)
        {
            Debug.LogError("Pioneer prefab has no attached weapons !");
            return;
        }

        foreach (Transform gun in listOfGuns)
        {        
            // Removes any previously attached gun while keeping the handler and the three barrel
            // marker transforms used for bullet spawning.
            if(gun.gameObject.name != "barrel_short_distance" && 
                gun.gameObject.name != "barrel_long_distance" &&
                gun.gameObject.name != "barrel" && 
                gun.gameObject.name != "weapon")
            {                         
                Destroy(gun.gameObject);
            }
        }

        try
        {
            WeaponSpecs weaponSpecs;

            if (!hasPlayerWeapon)
            {
                // Only the first handler to reach this point after a reset uses the player's
                // weapon; others use the ghost's.
                weaponSpecs = GameData.Instance.getActiveWeapon();
                hasPlayerWeapon = true;
            }
            else
            {
                weaponSpecs = GhostController.Instance.getGhostActiveWeapon();
            }

            GameObject gun =
                (GameObject)Instantiate(Resources.Load(weaponSpecs.weaponPrefabPath), Vector3.zero, Quaternion.Euler(Vector3.zero));
            gun.transform.SetParent(weaponHandler);
            gun.transform.localPosition = Vector3.zero;
            gun.transform.localRotation = Quaternion.Euler(Vector3.zero);
            gun.transform.localScale = new Vector3(1, 1, 1);

            // Every consumer is handed the same gun instance so that controller, shadow and
            // shooting stay in sync.
            GetComponent<PlayerController>().heldGun = gun;
            GetComponent<ShadowHandler>().playerGun = gun;
            playerShootingHandler.setWeaponAnimator(gun.GetComponentInChildren<Animator>());
        }
        catch (System.ArgumentException ex)
        {
            Debug.LogError("Error: Wrong path to the wepon prefab! Assault Rifle is added as default weapon! " + ex.Message);

            // Fallback uses a fixed assault rifle prefab so the character is never left unarmed
            // when the configured path fails.
            GameObject gun =
                Instantiate(Resources.Load("Models/NewPioneer/Weapons/AssaultRifleHandler"), Vector3.zero, Quaternion.Euler(Vector3.zero)) as GameObject;
            gun.transform.SetParent(weaponHandler);
            gun.transform.localPosition = Vector3.zero;
            gun.transform.localRotation = Quaternion.Euler(Vector3.zero);

            GetComponent<PlayerController>().heldGun = gun;
            GetComponent<ShadowHandler>().playerGun = gun;
            playerShootingHandler.setWeaponAnimator(gun.GetComponentInChildren<Animator>());
        }

        // The short-range spawn always comes from "barrel_short_distance". The main spawn comes
        // from "barrel_long_distance" when the held gun's name contains "Minigun", and from
        // "barrel" otherwise.
        for(int i = 0; i < listOfGuns.Length; i++)
        {
            if (listOfGuns[i].gameObject.name == "barrel_short_distance")
            {
                playerShootingHandler.bulletSpawnShort = listOfGuns[i].transform;
            }
            else if (listOfGuns[i].gameObject.name == "barrel" && 
                !GetComponent<PlayerController>().heldGun.name.Contains("Minigun"))
            {
                playerShootingHandler.bulletSpawn = listOfGuns[i].transform;
            }
            else if (listOfGuns[i].gameObject.name == "barrel_long_distance" && 
                GetComponent<PlayerController>().heldGun.name.Contains("Minigun"))
            {
                playerShootingHandler.bulletSpawn = listOfGuns[i].transform;
            }
        }             
    }

    private void SetDataForSpawnedModel()
    {
        // Gives the model a name built from its tier name.
        pioneerModel.name = modelName + "prefab";

        // The avatar must be assigned before enabling, so the Animator runs on the skeleton of the
        // model chosen for this tier.
        mainAnimator.avatar = currentModelAvatar;
        mainAnimator.enabled = true;

        parentObject.GetComponent<ShadowHandler>().Player = currentMesh.gameObject;
        parentObject.GetComponent<PlayerHealthHandler>().bodyPosition = pineerHead;
    }

    public GameObject getPioneerModel()
    {
        return pioneerModel;
    }
}
