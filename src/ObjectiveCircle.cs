/*
 * Draws a ground ring with a LineRenderer and switches it between an inactive and an active look
 * depending on whether the living player or any living ghost stands inside it. Each frame Update
 * finds the player, bulges the ring near the player, then calls Activate or deactivate, which run
 * an iTween value tween that drives updateLineRendererAnimation. Shrink sets a target radius that
 * Update approaches, rebuilding the ring points as it goes. The segment count is fixed in Start,
 * so a later radius change keeps the same number of points.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectiveCircle : MonoBehaviour
{
    public float Radius = 6f;
    public bool canBeDeactivated = true;
    /// <summary>
    /// Used twice: it widens the radius used to detect nearby players, and it bounds the squared
    /// distance within which ring points are lifted.
    /// </summary>
    private float _effectHeight = 2f;
    private float _shrinkingSpeed = 5f;
    private Color _activeCircleColor = new Color(1, 1, 1, 0.6f);

    private GameObject _player;
    private HealthHandler _playerHealthHandler;
    private Vector3[] _positions;
    private LineRenderer _lineRenderer;
    private int _numberOfSegments;
    private bool _isShrinking = false;
    private Color _inactiveCircleColor;
    private bool _isActive = false;
    /// <summary>
    /// Last value reported by the tween, from 0 (inactive look) to 1 (active look); each new tween
    /// starts from it, so a reversal mid-fade continues from the current look.
    /// </summary>
    private float _currentLineAnimationValue;
    private float _targetRadius;
    private float _lineAnimationTime = 0.5f;

    void Awake()
    {
        // Start needs this renderer, so the component requires a LineRenderer on the same object.
        _lineRenderer = GetComponent<LineRenderer>();
    }

    protected virtual void Start()
    {

        // Segment count grows with the whole-number part of the radius: Radius 6 or 6.9 gives 70
        // segments, so 71 points.
        _numberOfSegments = 10 * Mathf.FloorToInt(Radius) + 10;
        _positions = new Vector3[_numberOfSegments + 1];
        // The loop includes i equal to the segment count, so the last point lands at 360 degrees
        // on top of the first and the ring closes.
        for (int i = 0; i <= _numberOfSegments; i++)
        {
            Vector3 position = Quaternion.AngleAxis((360f * ((float) i / (float) _numberOfSegments)), Vector3.up) * transform.forward * Radius + Vector3.up * 0.25f;
            _positions[i] = position;
        }
        _lineRenderer.numPositions = _numberOfSegments + 1;
        _lineRenderer.SetPositions(_positions);
        // The renderer's start color as set up in the scene becomes the inactive color the tween
        // fades from.
        _inactiveCircleColor = _lineRenderer.startColor;
    }

    /// <summary>
    /// Compares squared distances in full 3D, so radius 6 tests against 36. The method returns
    /// false whenever no player is known, even if ghosts are inside. A dead player is skipped, but
    /// a living ghost within range still counts.
    /// </summary>
    private bool isPlayerInCircle(float radius) {
        if (_player == null) {
            return false;
        }

        float sqrRadius = radius * radius;

        if (!_playerHealthHandler.isDead()) {
            float playerDist = (_player.transform.position - transform.position).sqrMagnitude;
            if (playerDist <= sqrRadius) {
                return true;
            }
        }

        if (GhostController.Instance) {
            List<GameObject> ghosts = GhostController.Instance.getSpawnedGhosts();
            for (int i = 0; i < ghosts.Count; i++) {
                if (!ghosts[i].GetComponent<HealthHandler>().isDead()) {
                    float ghostDist = (ghosts[i].transform.position - transform.position).sqrMagnitude;
                    if (ghostDist <= sqrRadius) {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    protected virtual void Update()
    {
        if (_player == null || _playerHealthHandler == null) {
            _player = LevelController.Instance.player;
            if (_player) {
                _playerHealthHandler = _player.GetComponent<HealthHandler>();
            }
        }

        // The wider radius gates all of the work below, so the activate and deactivate checks only
        // run while someone is within Radius plus the effect height.
        if (isPlayerInCircle(Radius + _effectHeight) && _lineRenderer.enabled)
        {
            // update rendering to give nice visual effect
            for (int i = 0; i <= _numberOfSegments; i++)
            {
                Vector3 flatPos = new Vector3(_positions[i].x, 0, _positions[i].z);
                // This is a squared distance compared directly against the effect height. At dist
                // 0.5 the point rises to 0.25 + (2 - 0.5) = 1.75, and points farther away rest at
                // 0.25.
                float dist = (transform.position + flatPos - _player.transform.position).sqrMagnitude;
                if (dist < _effectHeight)
                {
                    _positions[i].y = 0.25f + (_effectHeight - dist);
                }
                else
                {
                    _positions[i].y = 0.25f;
                }
            }
            _lineRenderer.SetPositions(_positions);

            // fix for objective circle rotating
            transform.rotation = Quaternion.Euler(Vector3.zero);

            if (isPlayerInCircle(Radius)) {
                if (!_isActive)
                {
                    Activate();
                }
            }
            else
            {
                if (_isActive && canBeDeactivated)
                {
                    deactivate();
                }
            }
        }
        
        // The radius steps toward the target at _shrinkingSpeed per second, so shrinking 6 to 0 at
        // speed 5 takes about 1.2 seconds. Reaching zero disables both the renderer and this
        // component, which stops Update.
        if (_isShrinking)
        {
            if(Radius >= _targetRadius)
            {
                Radius -= _shrinkingSpeed * Time.deltaTime;
                calculateCirclePoints();
                _lineRenderer.SetPositions(_positions);
            }
            if(Radius <= 0)
            {
                SetEnableCircle(false);
            }
            if (Radius < _targetRadius)
            {
                Radius += _shrinkingSpeed * Time.deltaTime;
                calculateCirclePoints();
                _lineRenderer.SetPositions(_positions);
            }
        }
    }
    public void SetEnableCircle(bool enable)
    {
        _lineRenderer.enabled = enable;
        // Disabling the component also stops Update, so detection and shrinking halt along with
        // the drawing.
        enabled = enable;
    }
    private void deactivate()
    {
        _isActive = false;
        // Stopping any running tween first keeps an activation fade and a deactivation fade from
        // both writing to the renderer.
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", _currentLineAnimationValue, "to", 0, "time", _lineAnimationTime, "onupdate", "updateLineRendererAnimation"));
    }

    /// <summary>
    /// Update only deactivates while someone is within the wider radius. This method therefore
    /// checks right away and fades the ring out if nobody is inside the radius.
    /// </summary>
    public void ChangeToCanBeDeactivate()
    {
        canBeDeactivated = true;
        if (_isActive && canBeDeactivated && !isPlayerInCircle(Radius))
        {
            deactivate();
        }
    }

    public void Activate()
    {
        _isActive = true;
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", _currentLineAnimationValue, "to", 1, "time", _lineAnimationTime, "onupdate", "updateLineRendererAnimation"));

    }

    /// <summary>
    /// Called by name from the iTween onupdate callback. It blends color from inactive to active
    /// and width from 0.1 to 0.2, so a value of 0.5 gives width 0.15.
    /// </summary>
    protected void updateLineRendererAnimation(float value)
    {
        _currentLineAnimationValue = value;
        _lineRenderer.startColor = _lineRenderer.endColor = Color.Lerp(_inactiveCircleColor, _activeCircleColor, value);
        _lineRenderer.startWidth = _lineRenderer.endWidth = Mathf.Lerp(0.1f, 0.2f, value);
    }

    /// <summary>
    /// Uses the same formula as Start but keeps the segment count from Start, so shrinking leaves
    /// the number of points unchanged.
    /// </summary>
    private void calculateCirclePoints()
    {
        for (int i = 0; i <= _numberOfSegments; i++)
        {
            Vector3 position = Quaternion.AngleAxis((360f * ((float)i / (float)_numberOfSegments)), Vector3.up) * transform.forward * Radius + Vector3.up * 0.25f;
            _positions[i] = position;
        }
    }

    public void SetActiveColor(Color activeColor)
    {
        _activeCircleColor = activeColor;
    }

    /// <summary>
    /// With the default target of 0, the ring shrinks until it is disabled.
    /// </summary>
    public void Shrink(float radius = 0)
    {
        _isShrinking = true;
        _targetRadius = radius;
    }

    public bool isActivated() {
        return _isActive;
    }
}
