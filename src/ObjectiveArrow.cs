/*
 * Points a floating arrow at the current objective, fades and bobs it, and raises it periodically
 * as a reminder. Each LateUpdate measures the flat distance to the target, then aims and positions
 * the arrow from that distance. The reminder timer triggers a particle burst and an upward ramp,
 * and that ramp is eased into the arrow's height. The tint comes from SetColor, but showDirection
 * replaces its alpha every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveArrow : MonoBehaviour
{
    public RectTransform objectiveArrow;
    /// <summary>
    /// Only read by tryRemind; while false the reminder countdown stays at its full interval.
    /// </summary>
    [HideInInspector]
    public bool ShouldRemind = false;

    protected Transform _activeObjectiveTransform;
    protected float _indicatorTime;
    protected float _addPosY;
    protected Image _arrowImage;
    protected Color _targetColor;

    public const float MaximumDistanceFromObjective = 20f;
    /// <summary>
    /// Seconds between reminders while ShouldRemind is on, about 1.57.
    /// </summary>
    private const float remindInterval = Mathf.PI / 2;
    private float timeToRemind;
    private float targetRemindingLevel = 1;
    private float currentRemindingLevel = 1;
    private float remindLerped = 0;
    /// <summary>
    /// While arise is set, ariseVal climbs from 0 toward 1 over about one second, and remindLerped
    /// follows it to lift the arrow.
    /// </summary>
    private bool arise;
    private float ariseVal;

    public float DistanceFromObjective { get; private set; }

    public Transform getTargetObjective(){
        return _activeObjectiveTransform;
    }

    public void setTargetObjective(Transform target){
        // Distance and placement are updated here so the arrow is right in this call rather than
        // on the next LateUpdate; target must be non-null, because both calls read its position.
        _activeObjectiveTransform = target;
        CalculateDistanceFromObjective();
        showDirection();
    }

	void Awake(){
        _arrowImage = objectiveArrow.GetComponent<Image>();
        DistanceFromObjective = Mathf.Infinity;
	}

    private void Remind()
    {
        GetComponent<ParticleSystem>().Play();
        arise = true;
        ariseVal = 0;
    }

    protected virtual void LateUpdate()
    {

        // Reset each frame so a cleared target reads as infinitely far away.
        DistanceFromObjective = Mathf.Infinity;
        if (_activeObjectiveTransform)
        {
            CalculateDistanceFromObjective();
            showDirection();
            tryRemind();
        }
        // Once ariseVal reaches 1 it drops straight back to 0, so the lift rises and then eases
        // back down through remindLerped, which moves 10% of the gap each frame.
        if (arise && ariseVal < 1)
            ariseVal += Time.deltaTime;
        else
        {
            arise = false;
            ariseVal = 0;
        }
        remindLerped =  Mathf.Lerp(remindLerped, ariseVal, 0.1f);
    }

    private void CalculateDistanceFromObjective()
    {
        Vector3 vecToObjective = _activeObjectiveTransform.position - transform.position;
        // The height difference is dropped so only horizontal distance counts.
        vecToObjective.y = 0;
        DistanceFromObjective = vecToObjective.magnitude;
    }

    private void tryRemind()
    {
        if (ShouldRemind)
        {
            timeToRemind -= Time.deltaTime;
            if (timeToRemind < 0)
            {
                timeToRemind = remindInterval;
                Remind();
            }
        }
        else
        {
            timeToRemind = remindInterval;
        }
    }

    private void showDirection()
    {
        float posY = 0.5f;
        float distance = DistanceFromObjective;

        if (distance > 0)
        {
            this.transform.rotation = Quaternion.LookRotation(_activeObjectiveTransform.position - transform.position);
            // This replaces the look rotation, keeping only objectiveArrow's world yaw and
            // pitching 90° so the arrow lies flat.
            this.transform.rotation = Quaternion.Euler(90f, objectiveArrow.transform.eulerAngles.y, 0.0f);

            if (distance < 12)
            {
                // This lift applies only within 12 units; for example, at distance 8 it gives
                // sin(π/2)·1.25 = 1.25, so posY is 1.75, and at 12 it adds nothing.
                posY += Mathf.Sin((12f - distance) * Mathf.PI / 8) * 1.25f;
                if (_indicatorTime == 0)
                {
                    // Stamped on entering range so the bob and fade restart from phase zero;
                    // outside range the phase runs from time zero.
                    _indicatorTime = Time.time;
                }
            }
            else
            {
                _indicatorTime = 0;
            }

            float sinValue = Mathf.Sin((Time.time - _indicatorTime) * Mathf.PI);
            // Maps sinValue from −1..1 to an alpha of 0.5..1, so the arrow never fully fades out.
            float alpha = 0.5f + (sinValue + 1.0f) * 0.5f * 0.5f;

            _arrowImage.color = new Color(_targetColor.r, _targetColor.g, _targetColor.b, alpha);

            _addPosY = sinValue * 0.33f;
            // At full reminder strength the bob is replaced by a fixed 1.7 lift.
            _addPosY = Mathf.Lerp(_addPosY, 1.7f, remindLerped);

            posY += _addPosY;
            objectiveArrow.anchoredPosition3D = new Vector3(0, posY, 0);
        }
    }

    public void SetColor(Color color){
        _targetColor = color;
        if(!_arrowImage){
            // Fetches the Image here if Awake has not cached it yet.
            _arrowImage = objectiveArrow.GetComponent<Image>();
        }
        _arrowImage.color = color;
    }
}
