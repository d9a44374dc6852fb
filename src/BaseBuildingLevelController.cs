/*
 * Level controller for base-building mode: it spawns the player at a configured base point, marks
 * the game running on start, and runs the end-of-attack flow. When the player dies, endGame stops
 * the game and the base building handlers, then either shows the failure screen after a delay if
 * enemies remain, or asks the BaseController to restart the attack. ReactivatePlayer undoes that
 * stop. BaseAttackResult delays the results screen, which appears only once all mandatory
 * objectives are complete. The BaseController is looked up by object name on each use.
 */
using UnityEngine;
using System.Collections;

public class BaseBuildingLevelController : LevelController
{
    public BaseMissionResultsScreenHandler BaseMissionResultsScreen;

    private static BaseBuildingLevelController _instance;   //!< singleton storage.
    public static BaseBuildingLevelController Instance  //!< Returns singleton instance. Finds it by first method Resources include will not return correct results when used with Awake() method.
    {
        get 
        {
            // Resolved lazily on first access and cached; if no such object is in the scene this
            // stays null and the search repeats on the next access.
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<BaseBuildingLevelController>();
            }
            return _instance;
        }//!< Returns singleton instance. Finds it by first method Resources include will not return correct results when used with Awake() method.
    }

    /// <summary>
    /// Only the player spawn differs; every other spawn type falls back to the inherited logic.
    /// </summary>
    public override Vector3 FindSpawnPosition(SpawnType type)
    {
        if (type == SpawnType.SPAWN_PLAYER)
        {
            return BaseBuildingConfig.Instance.BasePlayerSpawnPoint;
        }
        else
        {
            return base.FindSpawnPosition(type);
        }
    }

    public override void Start()
    {
        base.Start();
        LevelController.Instance.gameRunning = true;
        // Requires a scene object named BaseController that carries a BaseController component, or
        // this line throws.
        GameObject.Find("BaseController").GetComponent<BaseController>().SetBaseShaderParams();
    }

    public void activateIngameActionPanel()
    {
        GameObject ingameActionPanel = GameObject.Find("IngameActionPanel");
        // Does nothing when no object with that name is found.
        if (ingameActionPanel)
        {
            ingameActionPanel.SetActive(true);
        }
    }

    IEnumerator delayedAttackResults(float delay)
    {
        yield return new WaitForSeconds(delay);
        displayEndResults();
    }

    /// <summary>
    /// Ignored once gameRunning is false, so an attack result that arrives after endGame has no
    /// effect; the player health handler stays off while the results are pending.
    /// </summary>
    public void BaseAttackResult(float delay)
    {
        if (gameRunning)
        {
            StartCoroutine(delayedAttackResults(delay));
            _playerHealthHandler.enabled = false;
        }
    }

    public override void displayEndResults()
    {
        // If any mandatory objective is incomplete, no results are shown and the base mission is
        // not ended.
        if(MissionController.Instance.AreAllMandatoryObjectivesCompleted())
        {   
            BaseBuildingMissionController.Instance.EndBaseMission();
            BaseMissionResultsScreen.ShowResults(true);
        }
    }

    public override void endGame(float delay)
    {
        // The flag makes repeated death notifications run this only once, until ReactivatePlayer
        // sets it back.
        if (gameRunning)
        {
            gameRunning = false;
            _playerHealthHandler.enabled = false;

            GameObject.Find("BaseController").GetComponent<BaseController>().SetBuildingsHandlersActive(false);

            BaseController baseController = GameObject.Find("BaseController").GetComponent<BaseController>();
            // Enemies still left means the attack failed, so the failure screen appears after the
            // delay.
            if (baseController.GetNumberOfEnemiesLeftToKill() > 0)
            {
                StartCoroutine(delayedRevivePanel(delay));
            }
            else
            {
                //when the player dies in the last wave reorganize the base and restart again the attack
                baseController.RestartBaseWhilePlayingAttack();
            }

        }
    }

    IEnumerator delayedRevivePanel(float delay)
    {
        yield return new WaitForSeconds(delay);
        ShowRevivePanel();
    }

    private void ShowRevivePanel()
    {
        BaseMissionResultsScreen.ShowBaseBuildingFailureScreen();
    }

    /// <summary>
    /// Reverses endGame: it resumes the game, respawns the player at the beacon, re-enables the
    /// health and building handlers, and hides the results screen.
    /// </summary>
    public void ReactivatePlayer()
    {       
        gameRunning = true;
        player.GetComponent<PlayerController>().respawnPlayer(playerBeacon.transform.position);
        _playerHealthHandler.enabled = true;
        GameObject.Find("BaseController").GetComponent<BaseController>().SetBuildingsHandlersActive(true);
        
        BaseMissionResultsScreen.gameObject.SetActive(false); 
    }

    /// <summary>
    /// Overridden with an empty body, so pausing the application runs none of the inherited pause
    /// handling.
    /// </summary>
    protected override void OnApplicationPause(bool pause)
    {
    }

}
