/*
 * Grows the object's scale by 0.01 on each axis every frame, after updates. reset() restores the
 * scale captured at Start.
 */
using UnityEngine;

public class RollingScaler : MonoBehaviour, IResetable {

    Vector3? _startingScale;

    void Start()
    {
        _startingScale = this.transform.localScale;
    }

    // Update is called once per frame
    private void LateUpdate () {
        var size = 0.01f;
        this.transform.localScale = this.transform.localScale + new Vector3(size, size, size);
	}

    public void reset()
    {
        // There is no value before Start runs.
        if (_startingScale.HasValue)
        {
            this.transform.localScale = _startingScale.Value;
        }
    }


}
