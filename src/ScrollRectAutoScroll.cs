/*
 * Scrolls a ScrollRect downward by scrollSpeed of its normalized range per second, and jumps back
 * to the top whenever it is re-enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectAutoScroll : MonoBehaviour {

    [Tooltip("Fraction of whole rect per second")]
    public float scrollSpeed;

    private ScrollRect _scrollRect;
    // Use this for initialization
    void Start () {
        _scrollRect = GetComponent<ScrollRect>();
    }
	
	// Update is called once per frame
	void Update () {
        // The step is skipped when it would reach 0, e.g. at 0.01 a step of 0.02 leaves the
        // position unchanged.
        if (_scrollRect.verticalNormalizedPosition - scrollSpeed * Time.deltaTime > 0)
        {
            _scrollRect.verticalNormalizedPosition -= scrollSpeed * Time.deltaTime;
        }
	}

    void OnEnable()
    {
        // The first OnEnable runs before Start has cached the ScrollRect, so this check skips it.
        if (_scrollRect)
        {
            _scrollRect.verticalNormalizedPosition = 1;
        }
    }
}
