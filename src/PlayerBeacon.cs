/*
 * Runs the player's arrival and departure through a beacon that falls to the ground. While the
 * beacon is above y 0, Update lowers it. When it touches down, Update snaps it to 0 once, plays
 * the impact effects unless hidden, and starts coroutines that warp in and activate the player
 * and, outside multiplayer, a robo buddy. After setAllowLeaving(true), a tap through touched sets
 * the player's movement target to the beacon. Update then pulls the player in, and at very close
 * range warps the player out, knocks back nearby non-friendly bodies and deactivates the player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerBeacon : MonoBehaviour, ITouchableItem
{
    public GameObject player;
    public GameObject collisionEffect;
    public GameObject warpEffect;
    public GameObject trail;
    public CameraFollow cameraScript;
    public LevelController levelController;
    public float activatePlayerDelay;
    public float activateWarpDelay;
    public float beaconSpeed;
    public float endGameDelay;
    public bool HidePlayerBeacon = false;
    private RoboBuddySpawner _roboBuddySpawner;

    private HealthHandler _playerHealthHandler;

    /// <summary>
    /// Latches the landing so the touchdown work runs only once, even though the beacon stays at y
    /// 0.
    /// </summary>
    private bool _playerSpawned;
    private bool _allowLeaving;
    private bool _isLeaving;

    void Awake()
    {
        LevelController.increaseMeshBounds(gameObject, 2.5f);
    }

    void Start()
    {
        if (levelController != null)
        {
            _roboBuddySpawner = levelController.GetComponent<RoboBuddySpawner>();

        }

        _playerSpawned = false;
        _allowLeaving = false;
        _isLeaving = false;

        if (HidePlayerBeacon)
        {
            gameObject.GetComponentInChildren<MeshRenderer>().enabled = false;
        }
        else
        {
            cameraScript.shaking = 0.25f;
            AudioManager.Instance.playSound(SoundIds.SOUND_PIONEER_WARP_PART1);
        }

        // The player must be assigned in the scene; Update reads this handler every frame.
        _playerHealthHandler = player.GetComponent<HealthHandler>();
    }

    void Update()
    {
        if (transform.position.y > 0)
        {
            Vector3 moveBeacon = transform.position;
            moveBeacon.y -= Time.deltaTime*beaconSpeed;
            transform.position = moveBeacon;
        }

        if (transform.position.y <= 0 && !_playerSpawned)
        {
            _playerSpawned = true;
            trail.SetActive(false);
            Vector3 fixPosition = transform.position;
            fixPosition.y = 0;
            transform.position = fixPosition;
            if (!HidePlayerBeacon)
            {
                Instantiate(collisionEffect, transform.position, Quaternion.Euler(-90, 0, 0));
                cameraScript.shaking = 1.5f;
                StartCoroutine(lowerShaking());
                StartCoroutine(activateWarp());
                AudioManager.Instance.playSound(SoundIds.SOUND_PIONEER_WARP_PART2);
            }
            StartCoroutine(activatePlayer());
            if (_roboBuddySpawner != null && !GameData.Instance.isMultiplayerSession()) {
                StartCoroutine(_roboBuddySpawner.spawnRoboBuddy(1));
            }
        }

        // Shake falls by one third per second and is clamped at 0, so after lowerShaking sets 0.25
        // the shake fades out in about 0.75 seconds.
        if (_playerSpawned && cameraScript.shaking > 0)
        {
            cameraScript.shaking -= Time.deltaTime/3;
            if (cameraScript.shaking < 0)
            {
                cameraScript.shaking = 0;
            }
        }

        // Both thresholds below are squared distances: 0.5 is about 0.71 units and 6 is about 2.45
        // units.
        if (!_isLeaving && _allowLeaving && !_playerHealthHandler.isDead())
        {
            float distance = (transform.position - player.transform.position).sqrMagnitude;
            if (distance < 0.5f)
            {
                // Setting this first keeps the warp-out from triggering again on later frames.
                _isLeaving = true;
                player.transform.position = transform.position;
                GameObject warp = Instantiate(warpEffect);
                warp.transform.position = transform.position;
                AudioManager.Instance.playSound(SoundIds.SOUND_WARP_OUT);
                StartCoroutine(teleportPush(0.75f));
            }
            else if (distance < 6)
            {
                // The pull works only very close (squared distance under 1) or while the player
                // walks to a target, such as the one touched sets. The step is (6 - d) / 120 per
                // frame, so d = 2 moves about 0.033 units per frame, which makes the pull depend
                // on frame rate.
                if (distance < 1 || player.GetComponent<MovementHandler>().hasTarget()) {
                    float magnituteMove = (6 - distance) / (60*2);
                    Vector3 direction = (transform.position - player.transform.position);
                    player.transform.position += direction.normalized * magnituteMove;
                }
            }
        }
    }

    private IEnumerator teleportPush(float delay)
    {
        yield return new WaitForSeconds(delay);

        List<ObjectInfo> objs = LevelInfo.Instance.getObjectsInArea(transform.position, 10);
        for (int i = 0; i < objs.Count; ++i)
        {
            Rigidbody objBody = objs[i].healthHandler.affectedBody;
            if (objBody)
            {
                if (objs[i].healthHandler.type != HealthType.TYPE_FRIENDLY)
                {
                    Vector3 directionForce = (objs[i].obj.transform.position - transform.position).normalized;
                    // The y component is set after normalizing, so every push also has a fixed
                    // upward part; an object one unit east is pushed along (1, 1, 0) times 5000.
                    directionForce.y = 1;
                    objBody.AddForce(directionForce * 5000);
                }
            }
        }
        // The player is deactivated only after the push delay, so the warp effect plays at the
        // beacon first.
        player.gameObject.SetActive(false);
    }

    IEnumerator lowerShaking()
    {
        yield return new WaitForSeconds(0.3f);
        cameraScript.shaking = 0.25f;
    }

    IEnumerator activateWarp()
    {
        yield return new WaitForSeconds(activateWarpDelay);
        GameObject go = Instantiate(warpEffect);
        go.transform.position = transform.position;
    }

    IEnumerator activatePlayer()
    {
        yield return new WaitForSeconds(activatePlayerDelay);
        player.transform.position = transform.position;
        // Assigning forward normalizes the vector, so the player faces diagonally along negative x
        // and negative z on the ground plane.
        player.transform.forward = new Vector3(-1, 0.0f, -1);
        player.SetActive(true);
        StartCoroutine(cameraScript.SetCameraGameOffset());

        // Sends the mission start analytics event for every session except live events. The planet
        // parameter is reported one higher than getSessionLevel returns.
        if (GameData.Instance.isLiveEventSession() == false)
        {
            SWRVE.EventBuilder message = new SWRVE.EventBuilder();
            message.AddParam("playerLevel", GameData.Instance.getPlayerLevel());
            message.AddParam("planet", GameData.Instance.getSessionLevel() + 1);
            message.AddParam("missionId", GameData.Instance.getTotalMissionNo());
            SWRVE.SendEvent("mission.start", message);
            SWRVE.SendUserAttributes(false);
        }

        if (GhostController.Instance) {
            GhostController.Instance.spawnDebugGhosts();
        }
    }

    public void setAllowLeaving(bool value)
    {
        _allowLeaving = value;
    }

    public bool isLeavingAllowed()
    {
        return _allowLeaving;
    }

    public bool isLeaving()
    {
        return _isLeaving;
    }

    /// <summary>
    /// Returns whether the tap was used. It only sets a movement target, and the pull and warp-out
    /// in Update then take over.
    /// </summary>
    public bool touched()
    {
        if (_allowLeaving)
        {
            player.GetComponent<MovementHandler>().setTarget(transform.position);
            return true;
        }
        return false;
    }
}
