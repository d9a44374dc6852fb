/*
 * Runs a hold-the-circle objective. After SetActive, Update counts time while the player stands in
 * the ObjectiveCircle, fills the progress bar, and lets the count drain back when they step out.
 * When the count passes collectTime, the objective marks itself collected and reports to
 * MissionController. It then slides EscapePod into place, swings the Doors open and starts two
 * timed coroutines: one makes an explosion with camera shake, the other places RobotsToSpawn
 * copies of RoboBuddy on ground points found by getSpawns. Update, GetProgress and IsFinished all
 * share the collected flag and currentCollectTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveActivateAirDrop : MonoBehaviour, IObjectiveHandler {
    [Header("Unity prefabs setup")]
    public GameObject ProgressBar;
    public GameObject EscapePod;
    public GameObject[] Doors;
    public GameObject Beacon;
    public GameObject RoboBuddy;
    public GameObject SpawnEffect;
    public GameObject ExplosionEffect;

    public Image ProgressFill;

    public string NameText;
    public string ProgressText;
    public string DisplayText;

    public bool DisableColliderWhenCompleted = true;
    public int RobotsToSpawn = 3;

    [Header ("Objective setup")]
    public int ObjectiveExp;
    public AnimationCurve ExpCurve;

    public float collectTime;
    private ObjectiveCircle objectiveCircle;
    private IngameTextHandler ingameText;
    private bool collected;
    private bool isActive;
    private string textProgress;
    private string textDisplay;

    private Color indicatorColor;

    private float currentCollectTime;

	void Awake () {
        collected = false;

        ProgressBar.SetActive(false);

        objectiveCircle = GetComponentInChildren<ObjectiveCircle>();
        isActive = false;

        // The skill value is read as a percent and shortens collectTime: a value of 20 gives 0.2,
        // so a collectTime of 10 becomes 8 seconds. Values of zero or below leave it untouched.
        float speedSkillValue = GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveFasterObjectiveCompletion.Id) / 100f;
        if (speedSkillValue > 0) {
            collectTime *= 1 - speedSkillValue;
        }

        objectiveCircle.gameObject.SetActive(false);
        ingameText = GetComponent<IngameTextHandler>();
        textProgress = Localizer.text(ProgressText);
        textDisplay = Localizer.text(DisplayText);

        // Players who have not finished both tutorial gameplays get the generic enter-circle
        // prompt instead of DisplayText.
        if (!GameData.Instance.tutorialFirstGameplayCompleted || !GameData.Instance.tutorialSecondGameplayCompleted) {
            textDisplay = Localizer.text("OBJECTIVE_ENTER_CIRCLE");
        }
    }
	
	void Update () {
        if (isActive) {
            if (!collected) {
                if (objectiveCircle.isActivated()) {
                    // Progress rises one second per real second inside the circle, and the fill is
                    // updated before the completion check.
                    currentCollectTime += Time.deltaTime;

                    ingameText.showText(textProgress);

                    ProgressBar.SetActive(true);
                    ProgressFill.fillAmount = GetProgress();

                    // Completion needs strictly more than collectTime seconds. The sequence below
                    // runs once, because collected is set here and gates the whole branch.
                    if (currentCollectTime > collectTime) {
                        ProgressBar.SetActive(false);
                        ingameText.showText(Localizer.text("OBJECTIVE_COMPLETE"), 2);

                        objectiveCircle.Shrink(0);

                        collected = true;
                        
                        if (DisableColliderWhenCompleted) {
                            GetComponent<Collider>().enabled = false;
                        }

                        EscapePod.SetActive(true);
                        // The pod reaches its local origin after 2 seconds, the same moment
                        // landDropPod fires the explosion. The doors start turning at 1.25
                        // seconds, and the robots appear at 2.75 seconds while the doors are still
                        // finishing their 2 second swing.
                        iTween.MoveTo(EscapePod, iTween.Hash(
                                    "position", new Vector3(0, 0, 0),
                                    "islocal", true,
                                    "easetype", iTween.EaseType.easeOutQuad,
                                    "time", 2f,
                                    "oncompletetarget", gameObject));

                        for (int i = 0; i < Doors.Length; i++) {
                            iTween.RotateAdd(Doors[i], iTween.Hash(
                                                          "time", 2f,
                                                          "easetype", iTween.EaseType.easeOutBack,
                                                          "x", 125,
                                                          "delay", 1.25f
                                                      ));
                        }

                        StartCoroutine(landDropPod(2));
                        StartCoroutine(spawnRobots(2.75f));

                        MissionController.Instance.ObjectiveCompleted(this);
                    }
                } else {
                    ingameText.showText(textDisplay);
                    // Outside the circle the count drains at the rate it built up and is clamped
                    // at zero. With 3 of 5 seconds banked, 3 seconds away empties it.
                    if (currentCollectTime > 0) {
                        currentCollectTime -= Time.deltaTime;
                        currentCollectTime = Mathf.Max(currentCollectTime, 0);

                        ProgressFill.fillAmount = GetProgress();
                    }
                }
            }
        }
	}

    /// <summary>
    /// Casts 37 spheres downward, one every 10 degrees from 0 to 360 inclusive, so the first and
    /// last share a direction. The ring starts on the side facing the player, has 1.5 times the
    /// capsule's radius, and each cast starts 10 units up. The sphere radius is the larger
    /// horizontal half-size of RoboBuddy's collider, so a point is kept only where a robot-sized
    /// sphere lands on a TerrainPlane-layer collider. The list may come back empty.
    /// </summary>
    private List<Vector3> getSpawns() {
        List<Vector3> spawns = new List<Vector3>();

        int groundMask = LayerMask.NameToLayer("TerrainPlane");

        CapsuleCollider objective = GetComponent<CapsuleCollider>();

        float circumference = objective.radius;
        Collider enemy = RoboBuddy.GetComponent<Collider>();

        float safetyMargin = Mathf.Max(enemy.bounds.extents.x, enemy.bounds.extents.z);
        Vector3 direction = (LevelController.Instance.player.transform.position - transform.position).normalized * circumference;

        for (int angle = 0; angle <= 360; angle += 10) {
            Vector3 rayOrigin = transform.position + Quaternion.AngleAxis(angle, Vector3.up) * direction * 1.5f + Vector3.up * 10;

            RaycastHit ray;

            if (Physics.SphereCast(rayOrigin, safetyMargin, Vector3.down, out ray) == true) {
                if (ray.collider.gameObject.layer == groundMask) {
                    spawns.Add(ray.point);
                }
            }
        }

        return spawns;
    }

    /// <summary>
    /// Waits delay seconds, then places a six-times-scaled ExplosionEffect where EscapePod
    /// currently is and shakes the camera found by the MainCamera tag.
    /// </summary>
    private IEnumerator landDropPod(float delay = 0) {
        yield return new WaitForSeconds(delay);
        GameObject go = Instantiate(ExplosionEffect);
        go.transform.localScale = Vector3.one * 6;
        go.transform.position = EscapePod.transform.position;

        GameObject.FindWithTag("MainCamera").GetComponent<CameraFollow>().shake(2.25f, 1);
    }

    private IEnumerator spawnRobots(float delay = 0) {
        yield return new WaitForSeconds(delay);

        // Too few clear points means no robots spawn at all. Robot i takes point i*2 of the points
        // left after the i taken before it, so the last one needs 3*(RobotsToSpawn-1)+1 points.
        List<Vector3> spawns = getSpawns();

        if (spawns.Count < 3 * (RobotsToSpawn - 1) + 1) {
            yield break;
        }

        // Robots land on original points 0, 3, 6 and so on. With RobotsToSpawn 3 and points
        // p0..p6: p0 is taken, then index 2 of p1..p6 is p3, then index 4 of p1,p2,p4,p5,p6 is p6.
        for (int i = 0; i < RobotsToSpawn; i++) {
            GameObject newRobot = Instantiate(RoboBuddy);
            newRobot.transform.position = spawns[i * 2];

            RobotFriendController controller = newRobot.GetComponent<RobotFriendController>();
            controller.spawnEffect = PoolIds.POOLED_UNNASSIGNED;

            GameObject effect = Instantiate(SpawnEffect);
            effect.transform.localScale = Vector3.one * 2;
            effect.transform.position = spawns[i * 2];

            newRobot.SetActive(true);

            spawns.RemoveAt(i * 2);
        }
    }

    private IEnumerator activateRoboBuddy(GameObject go, float delay = 0) {
        yield return new WaitForSeconds(delay);
    }

    public string GetName() {
        return NameText;
    }

    public string GetLocalizedName() {
        return Localizer.text(NameText);
    }

    public void SetActive() {
        objectiveCircle.gameObject.SetActive(true);
        isActive = true;
    }

    public bool IsFinished() {
        return collected;
    }

    public bool IsActive() {
        return isActive;
    }

    /// <summary>
    /// Returns 1 once collected, otherwise the banked time over collectTime; for example, 4 of 8
    /// seconds gives 0.5.
    /// </summary>
    public float GetProgress() {
        if (collected) {
            return 1;
        }

        return currentCollectTime / collectTime;
    }

    public bool IsTargetedByEnemies() {
        return false;
    }

    public bool HasSpawnPosition() {
        return true;
    }

    public Color GetColor () {
        return indicatorColor;
    }

    public void SetColor (Color color) {
        indicatorColor = color;
        objectiveCircle.SetActiveColor(color);
    }

    /// <summary>
    /// Marks the objective done without the pod, door and robot sequence, and reports with false as
    /// the second argument.
    /// </summary>
    public void DebugFinish() {
        collected = true;
        MissionController.Instance.ObjectiveCompleted(this, false);
    }

    public bool ShowIndicatorArrow() {
        return true;
    }

    /// <summary>
    /// Base experience plus the curve at the player's level, rounded: 50 plus a curve value of 12.6
    /// gives 63.
    /// </summary>
    public int GetObjectiveExp() {
        return ObjectiveExp + Mathf.RoundToInt(ExpCurve.Evaluate(GameData.Instance.getPlayerLevel()));
    }

    /// <summary>
    /// Reports a range 1 unit inside the circle's radius.
    /// </summary>
    public float GetCaptureRange() {
        return objectiveCircle.Radius - 1f;
    }

    public Vector3 GetCapturePosition() {
        return objectiveCircle.transform.position;
    }

    public bool CanBeCreated() {
        return true;
    }
}
