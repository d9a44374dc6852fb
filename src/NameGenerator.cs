/*
 * Builds random player names and loads name lists. PlayerNameGenerator fills its shared word list
 * once, on the first request. It then joins two or three distinct words from it within a length
 * budget and capitalises the first letter. NamesFetcher turns a text asset into a list with one
 * entry per line.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

public static class PlayerNameGenerator
{
    /// <summary>
    /// Shared by every call and filled lazily by GenerateNewPlayerName; CreateNewName only reads a
    /// copy of it.
    /// </summary>
    private static List<string> firstNameSyllables = new List<string>();

    private static void CreateListOfFirstNameSyllables()
    {
        firstNameSyllables.Add("magic");
        firstNameSyllables.Add("lethal");
        firstNameSyllables.Add("marvel");
        firstNameSyllables.Add("king");
        firstNameSyllables.Add("lord");
        firstNameSyllables.Add("sir");
        firstNameSyllables.Add("game");
        firstNameSyllables.Add("star");
        firstNameSyllables.Add("cherry");
        firstNameSyllables.Add("swag");
        firstNameSyllables.Add("annihilator");
        firstNameSyllables.Add("juicy");
        firstNameSyllables.Add("sweet");
        firstNameSyllables.Add("sugar");
        firstNameSyllables.Add("daddy");
        firstNameSyllables.Add("cosmic");
        firstNameSyllables.Add("galactic");
        firstNameSyllables.Add("rider ");
        firstNameSyllables.Add("super");
        firstNameSyllables.Add("hercules");
        firstNameSyllables.Add("bush");
        firstNameSyllables.Add("bunny");
        firstNameSyllables.Add("eagle");
        firstNameSyllables.Add("dragon");
        firstNameSyllables.Add("pie");
        firstNameSyllables.Add("doge");
        firstNameSyllables.Add("jenkins");
        firstNameSyllables.Add("soft");
        firstNameSyllables.Add("twin");
        firstNameSyllables.Add("lady");
        firstNameSyllables.Add("killer");
        firstNameSyllables.Add("almost");
    }

    private static string CreateNewName()
    {
        string result = string.Empty;

        // The integer overload of Random.Range excludes its upper bound, so this is 2 or 3.
        int wordsToUse = Random.Range(2, 4);

        // Candidates are removed from this copy so that no word repeats within one name, while the
        // shared list stays intact.
        List<string> firstNameSyllablesCopy = new List<string>(firstNameSyllables);
        // The budget only shrinks by the length of each picked word. Later picks are filtered to
        // fit it, so the budget never goes below zero and the joined words total at most 12
        // characters.
        int maxWordLength = 12;
        for (int i = 0; i < wordsToUse; i++)
        {
            int randomIndex = Random.Range(0, firstNameSyllablesCopy.Count);
            maxWordLength -= firstNameSyllablesCopy[randomIndex].Length;
            result += firstNameSyllablesCopy[randomIndex];
            firstNameSyllablesCopy.RemoveAt(randomIndex);

            // Drops every word longer than the remaining budget. The j-- re-checks the index that
            // shifted down after RemoveAt. For example, picking "galactic" (8) leaves a budget of
            // 4, so only words such as "star" or "pie" survive.
            for (int j = 0; j < firstNameSyllablesCopy.Count; j++)
            {
                if (firstNameSyllablesCopy[j].Length > maxWordLength)
                {
                    firstNameSyllablesCopy.RemoveAt(j);
                    j--;
                }
            }

            // A long first word can empty the list. "annihilator" (11) leaves a budget of 1 and no
            // word fits, so the name may end up as a single word.
            if (firstNameSyllablesCopy.Count <= 0)
            {
                break;
            }
        }

        // The first pick always happens on a non-empty list, so result has at least one character.
        // Remove(1) keeps just that character for upper-casing.
        return (result.Remove(1).ToUpper() + result.Substring(1));
    }

    public static string GenerateNewPlayerName()
    {
        // Lazy one-time initialisation; later calls reuse the filled list.
        if (firstNameSyllables.Count <= 0)
        {
            CreateListOfFirstNameSyllables();
        }
        return CreateNewName();
    }
}

public class NamesFetcher
{
    #region fields
    private List<string> namesList; 
    #endregion

    public NamesFetcher(TextAsset fileWithNames)
    {
        namesList = new List<string>();

        // A missing TextAsset leaves the list empty instead of failing.
        if (fileWithNames)
        {                         
            string[] splittedNames = fileWithNames.text.Split('\n');

            for (int i = 0; i < splittedNames.Length; i++)
            {                 
                // Splitting on '\n' and trimming '\r' handles both LF and CRLF line endings. Blank
                // lines, such as a trailing newline, still become empty entries.
                namesList.Add(splittedNames[i].Trim('\r'));
            }
        }
    }

    public List<string> getList()
    {
        // Returns the internal list itself, so callers that modify it change this fetcher's data.
        return namesList;
    }
}
