/*
 * Enlarges a swarm enemy by a growth factor while it is enabled and attaches a skull sprite scaled
 * down by the same factor. With growth 1.2, a sprite of scale 1 becomes about 0.833, which appears
 * as 1 under its parent. Disabling restores the scale and removes the sprite and this component.
 */
using UnityEngine;

public class SwarmEnemyHandler : MonoBehaviour
{
    GameObject _skullSprite;
    Vector3 _orginalScale;
    float _sizeGrowth = 1.2f;

    void Awake()
    {
        _orginalScale = transform.localScale;
    }

    void OnEnable()
    {
        setSizeGrowth(_sizeGrowth);
        _skullSprite = Instantiate(Resources.Load("Prefabs/LevelPieces/Objectives/SwarmSkullSprite"), transform) as GameObject;
        _skullSprite.transform.localScale = _skullSprite.transform.localScale / _sizeGrowth;
    }

    void OnDisable()
    {
        transform.localScale = _orginalScale;
        Destroy(_skullSprite);
        Destroy(this);
    }

    public void setSizeGrowth(float size)
    {
        _sizeGrowth = size;
        // Scaling always starts from the original, so calls do not compound: 1.2 followed by 1.5
        // gives 1.5 times the original.
        transform.localScale = _orginalScale * _sizeGrowth;
    }

}
