/*
 * Counts down a bomb from Start, pulsing its width and depth until the delay passes, then shows a
 * prepared explosion and destroys the bomb.
 */
using UnityEngine;

public class BombExplosion : MonoBehaviour
{

    private float _explodeTime;
    public float explodeDelay = 3f;
    private bool _exploded;
    private GameObject _explosion;

    void Start()
    {
        setExplodeDelay(explodeDelay);
        _exploded = false;

        // Parented to the bomb's parent rather than the bomb, so the explosion survives
        // Destroy(gameObject).
        _explosion = Instantiate(Resources.Load("Prefabs/Particles/ScaleableExplosion"), transform.parent) as GameObject;
        _explosion.transform.localPosition = Vector3.zero;
        _explosion.transform.position = transform.position;
        _explosion.SetActive(false);
    }

    void Update()
    {
        if (!_exploded && Time.time > _explodeTime)
        {
            _exploded = true;
            _explosion.SetActive(true);
            AudioManager.Instance.playSound(SoundIds.SOUND_EXPLOSION);
            Destroy(gameObject);
        }

        // Scale on x and z swings between 0.875 and 1.125, completing a full cycle every two
        // thirds of a second.
        float scale = 1f + Mathf.Sin(Mathf.PI * Time.time * 3f) * 0.125f;
        transform.localScale = new Vector3(scale, 1f, scale);
    }

    public void setExplodeDelay(float delay)
    {
        explodeDelay = delay;
        _explodeTime = Time.time + explodeDelay;
    }
}
