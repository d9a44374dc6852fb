/*
 * Asset holding one colour that several objects can share by reference.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Color Variable", menuName = "Scriptable Object Variables/Color")]
public class ScriptableObjectColorVariable : ScriptableObject
{   
    public Color Value;
}
