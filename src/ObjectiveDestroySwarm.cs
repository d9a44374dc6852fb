/*
 * Runs a nest objective as a per-frame state machine: after SetActive, Update mirrors the
 * spawner's progress on the fill image until the spawner reports all enemies killed, then reuses
 * the same fill as a bomb-planting timer that grows while the circle is activated and drains while
 * it is not. When the timer reaches bombPlantingTime, the objective marks itself finished, plants
 * a bomb at a living player inside the circle and starts delayedDestroyAnimation. That coroutine
 * swaps the nest for its collapsed version, reports completion to MissionController and starts
 * hideProgress, which scales the progress bar away.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <Summary>
///  An objective spawns an enemy swarm, which has to be killed, then you have to plant a bomb which will kill all the remaining enemies
/// </Summary>
public class ObjectiveDestroySwarm : MonoBehaviour, IObjectiveHandler
{
    public Image timerProgressFill;
    public Image progressBase;

    private EnemySpawner _spawner;
    
    // after the enemies were killed, planting a "bomb" would take this amount of time
    public float bombPlantingTime = 5.0f;

    /// <summary>
    /// Shared iTween arguments: Update uses them to spring-pop the fill from a y scale of 2, and
    /// hideProgress overwrites y with 0 to shrink the bar.
    /// </summary>
    private Hashtable _scaleArgs;

    private bool _isActive;

    private ObjectiveCircle _objectiveCircle;

    private bool _enemiesKilledConfirmed;
    private bool _finishedConfirmed;

    /// <summary>
    /// Seconds accumulated toward bombPlantingTime; it rises only while the circle is activated and
    /// falls back toward zero otherwise, so leaving the circle loses progress gradually rather than
    /// all at once.
    /// </summary>
    private float _currentBombPlantingTime;
    
    public GameObject nestPrefab;
    public GameObject nestColapsedPrefab;

    private Color _indicatorColor;

    public int objectiveExp;

    public AnimationCurve expCurve;

    private IngameTextHandler _ingameText;

    private string _textPlant;
    private string _textPlanting;
    private string _textLureEnemies;
    private string _textKillEnemies;

    private void Awake()
    {
        timerProgressFill.fillAmount = 0.0f;
        _spawner = GetComponent<EnemySpawner>();
        _spawner.setActive(false);
        _scaleArgs = new Hashtable();
        _scaleArgs.Add("easeType", iTween.EaseType.spring);
        _scaleArgs.Add("y", 2.0f);
        _scaleArgs.Add("time", 0.5f);
        _scaleArgs.Add("islocal", true);
        _objectiveCircle = GetComponentInChildren<ObjectiveCircle>();
        _objectiveCircle.gameObject.SetActive(false);
        progressBase.gameObject.SetActive(false);
        
        _ingameText = GetComponent<IngameTextHandler>();
        _textPlant = Localizer.text("OBJECTIVE_PLANT_BOMB");
        _textPlanting = Localizer.text("OBJECTIVE_PLANTING_BOMB");
        _textLureEnemies = Localizer.text("OBJECTIVE_LURE_ENEMIES");
        _textKillEnemies = Localizer.text("OBJECTIVE_KILL_ALL_ENEMIES");

        // While either tutorial stage is unfinished, both the lure and plant prompts are replaced
        // by the enter-circle text.
        if ((!GameData.Instance.tutorialFirstGameplayCompleted ||
            !GameData.Instance.tutorialSecondGameplayCompleted))
        {
            _textLureEnemies = Localizer.text("OBJECTIVE_ENTER_CIRCLE");
            _textPlant = Localizer.text("OBJECTIVE_ENTER_CIRCLE");
        }
    }

    public bool IsFinished()
    {
        return _finishedConfirmed;
    }

    public bool isFailed()
    {
        return false;
    }

    public bool IsTargetedByEnemies()
    {
        return false;
    }

    public float GetProgress()
    {
        return _spawner.getProgress();
    }


    /// <summary>
    /// Waits 1.5 s, then shrinks the progress bar to zero height using the shared tween arguments
    /// and hides the prompt.
    /// </summary>
    IEnumerator hideProgress()
    {
        yield return new WaitForSeconds(1.5f);
        _scaleArgs["y"] = 0;
        iTween.ScaleTo(progressBase.gameObject, _scaleArgs);
        _ingameText.hideText();
    }

    private GameObject findPlayerInTheCircle()
    {
        PlayerHealthHandler[] players = FindObjectsOfType<PlayerHealthHandler>();
        // Compares squared distances to avoid a square root; with a radius of 5, any player within
        // sqrMagnitude 25 of this object counts. Dead players are skipped, and the first match in
        // FindObjectsOfType order is returned.
        var r = _objectiveCircle.Radius * _objectiveCircle.Radius;
        for (int i = 0; i < players.Length; ++i)
        {
            if (players[i].isDead())
            {
                continue;
            }

            var p = players[i].gameObject;
            if ( (p.transform.position - this.transform.position).sqrMagnitude <= r)
            {
                return p.gameObject;
            }
        }

        return null;
    }

    void Update()
    {
        if (!_isActive || _finishedConfirmed)
        {
            return;
        }

        // Shows spawn progress by default; the branches below may overwrite the fill in the same
        // frame with the planting ratio.
        timerProgressFill.fillAmount = GetProgress();
        if (_spawner.areAllEnemiesKilled() && !_enemiesKilledConfirmed)
        {
            // The confirmed flag makes this transition run once: the circle switches to its
            // deactivatable state, the fill pops via ScaleFrom and the planting timer restarts at
            // zero.
            _enemiesKilledConfirmed = true;
            _objectiveCircle.ChangeToCanBeDeactivate();
            
            iTween.ScaleFrom(timerProgressFill.gameObject, _scaleArgs);
            _currentBombPlantingTime = 0.0f;
        }

        if (_objectiveCircle.isActivated())
        {
            if (!_enemiesKilledConfirmed)
            {
                _ingameText.showText(_textKillEnemies);
                // The swarm starts spawning only once the circle has been activated; until then
                // the lure prompt is shown instead.
                _spawner.setActive(true);
            }
            else
            {
                _ingameText.showText(_textPlanting);
                // The ratio is computed before this frame's deltaTime is added, so the fill trails
                // the timer by one frame.
                timerProgressFill.fillAmount = _currentBombPlantingTime / bombPlantingTime;
                _currentBombPlantingTime += Time.deltaTime;
                if (_currentBombPlantingTime >= bombPlantingTime)
                {
                    // Setting finished first makes Update return early from the next frame on, so
                    // the bomb is planted only once.
                    _finishedConfirmed = true;
                    _objectiveCircle.Shrink();
                    StartCoroutine(delayedDestroyAnimation());
                    // plant "bomb"
                    var bomb = Instantiate(Resources.Load("Prefabs/LevelPieces/Objectives/bomb"), this.transform) as GameObject;
                    // Requires a living player to be inside the circle at this moment, because
                    // findPlayerInTheCircle returns null when none is found.
                    bomb.transform.position = findPlayerInTheCircle().transform.position;
                    
                    _ingameText.setText(Localizer.text("OBJECTIVE_DETONATING"), true);
                }
            }
        }
        else
        {
            if (_enemiesKilledConfirmed)
            {
                _ingameText.showText(_textPlant);
                _currentBombPlantingTime -= Time.deltaTime;
                // Clamped at zero so long absences cannot push the timer negative; for example, 2
                // s of progress drains to 0 after 2 s outside the circle and stays there.
                _currentBombPlantingTime = Mathf.Max(_currentBombPlantingTime, 0.0f);
                timerProgressFill.fillAmount = _currentBombPlantingTime / bombPlantingTime;
            }
            else
            {
                if (!_spawner.isActive())
                {
                    _ingameText.showText(_textLureEnemies);
                }
            }
        }
    }

    IEnumerator delayedDestroyAnimation()
    {
        // The 1.5 s delay lets the circle shrink before the explosion and nest swap. Completion is
        // reported with true here, whereas DebugFinish passes false.
        yield return new WaitForSeconds(1.5f);
        var Explosion = Instantiate(Resources.Load("Prefabs/Particles/ScaleableExplosion"), transform) as GameObject;
        Explosion.transform.localPosition = Vector3.zero;
        nestPrefab.SetActive(false);
        nestColapsedPrefab.SetActive(true);
        MissionController.Instance.ObjectiveCompleted(this, true);
        _ingameText.showText(Localizer.Instance.getLocalizedText("OBJECTIVE_COMPLETE"));
        StartCoroutine(hideProgress());
    }

    public string GetName()
    {
        return "OBJECTIVE_DESTROY_NEST";
    }

    public string GetLocalizedName()
    {
        return Localizer.text("OBJECTIVE_DESTROY_NEST");
    }

    public void SetActive()
    {
        _isActive = true;
        _objectiveCircle.gameObject.SetActive(true);
        progressBase.gameObject.SetActive(true);
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public bool HasSpawnPosition()
    {
        return true;
    }

    public Color GetColor()
    {
        return _indicatorColor;
    }

    public void SetColor(Color color)
    {
        _indicatorColor = color;
        _objectiveCircle.SetActiveColor(color);
    }

    public void DebugFinish()
    {
        // Skips spawning, planting and the explosion; it only stops the spawner and reports
        // completion with false.
        _finishedConfirmed = true;
        _spawner.setActive(false);
        MissionController.Instance.ObjectiveCompleted(this, false);
    }

    public bool ShowIndicatorArrow()
    {
        return true;
    }

    public int GetObjectiveExp()
    {
        // Base experience plus the curve sampled at the player's level, rounded; for example,
        // objectiveExp 100 and a curve value of 12.4 give 112.
        return objectiveExp + Mathf.RoundToInt(expCurve.Evaluate(GameData.Instance.getPlayerLevel()));
    }

    public float GetCaptureRange()
    {
        // Reports a range one unit inside the circle radius, so it is slightly stricter than
        // findPlayerInTheCircle, which uses the full radius.
        return _objectiveCircle.Radius - 1.0f;
    }

    public Vector3 GetCapturePosition()
    {
        return _objectiveCircle.transform.position;
    }
    
    public bool CanBeCreated()
    {
        return true;
    }
}
