/*
 * Component that tags a scene object with a SpawnType value.
 */
using UnityEngine;


public class SpawnPosition : MonoBehaviour {

    public SpawnType type;

}
