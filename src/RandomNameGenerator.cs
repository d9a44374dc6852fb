/*
 * A config asset that forms a name by joining one random syllable from each of three lists, in
 * prefix, middle and postfix order. Any empty list is skipped, and if all three are empty the
 * result is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "RandomNames", menuName = "Config/RandomNameGenerator")]
public class RandomNameGenerator : ScriptableObject
{
    [Tooltip("Syllables which will create beginning of the celestial names")]
    public List<string> PrefixSyllables = new List<string>
    {
        "Ra",
        "De",
        "Sun",
        "Yak"
    };

    [Tooltip("Syllables, which will create middle part of the celestial names")]
    public List<string> MidSyllables = new List<string>
    {
        "mem",
        "ori",
        "mon",
        "kas"
    };

    [Tooltip("Syllables, which will create ending of the celestial names")]
    public List<string> PostfixSyllables = new List<string>
    {
        "yun",
        "yin",
        "ok'h",
        "aar"
    };

    public string GetRandomName()
    {
        string text = string.Empty;
        if (PrefixSyllables.Count > 0)
        {
            // Each pick is drawn through GalaxyManager.Random.RandomEntry, not UnityEngine.Random.
            // With the default lists, picking Ra, ori and yun gives Raoriyun.
            text += GalaxyManager.Random.RandomEntry(PrefixSyllables);
        }

        if (MidSyllables.Count > 0)
        {
            text += GalaxyManager.Random.RandomEntry(MidSyllables);
        }

        if (PostfixSyllables.Count > 0)
        {
            text += GalaxyManager.Random.RandomEntry(PostfixSyllables);
        }

        return text;
    }
}
