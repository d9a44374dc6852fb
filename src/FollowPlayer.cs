using UnityEngine;

public class FollowPlayer : MonoBehaviour {

    public float height;
    private GameObject _player;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    // Retries the lookup every frame until LevelController has a player, and it moves only
	    // after that.
	    if(_player == null)
        {
            _player = LevelController.Instance.player;
        }
        else
        {
            this.transform.position = _player.transform.position + Vector3.up * height;
        }
	}
}
