/*
 * Watches a spawned enemy's distance to the object named Player. Beyond maxDistanceToPlayer the
 * enemy is killed through its AIHandler, or simply deactivated if it has none. When movementHack
 * is on, speed triples beyond 20 units. On disable the starting speed is restored and the
 * component removes itself.
 */
using UnityEngine;

public class SpawnedEnemyHandler : MonoBehaviour
{
    bool movementHack = false;  // This scripts makes the enemies move faster when they are far away from the player

    GameObject _player;
    MovementHandler _movementHandler;
    float _baseMovementSpeed;
    float maxDistanceToPlayer = 27.5f;

    void Start()
    { 
        _movementHandler = GetComponent<MovementHandler>();
        if(_movementHandler)
        {
            _baseMovementSpeed = _movementHandler.speed;
        }
    }

    void OnDisable()
    {
        if(_movementHandler)
        {
            _movementHandler.speed = _baseMovementSpeed;
        }
        // Only this component is destroyed, not the enemy. Speed is restored first so the
        // MovementHandler keeps its base value once the component is gone.
        Destroy(this);
    }

    void Update()
    {
        if(_player == null)
        {
            // Looks the player up by name each frame until one is found.
            _player = GameObject.Find("Player");
        }

        if(_player)
        {
            // Squared distances avoid a square root. The removal limit becomes 27.5 × 27.5 =
            // 756.25.
            float sqrDistance = Vector3.SqrMagnitude(transform.position - _player.transform.position);

            // Spawned enemies speed logic
            if(movementHack && _movementHandler)
            {
                if(sqrDistance > 400) // 20 * 20
                {
                    _movementHandler.speed = _baseMovementSpeed * 3.0f;
                }
                else
                {
                    _movementHandler.speed = _baseMovementSpeed;
                }
            }

            // Distance logic
            if(sqrDistance > maxDistanceToPlayer * maxDistanceToPlayer)
            {
                AIHandler aiHandler = gameObject.GetComponent<AIHandler>();
                if (aiHandler)
                {
                    aiHandler.kill(false, false);
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
