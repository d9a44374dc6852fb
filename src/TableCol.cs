/*
 * A serializable inspector pair: a total text and a total image object.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class TableCol
{
    public Text totalText;
    public GameObject totalImage;
}
