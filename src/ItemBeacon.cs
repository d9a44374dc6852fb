/*
 * Shows a timed beacon: a fill image and a line that grows upward. When the time set by init runs
 * out, the beacon spawns a pooled destroy effect and deactivates itself. init must be called
 * before Update runs, since it sets the timer and fetches the LineRenderer.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemBeacon : MonoBehaviour
{
	public Image		fill;
	public float		DestroyEffectScale  = 1.0f;
	public PoolIds  	destroyEffect;

	private float		_time;
	private float		_startStamp;
	private float 		_lineHeight;
	private bool		isPoolCreated;
	LineRenderer		_lineRenderer;
	// Use this for initialization
	void Start () {
		if(!isPoolCreated)
		{
			// The destroy effect's pool is sized to its initial size before it is added.
			PoolSpecs specs = ListConfig<PoolSpecs, PoolIds>.getSpecs(destroyEffect);
			specs.poolSize = specs.initialPoolSize;
			ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(specs);
			isPoolCreated = true;
		}
	}

	void Update ()
	{
		fill.fillAmount = (Time.time - _startStamp) / _time;
		// In the last second the line thins from 0.1 to 0. For example, with 0.5 s left the width
		// is 0.05.
		if(Time.time - _startStamp > _time - 1f)
		{
			float width = (_time - (Time.time - _startStamp)) / 1f *0.1f;
			_lineRenderer.startWidth = _lineRenderer.endWidth = width;
		}
		if (Time.time - _startStamp >= _time && isPoolCreated)
		{
			GameObject newDestroyEffect = ListConfig<PoolSpecs, PoolIds>.getFromPool(destroyEffect);
			newDestroyEffect.transform.position = transform.position;
			newDestroyEffect.transform.localScale = new Vector3(DestroyEffectScale, DestroyEffectScale, DestroyEffectScale);
			gameObject.SetActive(false);
		}

		// The line rises at 25 units per second until it reaches 30, which takes about 1.2 s.
		if(_lineHeight < 30f)
		{
			_lineHeight += Time.deltaTime * 25f;
			_lineRenderer.SetPosition(1, new Vector3(0, _lineHeight, 0));
		}
	}

	public void init(float time)
	{
		_startStamp = Time.time;
		_time = time;
		_lineHeight = 0f;
		_lineRenderer = GetComponentInChildren<LineRenderer>();
		_lineRenderer.startWidth = _lineRenderer.endWidth = 0.1f;
        _lineRenderer.SetPosition(1, new Vector3(0, 0, 0));
	}
}
