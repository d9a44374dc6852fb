/*
 * Base for timed abilities and pickups. Awake registers a pool for the activation effect once.
 * activate records the start and end times, plays the sound and takes the effect from that pool.
 * Update then drains the duration fill, keeps the effect on this object and calls deactivate once
 * the end time has passed. Subclasses supply deactivate and getSpawnPosition, and can use the
 * owner stored by setOwner.
 */
using UnityEngine;

public abstract class Activatable : MonoBehaviour {
    
    public GameObject durationFillBase = null;
    public UnityEngine.UI.Image durationFill = null;
    public PoolIds activationEffect;
    public SoundIds activatedSound;

    public bool dropFromOrbit;

    private float _startTime = 0.0f;
    private float _endTime = 0.0f;
    protected GameObject _effect = null;
    private bool _isActivated = false;
    private bool isPoolCreated = false;

    protected GameObject _owner = null;
    public abstract void deactivate();
    public abstract Vector3[] getSpawnPosition();
    // Use this for initialization
    protected virtual void Start () {
        if(durationFillBase) {
            durationFillBase.SetActive(false);
        }
    }
	
	// Update is called once per frame
	protected virtual void Update () {
        if(durationFill) {
            // The fill runs from 1 down to 0 over the activation. With start 10, end 15 and time
            // 12 it is 1 - 2/5 = 0.6, and it is clamped at 0 once time passes the end.
            durationFill.fillAmount = Mathf.Clamp(1.0f - ((Time.time - _startTime) / (_endTime - _startTime)), 0.0f, 1.0f);
        }
        if(_effect != null && _effect.activeSelf) {
            _effect.transform.position = this.transform.position;
        }

        // An end time of 0 never expires. The flag is cleared before deactivate is called, so
        // deactivate fires only once per activation.
        if(_endTime > 0 && Time.time > _endTime && _isActivated) {
            _isActivated = false;
            deactivate();
        }

        if(durationFillBase) {
            durationFillBase.SetActive(_isActivated);
        }
	}

    /// <summary>
    /// Sets the Activatable to be at end time
    /// </summary>
    /// <param name="end">End.</param>
    public virtual void activate(float end)
    {
        _isActivated = true;
        _startTime = Time.time;
        _endTime = end;

        if(activatedSound != SoundIds.SOUND_NONE)
        {
            AudioManager.Instance.playSound(activatedSound);
        }

        // The effect is taken only when Awake has created its pool.
        if(activationEffect != PoolIds.POOLED_UNNASSIGNED && isPoolCreated) {
            _effect = ListConfig<PoolSpecs, PoolIds>.getFromPool(activationEffect);
            _effect.transform.position = this.transform.position;
        }
    }

    private void Awake() {
        if(!isPoolCreated && activationEffect != PoolIds.POOLED_UNNASSIGNED) {
            PoolSpecs pSpecs = ListConfig<PoolSpecs, PoolIds>.getSpecs(activationEffect);
            pSpecs.poolSize = pSpecs.initialPoolSize;
            ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(pSpecs);
            isPoolCreated = true;
        }
    }

    void onDestroy() { StopAllCoroutines(); }

    public virtual void setOwner(GameObject owner)
    {
        _owner = owner;
    }
}
