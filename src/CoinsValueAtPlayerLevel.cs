/*
 * Serializable pairing of a player level with small, medium and large coin frequencies.
 */
using UnityEngine;

[System.Serializable]
public class CoinsValueAtPlayerLevel
{
    public int PlayerLevel;
    public float SmallCoinFrequency;
    public float MediumCoinFrequency;
    public float LargeCoinFrequency;

    public CoinsValueAtPlayerLevel()
    {

    }
    
}
