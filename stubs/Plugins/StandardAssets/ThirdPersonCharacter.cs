// Stand-in for Unity Standard Assets' ThirdPersonCharacter, in the game's modified form (Stop,
// setLookTarget, getMovementVector, GetSpeed, GetForwardAmount, an optional fixed step for Move).
// There is no root motion here: Move turns the character and moves its transform directly, and
// sets the animator's "Forward" and "Turn" floats.
using UnityEngine;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    [RequireComponent(typeof(Animator))]
    public class ThirdPersonCharacter : MonoBehaviour
    {
        public float m_MovingTurnSpeed = 360f;
        public float m_StationaryTurnSpeed = 180f;
        public float m_MoveSpeedMultiplier = 1f;
        // Stand-in for the root motion of the run animation, in units per second.
        public float m_RunSpeed = 5f;

        public Animator m_Animator;

        private Vector3 m_Move;
        private float m_ForwardAmount, m_TurnAmount, m_Speed;
        private GameObject m_LookTarget;

        private void Awake()
        {
            m_Animator = GetComponent<Animator>();
            if (!m_Animator) m_Animator = gameObject.AddComponent<Animator>();
        }

        private void Update()
        {
            FaceLookTarget();
        }

        // move: world direction (longer than 1 is cut to 1). With useStep the character moves
        // exactly step units this frame (the caller has applied the frame time), else it runs at
        // m_RunSpeed * m_MoveSpeedMultiplier.
        public void Move(Vector3 move, bool crouch, bool jump, bool useStep = false, float step = 0f)
        {
            if (move.magnitude > 1f) move.Normalize();
            m_Move = move;

            FaceLookTarget();
            Vector3 local = transform.InverseTransformDirection(move);
            m_TurnAmount = Mathf.Atan2(local.x, local.z);
            m_ForwardAmount = local.z;
            if (!m_LookTarget && move.sqrMagnitude > 0f)
            {
                float turnSpeed = Mathf.Lerp(m_StationaryTurnSpeed, m_MovingTurnSpeed, m_ForwardAmount);
                transform.Rotate(0f, m_TurnAmount * turnSpeed * Time.deltaTime, 0f);
            }

            float distance = useStep ? step * move.magnitude : m_RunSpeed * m_MoveSpeedMultiplier * move.magnitude * Time.deltaTime;
            m_Speed = Time.deltaTime > 0f ? distance / Time.deltaTime : 0f;
            if (move.sqrMagnitude > 0f) transform.position += move.normalized * distance;

            m_Animator.SetFloat("Forward", m_ForwardAmount);
            m_Animator.SetFloat("Turn", m_TurnAmount);
        }

        public void Stop()
        {
            m_Move = Vector3.zero;
            m_ForwardAmount = m_TurnAmount = m_Speed = 0f;
            m_Animator.SetFloat("Forward", 0f);
            m_Animator.SetFloat("Turn", 0f);
        }

        // While a target is set the character keeps facing it and moves sideways or backwards.
        public void setLookTarget(GameObject target)
        {
            m_LookTarget = target;
        }

        private void FaceLookTarget()
        {
            if (!m_LookTarget) return;
            Vector3 direction = m_LookTarget.transform.position - transform.position;
            direction.y = 0f;
            if (direction.sqrMagnitude > 0.0001f) transform.rotation = Quaternion.LookRotation(direction);
        }

        public Vector3 getMovementVector() { return m_Move; }

        public float GetSpeed() { return m_Speed; }

        public float GetForwardAmount() { return m_ForwardAmount; }
    }
}
