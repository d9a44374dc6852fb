/*
 * Animates a capsule that falls to the ground, opens its doors, waits, closes and flies back up.
 * Enabling the object restarts the cycle: dropCapsule resets the state flags and raises the
 * capsule, and LateUpdate runs dropAnimation until it lands. When 0.25 s of the fall remain,
 * openCapsule opens the doors and schedules the landing particles and closeCapsule. After
 * stayTime, closeCapsule rotates the doors back and starts leaveAnimation, which deactivates the
 * object at the top.
 */
using System.Collections;
using UnityEngine;

public class HordeCapsuleHandler : MonoBehaviour
{
    public float yOffset;
    public float dropHeight = 20f;
    public float dropTime = 0.9f;
    public float stayTime = 3f;
    public float openDoorAngle = 90f;
    public ParticleSystem landedParticles;
    public GameObject[] doors;
    public string doorsRotationAxisString = "x";

    private bool _isDropping = false;
    private bool _isLeaving = false;
    private bool _isOpen = false;
    private float _leaveStartTime;
    private float _dropStartTime;
    private Animator _animator;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }
    
    void LateUpdate()
    {
        if (_isDropping)
        {
            dropAnimation();
        }
        else if (_isLeaving)
        {
            leaveAnimation();
        }
    }

    void OnEnable()
    {
        dropCapsule();
    }
    
    void dropAnimation()
    {
        if (Time.time < _dropStartTime)
        {
            return;
        }

        float elapsedTime = Time.time - _dropStartTime;
        float progress = Mathf.Min( elapsedTime / dropTime, 1f );
        Vector3 currentPosition = transform.position;

        // Cubic ease-in fall: with dropTime 0.9 and 0.45 s elapsed, progress is 0.5 and the height
        // is yOffset + 20 × 0.875 = yOffset + 17.5.
        currentPosition.y = yOffset + dropHeight * (1 - progress * progress * progress);
        transform.position = currentPosition;

        // With dropTime 0.9 this opens at 0.65 s elapsed; _isOpen stops repeat calls, and a
        // dropTime of 0.25 or less opens on the first frame.
        if (dropTime - elapsedTime <= 0.25f && !_isOpen)
        {
            openCapsule();
        }
        if (progress >= 1)
        {
            _isDropping = false;
        }
    }

    void leaveAnimation()
    {
        if (Time.time < _leaveStartTime)
        {
            return;
        }

        // The rise reuses dropTime and mirrors the fall curve, starting slowly and ending fast.
        float progress = Mathf.Min( (Time.time - _leaveStartTime) / dropTime, 1f );
        Vector3 currentPosition = transform.position;

        currentPosition.y = yOffset + dropHeight * (progress * progress * progress);
        transform.position = currentPosition;
        if (progress >= 1)
        {
            _isLeaving = false;
            gameObject.SetActive(false);
        }
    }

    void openCapsule()
    {
        _isOpen = true;

        if (_animator)
        {
            _animator.SetBool("Close", false);
            _animator.SetBool("isOpen", true);
        }

        for (int i = 0; i < doors.Length; ++i)
        {
            // The axis name is used as the iTween hash key, and closeCapsule adds the negative
            // angle so the doors return to where they started.
            iTween.RotateAdd(doors[i], iTween.Hash("time", 1f,
                "easetype", iTween.EaseType.easeOutBounce,
                doorsRotationAxisString, openDoorAngle,
                "delay", 0f));
        }
        StartCoroutine(showLandedParticles());
        StartCoroutine(closeCapsule());
    }

    IEnumerator showLandedParticles()
    {
        // Real-time waits ignore Time.timeScale, unlike the Time.time-driven drop and leave
        // motion.
        yield return new WaitForSecondsRealtime(0.15f);
        landedParticles.gameObject.SetActive(true);
    }

    IEnumerator closeCapsule()
    {
        yield return new WaitForSecondsRealtime(stayTime);

        if (_animator)
        {
            _animator.SetBool("Close", true);
            _animator.SetBool("isOpen", false);
        }

        for (int i = 0; i < doors.Length; ++i)
        {
            iTween.RotateAdd(doors[i], iTween.Hash("time", 1f,
                    "easetype", iTween.EaseType.linear,
                    doorsRotationAxisString, -openDoorAngle,
                    "delay", 0f));
        }

        // The rise begins 0.75 s after closing starts, while the one-second door tween is still
        // running.
        _leaveStartTime = Time.time + 0.75f;
        _isLeaving = true;
    }

    void dropCapsule()
    {
        Vector3 currentPosition = transform.position;
        // Sets an absolute height of dropHeight; the first dropAnimation frame then moves the
        // capsule to yOffset + dropHeight.
        transform.position = new Vector3(currentPosition.x, dropHeight, currentPosition.z);
        if (_animator)
        {
            _animator.SetBool("Close", true);
            _animator.SetBool("isOpen", false);
        }
        landedParticles.gameObject.SetActive(false);
        _dropStartTime = Time.time;
        _isDropping = true;
        _isLeaving = false;
        _isOpen = false;
    }
}
