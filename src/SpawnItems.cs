/*
 * Scatters pooled items in a ring around the object once activate has armed it. Items spawn either
 * when the health handler reports death or after a timer, which then deactivates the object; reset
 * disarms it. The item count comes from a skill value when a skill is set, otherwise from the
 * count field.
 */
using UnityEngine;
using System;

public class SpawnItems : MonoBehaviour, IResetable {

	public PoolIds[] spawnIds;
	public int count;
	public bool onDeath;
	[Range(0f, 1f)]
	public float chance;
	public float spawnForce;
	[Tooltip("If > 0 will spawn & deactivate on timer")]
	public float onTimer;

	private HealthHandler _healthHandler;
	private float _startTimeStamp;
	private bool _isActivated;
	private bool isPoolCreated = false;
	public Skill countIncreaseSkill;

	void Start () {
		_healthHandler = GetComponent<HealthHandler> ();
		// When spawning on death, generic death handling is turned off so that this component
		// alone calls kill, and only after spawning.
		if(onDeath && _healthHandler && _healthHandler.useGenericDeath){
			Debug.LogWarning("Disabled useGenericDeath on healthHandler. SpawnItems will take care of destroy!");
			_healthHandler.useGenericDeath = false;
		}
	}

	void Update () {
		if (!_isActivated)
			return;
	
		if (onDeath && _healthHandler && _healthHandler.isDead ()) {
			spawnItems ();
			_healthHandler.kill ();
		} 
		if (onTimer > 0 && Time.time - _startTimeStamp > onTimer) {
			spawnItems ();
			gameObject.SetActive(false);
		}
	}

	public void activate(){
		_startTimeStamp = Time.time;
		_isActivated = true;
	}

	private void spawnItems(){
		int count = getCount ();
		// A single roll against chance decides the whole batch, not each item.
		if (count > 0 && UnityEngine.Random.value <= chance) {
			PoolIds toSpawn = Utils.randomFromArray (spawnIds);
			// The pool is built once per component, on the first spawn.
			if (!isPoolCreated) {
				PoolSpecs toSpawnSpecs = ListConfig<PoolSpecs, PoolIds>.getSpecs (toSpawn);
				toSpawnSpecs.poolSize = toSpawnSpecs.initialPoolSize;
				ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool (toSpawnSpecs);
				isPoolCreated = true;
			}
			float droneAngle = 360/count;
			for (int i = 0; i < count; i++) {
				// Items sit at even angles about the up axis, each direction tilted 45 degrees
				// upward by adding Vector3.up before normalising; with count 4 the angles are 0,
				// 90, 180 and 270.
				Vector3 direction = ((Quaternion.AngleAxis (droneAngle * i, Vector3.up)) * Vector3.forward +Vector3.up ).normalized;
				GameObject toSpawnGameObject = ListConfig<PoolSpecs, PoolIds>.getFromPool (toSpawn);
				toSpawnGameObject.transform.position = transform.position + direction *1.5f;
				if(toSpawnGameObject.GetComponent<Rigidbody> ()){
					toSpawnGameObject.GetComponent<Rigidbody> ().AddForce(direction * spawnForce);
				}
			}
		}
	}

	public void reset () {
		_isActivated = false;
	}

	public int getCount(){
		if (countIncreaseSkill) {
			return Mathf.RoundToInt(GameData.Instance.getSkillValue (countIncreaseSkill.Id, 0, GameData.Instance.getSkills().CountIncreaseUpgrade));
		}
		return count;
	}
}
