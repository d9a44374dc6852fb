/*
 * Drives a jagged lightning beam drawn by a line renderer. A root beam follows its owner's bullet
 * spawn point and sphere-casts forward every 0.1 s. It damages any non-friendly target it hits and
 * may fork pooled child beams to nearby targets. The children run the same logic and switch off
 * when their parent is inactive. Forking needs setBeamParams first, which sets its limits, fills
 * the pools and reserves the child beams.
 */
using UnityEngine;
using System.Collections.Generic;

public class TeslaBeamHandler : MonoBehaviour {
	public float maxLength = 40f;
	public float width = 1f;
	public ParticleSystem endParticle;
	public GameObject parentBeam;
	public const float checkHitInterval = 0.1f;
	private float _checkHitTime;
	private float _forkRadius = 5f;
	private float _damage = 1f;
	private int _maxForkTargets;
	/// <summary>
	/// Counts the children used in the latest check; each frame, entries of _chainBeam at or beyond
	/// this count are switched off.
	/// </summary>
	private int _forkedTargets;

	private LineRenderer _lineRenderer;
	private GameObject[] _chainBeam;
	private float _length;
	
	private PoolIds electicity_effect = PoolIds.POOLED_ELECTRICITY_EFFECT;
	private PoolIds tesla_effect = PoolIds.POOLED_TESLA_BEAM;
	private bool isPoolCreated = false;
	private float range;
	float _electricityEffectTime;
	private Transform _playerBulletSpawn;
	private GameObject _player;
	
	void Awake(){
		_lineRenderer = GetComponent<LineRenderer> ();
		_lineRenderer.material = new Material (Shader.Find ("Particles/Additive"));
		WeaponSpecs weaponSpecs = ListConfig<WeaponSpecs ,WeaponIds>.getSpecs(WeaponIds.WEAPON_PLAYER_TESLA_GUN);
		PioneerSkills pioneerSkills = GameData.Instance.getSkills();
		// Range is the tesla gun's upgrade value for the player's weapon-range skill, and it also
		// sets the starting length.
		range = weaponSpecs.getUpgradeValue(pioneerSkills.WeaponRange, 0);
		_length = range;
		endParticle = GetComponentInChildren<ParticleSystem> ();
	}

	void OnDisabled () {
		for(int i = 0; i < _chainBeam.Length; i++){
			_chainBeam[i].SetActive(false);
		}
	}
	
	void Update () {
		if(parentBeam!=null && !parentBeam.activeInHierarchy){
			gameObject.SetActive(false);
			return;
		}
		BulletHandler bullet = transform.parent.GetComponent<BulletHandler>();
		// A root beam needs a parent; it adopts the owner of the bullet it is parented to and
		// re-reads it whenever that owner changes.
		if(parentBeam == null && bullet && _player != bullet.getOwner()){
			setPlayer(bullet.getOwner());
		}
		
		if(parentBeam == null) {
			if(_playerBulletSpawn == null){
				return;
			}
			transform.position = _playerBulletSpawn.position;
		}
		transform.forward = new Vector3 (transform.forward.x, 0f, transform.forward.z);
		if (Time.time >= _checkHitTime) {
			_checkHitTime = Time.time + checkHitInterval;
			_length = range;
			RaycastHit hit;
			if (Physics.SphereCast (transform.position - transform.forward +Vector3.up *0.33f, 0.5f, transform.forward, out hit, range)){
				HealthHandler healthHandler = hit.transform.gameObject.GetComponent<HealthHandler>();
				if(healthHandler!=null && healthHandler.type!=HealthType.TYPE_FRIENDLY){
					hit = hitEnemy (hit, healthHandler);
				}else{
					// Hitting a friendly or non-damageable object stops the beam just past that
					// object's centre, never beyond range, and drops all forks.
					_length = (hit.transform.position - transform.position).magnitude + 0.5f;
					_length = Mathf.Min(_length, range);
					_forkedTargets = 0;
				}
			}
		}
		if (_chainBeam != null) {
			for(int i = _forkedTargets; i < _chainBeam.Length; i++){
				_chainBeam[i].SetActive(false);
			}
		}
		if (Time.timeScale > 0) {
			updateLightingEffect ();
		}
	}

	/// <summary>
	/// Applies damage and a throttled visual effect, then picks up to _maxForkTargets random
	/// targets near the hit; each pick is removed from the candidate list, so no target repeats.
	/// </summary>
	private RaycastHit hitEnemy(RaycastHit hit, HealthHandler healthHandler){
		healthHandler.getHit (transform.forward * 500, _damage, DamageType.TYPE_ELECTRIC, _player, false);
		spawnElectricityEffect (hit.transform.position);
		if(_maxForkTargets > 0){
			_forkedTargets = 0;
			List<ObjectInfo> objectsInArea = LevelInfo.Instance.getObjectsInArea(hit.transform.position , _forkRadius);
			for (int i = 0; i < _maxForkTargets && objectsInArea.Count>0; i++) {
				int random = Random.Range(0 , objectsInArea.Count);
				if(objectsInArea[random].healthHandler.type != HealthType.TYPE_FRIENDLY && objectsInArea[random].obj !=hit.transform.gameObject ){
					Vector3 targetVector = objectsInArea[random].obj.transform.position - hit.transform.position;
					float angle = Vector3.Angle(targetVector.normalized, transform.forward)*Mathf.Sign(Vector3.Cross(targetVector, transform.forward).y);
					// Only targets within 85 degrees of the beam's direction, as seen from the hit
					// point, get a fork.
					if(Mathf.Abs(angle) < 85){
						spawnForkedBeam(hit.collider.bounds.center, objectsInArea[random].obj);
					}else {
						// A rejected pick does not use up a fork slot, and the loop still ends
						// because the candidate list shrinks on every pass.
						i--;
					}
				}else{
					i--;
				}
				objectsInArea.RemoveAt(random);
			}
			for(int i = 0 ; i < _forkedTargets ; i ++){
				// Children share the damage equally, e.g. damage 1 over 4 forks gives 0.25 each,
				// and they get no fork radius or targets, so they never fork further.
				_chainBeam[i].GetComponent<TeslaBeamHandler>().setBeamParams(_damage / _forkedTargets , 0, 0);
			}
				_length = (_forkedTargets > 0 || parentBeam == null)? (hit.transform.position - transform.position).magnitude + 0.5f : range;
			_length = Mathf.Min(_length, range);
		}
		return hit;
	}

	private void updateLightingEffect(){
		// Gives one line point per world unit of length, rounded; e.g. a length of 12.4 gives 12
		// points at local z 0 to 11.
		int steps = Mathf.RoundToInt (_length);
		Vector3[] points = new Vector3[steps];
		float index = Time.time * 10;
		_lineRenderer.numPositions = steps;
		points [0] = new Vector3 (0, 0, 0);
		for (int i = 1; i < steps; i++) {
			// Points wobble sideways and upward by a time-shifted wave plus random noise,
			// recomputed every frame.
			float x = ((1.5f * Mathf.Cos (i*3 + index) + Random.Range(-2.75f,2.75f)))*0.06988667f;
			float y = ((1f + 1.5f*Mathf.Sin(i*2 + index) + Random.Range(-0.95f, 0.95f)))*0.06988667f;
			points [i] = new Vector3(x, y , i);
		}
		float width = (0.12f + Mathf.Sin(index)*(0.3f/40f));
		width *= this.width;
		_lineRenderer.startWidth = width;
		_lineRenderer.endWidth = width*0.75f;
		_lineRenderer.SetPositions (points);
		if(endParticle && points.Length > 1){
			endParticle.transform.localPosition = points[points.Length-2]; 
		}

	}

	private void spawnForkedBeam(Vector3 origin , GameObject target){
		// _forkedTargets stays below _chainBeam's length because the caller's loop is bounded by
		// _maxForkTargets, which setBeamParams used to size the array.
		TeslaBeamHandler tempBeam = _chainBeam [_forkedTargets].GetComponent<TeslaBeamHandler> ();
		tempBeam.setPlayer(_player);
		tempBeam.width = 0.75f;
		tempBeam.maxLength = (target.transform.position - origin).magnitude;
		tempBeam.range = (target.transform.position - origin).magnitude;
		// Setting parentBeam makes the child skip owner tracking and switch off whenever this beam
		// is inactive.
		tempBeam.parentBeam = gameObject;
		_chainBeam [_forkedTargets].transform.position = origin;
		_chainBeam [_forkedTargets].transform.LookAt (target.transform);
		_chainBeam[_forkedTargets].SetActive(true);
		_forkedTargets++;
	}

	private void spawnElectricityEffect(Vector3 origin){
		// Effects spawn at most once per 0.55 to 0.8 seconds, with the gap rerolled each time.
		if(Time.time > _electricityEffectTime){
			_electricityEffectTime = Time.time + Random.Range (0.55f, 0.8f);
			GameObject electicityEffect = ListConfig<PoolSpecs, PoolIds>.getFromPool (electicity_effect);
			electicityEffect.transform.position = origin;
			electicityEffect.SetActive (true);
		}
	}

	public void setBeamParams(float damage, float forkRadius, int maxTargets){
		_damage = damage;
		_forkRadius = forkRadius;
		_maxForkTargets = maxTargets;
		if (!isPoolCreated) {
			PoolSpecs electricityEffect = ListConfig<PoolSpecs, PoolIds>.getSpecs (electicity_effect);
			electricityEffect.poolSize = electricityEffect.initialPoolSize;
			ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool (electricityEffect);
			PoolSpecs teslaEffect = ListConfig<PoolSpecs, PoolIds>.getSpecs (tesla_effect);
			teslaEffect.poolSize = teslaEffect.initialPoolSize;
			ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool (teslaEffect);
			isPoolCreated = true;
		}
		// The child array is rebuilt only when it is missing or too small; old children are
		// switched off first, and an existing larger array is kept as is.
		if (_chainBeam == null || _chainBeam.Length < _maxForkTargets) {
			for(int i = 0 ;_chainBeam!=null && i < _chainBeam.Length; i++){
				_chainBeam[i].SetActive(false);
			}
			_chainBeam = new GameObject[_maxForkTargets];
	
			for(int i = 0 ;i < _maxForkTargets; i++){
				_chainBeam[i] = ListConfig<PoolSpecs, PoolIds>.getFromPool (tesla_effect);
			}
		}
	}
	private void setPlayer(GameObject player){
		_player = player;
		_playerBulletSpawn = _player.GetComponent<ShootingHandler> ().bulletSpawn;
	}
}
