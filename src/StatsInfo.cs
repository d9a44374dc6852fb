/*
 * A serializable inspector group: an angle, an info object, a RectTransform and a start width.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class StatsInfo
{
    public float angle;
    public GameObject info;
    public RectTransform trans;
    public float startWidth;
}
