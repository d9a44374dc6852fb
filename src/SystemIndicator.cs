/*
 * Holds an inspector-assigned UI Image used as a system's flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class SystemIndicator : MonoBehaviour
{
    public UnityEngine.UI.Image FlagImage;
}
