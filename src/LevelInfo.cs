using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-level registry of scene objects with their handler components cached, so queries avoid
/// repeated GetComponent calls. Only the first instance survives and persists across scene loads.
/// </summary>
public class LevelInfo : MonoBehaviour {
    // STATICS ///////////////////////////////////////////////////
    private static GameObject instance = null;

    // STATIC PROPERTIES /////////////////////////////////////////
    public static LevelInfo Instance {
        get {
            // Stores the GameObject rather than the component, so every access pays a GetComponent
            // lookup; returns null before Start has run on the first instance.
            if (instance) {
                return instance.GetComponent<LevelInfo>();
            }
            else {
                return null;
            }
        }
    }

    private List<ObjectInfo> _objs;
    private int _defaultMask;

	// Use this for initialization
	void Start () {

        // Check if the instance already exists
        if (!instance) {
            instance = this.gameObject;
            // Initialize everything
            _objs = new List<ObjectInfo>();
            // Raycasts use every layer except these two, so line-of-sight checks see through
            // invisible colliders and objects set to ignore raycasts.
            _defaultMask = 1 << LayerMask.NameToLayer("Ignore Raycast") | 1<< LayerMask.NameToLayer("InvisibleCollider");
            _defaultMask = ~_defaultMask;

            //sets this to not be destroyed when reloading scene
            UnityEngine.Object.DontDestroyOnLoad(gameObject);
        }
        else {
            // Destroy if it already exists
            Destroy(gameObject);
        }

	}


    void OnEnable() {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }
    void OnDisable() {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }


    /// <summary>
    /// Entries from the previous scene point at destroyed objects, so the list is emptied on every
    /// load, additive loads included.
    /// </summary>
    private void OnLevelFinishedLoading(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode) {
        if (_objs != null) {
            _objs.Clear();
        }
    }


    public void cleanup() {
        for (int i = 0; i < _objs.Count; i++) {
            if (_objs[i].obj) {
                _objs[i].obj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Check to see if some heroes(invader type units) are engaged on the player or near the player.  Ranged units do not count toward the check with this method.
    /// Use this method to see if currently in combat carefully.  Resource links need to be accurate during the general usage of any level. That is to say that during general combat
    /// a certain link should not be connected due to combat being engaged.  Also some other action performed in game could be deemed blocked if combat is engaged.  Think of this as an
    /// "Am I currently in the fight?" so the level editor will not need to script the level to send players off on a scavenger hunt or to create a fetch quest for Resource links.  If 
    /// there are going to be missions where combat should be engaged and look like it is, but the link needs connection continue using Exploration resources.
    /// </summary>
    public bool isInCombat () {
        // Hostile attackers only count when they already have a target and are within 12 units of
        // the player, whatever they are targeting.
        for( int i = 0; i < _objs.Count; ++i ) {
            if(	_objs[i].attackHandler != null &&
                _objs[i].healthHandler != null &&
                _objs[i].healthHandler.type == HealthType.TYPE_HOSTILE &&
                _objs[i].attackHandler.getTarget () != null &&
                (Vector3.Distance (_objs[i].obj.transform.position, LevelController.Instance.player.transform.position)) < 12.0f ) {
                	return true;
            }

            // Goblins count within 10 units even without a target, but dead ones are excluded here
            // while the attacker check above does not test for death.
            if( isGoblinAndIsInCombat(i) ) {
                return true;
            }
        }
        return false;
    }

    //this is done separately because the goblins are meant to be too annoying when engaged during building/encounter
    private bool isGoblinAndIsInCombat ( int i ){
        return ( _objs[i].healthHandler != null &&
                _objs[i].aiHandler != null &&
                !_objs[i].healthHandler.isDead() &&
                _objs[i].healthHandler.type == HealthType.TYPE_HOSTILE &&
                _objs[i].aiHandler.enemyId == EnemyIds.ENEMY_GOBLIN &&
                (Vector3.Distance (_objs[i].obj.transform.position, LevelController.Instance.player.transform.position)) < 10.0f);
    }

    /// <summary>
    /// Returns the count of enemies that are currently active in the scene.
    /// </summary>
    public int getEnemyCount ( bool largeEnemies ) {
        int count = 0;
        for( int i = 0; i < _objs.Count; ++i ) {
            // Inactive objects are skipped so pooled enemies that are parked do not inflate the
            // count.
            if (_objs[i].obj.activeSelf){
                if( _objs[i].aiHandler ) {
                    if( _objs[i].aiHandler.enemyId != EnemyIds.ENEMY_NONE ) {

                        //only count enemies that match size group
                        EnemyType type = ListConfig<EnemySpecs, EnemyIds>.getSpecs(_objs[i].aiHandler.enemyId).type;
                        // Tanks and elites form the large group and infantry the small one; any
                        // other enemy type is never counted.
                        if (largeEnemies && (type == EnemyType.ENEMY_TYPE_TANK || type == EnemyType.ENEMY_TYPE_ELITE)) {
                            count++;
                        } else if (!largeEnemies && type == EnemyType.ENEMY_TYPE_INFANTRY) {
                            count++;
                        }

                    }
                }
            }
        }
        return count;
    }

	// Register a bunch of data for this object and add them to our list
	public void register(GameObject obj) {
		// Registering an object twice keeps a single entry and only refreshes its radius.
		int index = indexOfObject (obj);
		if (index == -1) {
			// Construct the lookup struct
			ObjectInfo newObjInfo = new ObjectInfo ();

			newObjInfo.obj = obj;
			newObjInfo.healthHandler = obj.GetComponent<HealthHandler>();
			newObjInfo.statusEffectHandler = obj.GetComponent<StatusEffectHandler>();
            newObjInfo.objectiveHandler = obj.GetComponent<IObjectiveHandler>();
            newObjInfo.attackTarget = obj.GetComponent<AttackTarget>();
            newObjInfo.attackHandler = obj.GetComponent<AttackHandler>();
            newObjInfo.aiHandler = obj.GetComponent<AIHandler>();

            // The x extent of the world-space bounds serves as the radius, so a box 4 units wide
            // gives 2; objects without a collider are treated as points.
            newObjInfo.colliderRadius = 0;
            Collider col = obj.GetComponent<Collider>();
            if (col) {
                newObjInfo.colliderRadius = col.bounds.extents.x;
            }

            _objs.Add(newObjInfo);
		} else {
            // ObjectInfo is copied out, edited and written back as a whole, the pattern a struct
            // element needs. An object without a Collider is treated as a point.
            Collider col = _objs[index].obj.GetComponent<Collider>();
            ObjectInfo oldObjInfo = _objs[index];
            oldObjInfo.colliderRadius = col ? col.bounds.extents.x : 0;
            _objs[index] = oldObjInfo;
		}
	}

    // Remove an object from our internal list
	public void remove(GameObject obj) {
		int index = indexOfObject (obj);
		if (index != -1) {
			_objs.RemoveAt (index);
		}
	}

	// Given an object, return it's index
	public int indexOfObject(GameObject obj) {
		for (int i = 0; i < _objs.Count; i++) {
			if (_objs[i].obj == obj) {
				return i;
			}
		}
		return -1;
	}

    // Given a position and a radius, return a list of all objects within that radius
    public List<ObjectInfo> getObjectsInArea(Vector3 position, float radius) {
        List<ObjectInfo> objsInArea = new List<ObjectInfo>();
        foreach(ObjectInfo oi in _objs) {
            // We could be returning some pooled objects.  Keep that in mind and ignore dead objects with .activeSelf returning false
            if (!oi.obj.activeSelf) {
                continue;
            }

            // Check if object is in radius
            // We don't have to worry about it insulting the square root of a negative value
            if ((oi.obj.transform.position - position).sqrMagnitude < (radius + oi.colliderRadius) * (radius + oi.colliderRadius)) {
                objsInArea.Add(oi);
            }
        }

        return objsInArea;
    }

    // Given a starting Transform, the maximum angle, and the max distance, return a List of all ObjectsInfo pieces that are 
    // within that cone and that have a healthHandler
    public List<ObjectInfo> GetObjectsInConeWithHealthHandler(Transform startTransform, float maxAngle, float maxDistance) {
        List<ObjectInfo> objsInCone = new List<ObjectInfo>();
        for (int i = 0; i < _objs.Count; i++) {
            // We could be returning some pooled objects.  Keep that in mind and ignore dead objects with .activeSelf returning false
            if (!_objs[i].obj.activeSelf || !_objs[i].healthHandler) {
                continue;
            }

            // Getting angle between target position and forward vector
            Vector2 dir = new Vector2(_objs[i].obj.transform.position.x - startTransform.position.x, _objs[i].obj.transform.position.z - startTransform.position.z);
            // Vector2.Angle is unsigned, so maxAngle is a half-angle: 45 gives a 90 degree cone.
            float angle = Vector2.Angle(dir, new Vector2(startTransform.forward.x, startTransform.forward.z));

            // Check if its in the desired angle
            if (angle <= maxAngle) {
                // Check if it's in the desired distance
                float dist = (_objs[i].obj.transform.position - startTransform.position).sqrMagnitude;
                if (dist <= (maxDistance + _objs[i].colliderRadius) * (maxDistance + _objs[i].colliderRadius)) {
                    objsInCone.Add(_objs[i]);
                }
            }

        }
        return objsInCone;
    }

    public GameObject findClosestPriorityAdjusted(Vector3 position, HealthType type) {
        return findClosestPriorityAdjusted(position, false, type, float.MaxValue);
    }

    //find closest unit with some bias based on prirority, find closest tower and nearest tank etc.
    public GameObject findClosestPriorityAdjusted(Vector3 position, bool requireLoS, HealthType type, float maxRange) {
        GameObject closest = null;
        float minDist = float.MaxValue;
        // Holds the best score so far, where score is priority minus surface distance; a target
        // with priority 10 at distance 4 scores 6.
        float minDistAdjusted = float.MinValue;
        for (int i = 0; i < _objs.Count; i++) {
            // We could be returning some pooled objects.  Keep that in mind and ignore dead objects with .activeSelf returning false
            if (!_objs[i].obj.activeSelf || (_objs[i].objectiveHandler != null && !_objs[i].objectiveHandler.IsTargetedByEnemies())) {
                continue;
            }

            if (_objs[i].healthHandler != null && _objs[i].healthHandler.type == type && !_objs[i].healthHandler.isDead()) {
                // Calculate the distance from the point to the object
                // Bias the calculated distance with the attack target priority
                float priority = _objs[i].attackTarget == null ? 0 : _objs[i].attackTarget.defaultPriority;
                float dist = Vector3.Distance(_objs[i].obj.transform.position, position) - _objs[i].colliderRadius;
                priority -= dist;

                // A lower score can never win, so it is rejected before the costlier raycast.
                if (priority < minDistAdjusted) {
                    continue;
                }

                // Check distance and minDistAdjusted
                if (dist < maxRange && (dist < minDist || priority > minDistAdjusted)) {

                    if (requireLoS) {
                        RaycastHit hit;
                        Vector3 targetPos = _objs[i].obj.transform.position;
                        Collider col = _objs[i].obj.GetComponent<Collider>();
                        if (col) {
                            // Aiming at the bounds centre keeps the ray from grazing past a pivot
                            // that sits at the object's feet or edge.
                            targetPos = col.bounds.center;
                        }
                        Ray ray = new Ray(position, targetPos - position);
                        if (Physics.Raycast(ray, out hit, maxRange, _defaultMask)) {
                            GameObject go = hit.collider.gameObject;
                            // The first hit must be the target itself; anything in between, or no
                            // hit within maxRange, blocks line of sight.
                            if (go != _objs[i].obj) {
                                continue;
                            }
                        } else {
                            continue;
                        }
                    }

                    minDist = dist;
                    minDistAdjusted = priority;
                    closest = _objs[i].obj;
                }
            }
        }
        return closest;
    }
}
