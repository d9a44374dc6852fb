/*
 * Lowers a beacon at beaconSpeed until it reaches ground level, then has GhostController spawn the
 * named ghost there. setGhostInfo must supply the name and level before that frame. The first
 * ghost found under that name is linked to the beacon. While the objective is
 * OBJECTIVE_RETURN_TO_BEACON, that ghost is withdrawn once it comes within 0.25 units.
 */
using UnityEngine;
using System.Collections.Generic;

public class GhostBeacon : MonoBehaviour 
{
	public GameObject trail;
	public float beaconSpeed = 25f;
	private bool _spawned;
	private bool _wasBeaconAssigned;
	private GameObject _ghost;
	private string _ghostName;
	private int _ghostLevel;

	private void Awake()
	{
		LevelController.increaseMeshBounds(gameObject, 2.5f);
	}

	private void Start() 
	{
		_spawned = false;
		_wasBeaconAssigned = false;
		_ghost = null;
	}
	
	private void Update() 
	{
		if (transform.position.y > 0) 
		{
			Vector3 position = transform.position;
			position.y -= Time.deltaTime * beaconSpeed;
			transform.position = position;
		}
		// The last step usually overshoots below 0, so y is snapped to exactly 0; _spawned allows
		// a single spawn.
		if (transform.position.y <= 0 && !_spawned) 
		{
			_spawned = true;
			trail.SetActive(false);
			transform.position = new Vector3(transform.position.x, 0, transform.position.z);
			GhostController.Instance.spawnGhost(_ghostName, transform.position, 0, 0, _ghostName, _ghostLevel);
		}
		if (!_wasBeaconAssigned) 
		{
			List<GameObject> ghosts = GhostController.Instance.getSpawnedGhosts(_ghostName);
			if (ghosts.Count > 0) 
			{
				_wasBeaconAssigned = true;
				ghosts[0].GetComponent<GhostMovementHandler>().setBeacon(gameObject);
				_ghost = ghosts[0];
			}
		}
		if (_ghost && MissionController.Instance.getCurrentObjectiveName() == "OBJECTIVE_RETURN_TO_BEACON") 
		{
			if ((_ghost.transform.position - transform.position).sqrMagnitude < .25f * .25f) 
			{
				GhostController.Instance.withdrawGhost(_ghostName, false);
				_ghost = null;
			}
		}
	}

	public void setGhostInfo(string ghostName, int ghostLevel)
	{
		_ghostName = ghostName;
		_ghostLevel = ghostLevel;
	}
}
