/*
 * Makes this CanvasGroup copy ReferenceCanvasGroup's alpha every frame. Its own alpha is reset to
 * zero on enable and disable, so it starts hidden and never shows a stale value.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class SoftEnable : MonoBehaviour {

    public float animTime = 0.2f;
    private CanvasGroup canvasGroup;
    public CanvasGroup ReferenceCanvasGroup;
    // Use this for initialization
    void Awake() {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    void OnEnable() {
        canvasGroup.alpha = 0.0f;

    }
    // Update is called once per frame
    void Update() {
        if (gameObject.activeInHierarchy) {
            canvasGroup.alpha = ReferenceCanvasGroup.alpha;
        }
    }

    void OnDisable() {
        canvasGroup.alpha = 0.0f;
    }
}
