/*
 * Holds an enemy type value set in the inspector.
 */
using UnityEngine;

public class BossTypeHint : MonoBehaviour {

    public EnemyIds EnemyType;

}
