/*
 * Serializable type with no fields, listed per sector as event places.
 */
using UnityEngine;
using UnityEngine.Purchasing.MiniJSON;
using WPM;
using Random = UnityEngine.Random;

[System.Serializable]
public class SpecialEventInfo
{
}
