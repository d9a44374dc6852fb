/*
 * Once DestroyDelay seconds have passed, moves every child under TargetParent. On a later frame,
 * with no children left, it destroys this object.
 */
using UnityEngine;

public class TimedDestroy : MonoBehaviour
{
    public float DestroyDelay;

    public GameObject TargetParent;

    private float initializedTimestamp;

    protected virtual void Start()
    {
        initializedTimestamp = Time.time;
    }

    protected virtual void Update()
    {
        if (Time.time > initializedTimestamp + DestroyDelay)
        {
            if (base.transform.childCount == 0)
            {
                UnityEngine.Object.Destroy(base.gameObject);
                return;
            }

            // Iterates from the last child because reparenting removes it. Passing false keeps the
            // local transform values instead of the world ones.
            for (int num = base.transform.childCount - 1; num >= 0; num--)
            {
                Transform child = base.transform.GetChild(num);
                child.SetParent(TargetParent.transform, false);
            }
        }
    }
}
