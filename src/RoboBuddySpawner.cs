/*
 * Spawns the robo buddy near the player and runs its respawn timer. spawnRoboBuddy places a pooled
 * buddy on terrain 4 units from the player and registers respawnRoboBuddy as its death callback.
 * That death starts a timer whose fill image Update advances. When the timer runs out, Update sets
 * _spawnRoboBuddy and keeps trying to spawn each frame while the player is alive. The first spawn
 * is started from outside through the public delayed coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoboBuddySpawner : MonoBehaviour
{
    public float respawnTime = 10;
    public GameObject warpEffect;
    public UnityEngine.UI.Image roboBuddyTimer;
    public UnityEngine.UI.Image roboBuddyTimerFill;

    private HealthHandler _playerHealthHandler;

    private bool _isTimerOn;
    private float _currentRespawnTime;
    private bool _spawnRoboBuddy;

    // Use this for initialization
    void Start()
    {
        if (LevelController.Instance.player)
        {
            // The player must already be registered here; Update reads this handler whenever a
            // spawn is pending.
            _playerHealthHandler = LevelController.Instance.player.GetComponent<HealthHandler>();
        }
        if (roboBuddyTimer != null)
        {
            roboBuddyTimer.gameObject.SetActive(false);
        }
        _isTimerOn = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (_isTimerOn)
        {
            _currentRespawnTime += Time.deltaTime;
            // The fill shows elapsed time as a fraction, so with respawnTime 10 it reads 0.5 after
            // 5 seconds.
            roboBuddyTimerFill.fillAmount = _currentRespawnTime/respawnTime;
            if (_currentRespawnTime > respawnTime)
            {
                _isTimerOn = false;
                // The timer UI lingers for one second after the spawn request, even if the spawn
                // happens at once.
                _spawnRoboBuddy = true;

                StartCoroutine(hideTimer(1.0f));
            }
        }

        if (_spawnRoboBuddy && !_playerHealthHandler.isDead())
        {
            spawnRoboBuddy();
        }
    }

    IEnumerator hideTimer(float delay)
    {
        yield return new WaitForSeconds(delay);
        roboBuddyTimer.gameObject.SetActive(false);
    }

    private void respawnRoboBuddy()
    {
        // Ignores a death while a spawn is pending or a timer is running, so a second callback
        // cannot restart the countdown.
        if(_spawnRoboBuddy || _isTimerOn)
            return;

        _isTimerOn = true;
        _currentRespawnTime = 0;
        roboBuddyTimerFill.fillAmount = 0;
        roboBuddyTimer.gameObject.SetActive(true);
        _spawnRoboBuddy = false;
    }

    IEnumerator activateRoboBuddy(GameObject go, Vector3 position, float delay)
    {
        yield return new WaitForSeconds(delay);
        go.transform.position = position;
        go.SetActive(true);
    }

    private List<Vector3> getSpawns(Vector3 origin, float distance)
    {
        // The terrain check compares a layer index, not a layer mask.
        int terrainLayer = LayerMask.NameToLayer("TerrainPlane");
        List<Vector3> spawns = new List<Vector3>();
        float ANGLE_INTERVAL = 10;
        // Get all spawn positions to spawn the robotBuddy
        for (float i = 0; i < 360.0f; i += ANGLE_INTERVAL)
        {
            Vector3 spawnDirection = Quaternion.AngleAxis(i, Vector3.up) * Vector3.forward * distance;
            Vector3 point = origin + spawnDirection + Vector3.up * 10;
            RaycastHit rayHit;
            if (Physics.SphereCast(point, 1.0f, Vector3.down, out rayHit))
            {
                Collider c = rayHit.collider;
                GameObject go = c.gameObject;

                if (go.layer == terrainLayer)
                {
                    spawns.Add(rayHit.point);
                    Debug.DrawRay(rayHit.point, Vector3.up * 10, Color.red, 1.0f);
                }
            }
        }
        return spawns;
    }

    private void spawnRoboBuddy()
    {
        List<Vector3> spawns = getSpawns(_playerHealthHandler.transform.position, 4.0f);
        // With no valid point, _spawnRoboBuddy stays set, so Update tries again next frame.
        if (spawns.Count == 0)
            return;

        GameObject go = ListConfig<SkillSpecs, SkillIds>.getFromPool(SkillIds.PLAYER_SKILL_ROBO_BUDDY);
        go.SetActive(false);

        RobotFriendController robotController = go.GetComponent<RobotFriendController>();
        // The pooled robot's own spawn effect is cleared because this spawner plays its own warp
        // effect below.
        robotController.spawnEffect = PoolIds.POOLED_UNNASSIGNED;

        HealthHandler healthHandler = go.GetComponent<HealthHandler>();
        healthHandler.addOnDeathCallback(new SimpleCallback(respawnRoboBuddy));
        healthHandler.healthBarRoot.SetActive(true);

        // In early play, when the tutorial is unfinished and the highest completed level is at
        // most 1, the buddy's health cannot drop below a quarter of its maximum.
        if (!GameData.Instance.isTutorialCompleted() && GameData.Instance.getHighestCompletedLevel() + 1 < 3)
        {
            healthHandler.setMinHealth(healthHandler.getMaxHealth() * 0.25f);
        }

        Vector3 spawnPoint = spawns[Random.Range(0, spawns.Count)];

        // The buddy appears one second after the warp effect starts at the same point.
        StartCoroutine(activateRoboBuddy(go, spawnPoint, 1));

        GameObject warpGo = Instantiate(warpEffect) as GameObject;
        warpGo.transform.position = spawnPoint;

        _spawnRoboBuddy = false;
    }

    /// <summary>
    /// Public entry point for a delayed spawn, used for the first buddy; it follows the same path
    /// as a timed respawn.
    /// </summary>
    public IEnumerator spawnRoboBuddy(float delay)
    {
        yield return new WaitForSeconds(delay);
        spawnRoboBuddy();
    }
}
