/*
 * Runs a goblin that drops collectibles on a repeating timer, vanishes with an effect when its
 * escape countdown runs out, and flees while the player is near. Every 0.2 seconds, with the
 * player inside distance, findRoute starts a coroutine that picks a terrain point along the
 * player's facing and gives it to the movement handler. The lastMoveEnd flag keeps one search
 * running at a time, and findTarget skips base targeting while the player is near.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GoblinAI : AIHandler {
    
    public Image timerFill;
    public bool showTimer;
    public GameObject escapeEffect;
    private int experience;
    
    [Tooltip("-1 if you don't want him to run away")]
    [Header("Escape Attr")]
    public float timeToEscape = 60;
    [Header("Drop Attr")]
    public int maxCollectibleToDrop = 10;
    public float delayToDrop = 3;
    public float dropRepeatRate = 1;
    [Tooltip("Must be greater than min distance in movementHandler")]
    [Header("Movement Attr")]
    public int distance = 15;
    
    private int _droppedCollectibles;
    private float _timeToEscapeLeft;
    private bool _escaped = false;
    private CollectibleSource _collectibleSource;
    private GameObject _player;
    private float _minSqrDistance;

    private float _findDestinationNextTime;
    private bool lastMoveEnd = true;

    /// <summary>
    /// Setting the remaining time also updates the timer bar as a fraction of timeToEscape: with 60
    /// seconds and 15 left the fill is 0.25. timerFill must be assigned even when showTimer is
    /// false.
    /// </summary>
    private float _TimeToEscapeLeft
    {
        get
        {
            return _timeToEscapeLeft;
        }
        set
        {
            _timeToEscapeLeft = value;
            timerFill.fillAmount = _timeToEscapeLeft / timeToEscape;
        }
    }

    protected override void Start() {
        base.Start();
        _collectibleSource = GetComponent<CollectibleSource>();
        // Squared because getDistanceToPlayer returns a squared length: a distance of 15 gives
        // 225.
        _minSqrDistance = distance * distance;
        checkTimerVisibility();
        _TimeToEscapeLeft = timeToEscape;
        // The first drop comes delayToDrop seconds after Start, then one every dropRepeatRate
        // seconds until escape cancels it.
        InvokeRepeating("spawnCoin", delayToDrop, dropRepeatRate);
        _player = LevelController.Instance.player;
    }

    private void checkTimerVisibility() {
        if (showTimer) {
            timerFill.transform.parent.gameObject.SetActive(true);
        }
    }

    protected override void Update() {
        base.Update();

        // A timeToEscape of zero or below turns the escape countdown off.
        if (timeToEscape > 0)
        {
            if (!_escaped && _TimeToEscapeLeft <= 0)
            {
                escape();
            }
            else
            {
                _TimeToEscapeLeft -= Time.deltaTime;
            }
        }

        findRoute();       
    }

    private void findRoute()
    {
        if (lastMoveEnd && Time.time >= _findDestinationNextTime)
        {
            const float delayAmount = 0.2f;     // in seconds
            _findDestinationNextTime = Time.time + delayAmount;

            if (getDistanceToPlayer() < _minSqrDistance && this.gameObject.activeSelf)
            {
                StartCoroutine(getDestination());
            }
        }
    }

    private IEnumerator getDestination()
    {
        lastMoveEnd = false;
        Vector3 destination = transform.position + _player.transform.forward * 1000;
        bool foundDestination = false;
        int _terrainLayer = LayerMask.NameToLayer("TerrainPlane");
        const int searchRayCount = 12;
        const float newDirectionInterval = 100.0f;
        float sphereRadius = 4;
        float angleDirection = Mathf.Sign(Vector3.Angle(_player.transform.forward, transform.position - _player.transform.position));
        float angle = 0;

        // Tries up to 12 directions, turning the player's facing 30 degrees further after each
        // miss and waiting one frame between them. Within a direction it samples from 100 units
        // out back toward the goblin in steps of twice the sphere radius (100, 92, ... 4), so the
        // farthest terrain point wins.
        for (int j = 0; j < searchRayCount; ++j)
        {
            for (float i = newDirectionInterval; i >= 0; i -= (sphereRadius * 2))
            {
                Vector3 newDir = transform.position + Quaternion.AngleAxis(angle, Vector3.up) * _player.transform.forward * i;
                Debug.DrawLine(transform.position, newDir, Color.yellow, 0.2f);
                RaycastHit hit;
                // Casts a sphere down from 10 units above the sample; only a hit whose collider is
                // on the TerrainPlane layer accepts the point.
                if (Physics.SphereCast(newDir + Vector3.up * 10, sphereRadius, Vector3.down, out hit)
                            && hit.collider.gameObject.layer == _terrainLayer)
                {
                    Debug.DrawLine(transform.position, newDir, Color.cyan, 0.2f);
                    destination = newDir;
                    foundDestination = true;
                    break;
                }

            }

            if (foundDestination)
                break;

            yield return new WaitForEndOfFrame();
            angle += 30 * angleDirection;
        }

        // Sets a target even when the search fails, using the point 1000 units ahead, then lets
        // findRoute start another search.
        _movementHandler.setTarget(destination);
        lastMoveEnd = true;
    }

    protected override void findTarget() {
        // While the player is within distance, the flight route from getDestination drives
        // movement, so base targeting is skipped.
        if (getDistanceToPlayer() < _minSqrDistance)
        {
            return;
        }
        lastMoveEnd = true;
        base.findTarget();
    }

    private float getDistanceToPlayer() {
        return (_player.transform.position - this.transform.position).sqrMagnitude;
    }
    
    protected override void attackedBy(GameObject attacker) {
        //nothing to do here
    }

    protected override void kill() {
        base.kill();
        GameData.Instance.setGoblinStatus("killed");
        GameData.Instance.recordGoblinKill(experience);

        Destroy(this.gameObject);
    }

    protected void escape()
    {
        // Stops further drops before the object is deactivated; the effect is a separate instance
        // left at the goblin's position.
        CancelInvoke("spawnCoin");
        _escaped = true;
        effect();
        this.gameObject.SetActive(false);
    }

    private void effect()
    {
        GameObject effectEn = Instantiate(escapeEffect);
        effectEn.transform.position = this.transform.position;
    }

    protected void spawnCoin()
    {
        // Each call drops one collectible one unit above the goblin, under the player's parent,
        // while the counter has not passed maxCollectibleToDrop.
        if (_droppedCollectibles <= maxCollectibleToDrop)
        {
            _droppedCollectibles++;
            _collectibleSource.spawnOneCollectible(_player.transform.parent, transform.position + Vector3.up);
        }
    }

    public void SetExp(int exp)
    {
        experience = exp;
    }
}
