/*
 * Cycles the creature's Animation through run, attack and idle clips on a timer. The run and idle
 * clips come from the sibling AIHandler and the attack clip from the AttackHandler. One state
 * number and one time stamp carry the cycle from frame to frame.
 */
using UnityEngine;

public class AnimationRotator : MonoBehaviour {
    private Animation _animation;
    private AttackHandler _attackHandler;
    private AIHandler _aiHandler;
    private float _stamp;
    private int _animState;
    

	void Start () {
        _animation = GetComponent<Animation>();
        _attackHandler = GetComponent<AttackHandler>();
        _aiHandler = GetComponent<AIHandler>();
        // Plays the component's default clip first; the run clip follows only after more than five
        // seconds from this stamp.
        _animation.Play(_animation.clip.name);
        _stamp = Time.time;
        _animState = 0;
    }

	void Update () {
	/* //_state 
	 * 0 -> run
	 * 1 -> attack
	 * 2 -> idle
	 */
        switch (_animState)
        {
            case 0: // run
                if(_aiHandler.run == null)
                {
                    _animState = 1;
                }
                
                // The stamp is set when idle starts, so idle plays for five seconds before run
                // begins again.
                if(Time.time -_stamp > 5)
                {
                    _stamp = Time.time;
                    _animation.Play(_aiHandler.run.name);
                    _animState = 1;
                }
                break;
            case 1: // attack
                if (_attackHandler.attackAnimation == null)
                {
                    _animState = 2;
                }
                
                if (Time.time - _stamp > 3)
                {
                    _stamp = Time.time;
                    _animation.Play(_attackHandler.attackAnimation.name);
                    _animState = 2;
                }
              
                break;
            case 2: // idle
                if(_aiHandler.idle == null)
                {
                    _animState = 0;
                }
                
                // Idle waits for the attack clip to finish rather than for a timer, so its start
                // follows the attack clip's length.
                if(!_animation.isPlaying)
                {
                    _stamp = Time.time;
                    _animation.Play(_aiHandler.idle.name);
                    _animState = 0;
                }
              
                break;
        }
	}
}
