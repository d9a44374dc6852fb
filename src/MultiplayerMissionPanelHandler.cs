/*
 * Fakes matchmaking for multiplayer mission levels. The first row shows the local player, and two
 * invented opponents, with pooled names and levels near the player's, are revealed in rows 1 and 2
 * after random delays. MatchMake runs on enable and on each selected-level change. The opponents
 * stay in GeneratedPlayers until the next MatchMake, so SetSessionGhosts can hand them to
 * GameData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerMissionPanelHandler : MonoBehaviour
{
    public GalaxyManager GManager;
    public GameObject PanelRoot;

    public MPMissionPlanelPlayerLineHandler[] PlayerElements;
    public Color MatchmakedMainColor;
    public Color MatchmakedHighLightColor;
    public Color MatchmakedEndColor;
    public Color MatchmakedCorColor;
    public Color MatchmakingMainColor;
    public Color MatchmakingHighLightColor;
    public Color MatchmakingEndColor;
    public Color MatchmakingCorColor;

    public Text SearchStatusText;
    private long TimeStart;
    /// <summary>
    /// Opponents from the last MatchMake; entry k fills PlayerElements[k + 1]. Null after a
    /// non-multiplayer level.
    /// </summary>
    private GeneratedPlayer[] GeneratedPlayers;
    private List<String> ListOfNames;

    /// <summary>
    /// Loads the name pool and adds about ten percent new, non-duplicate generated names; for
    /// example, 25 stored names give 2 more, and fewer than 10 give none.
    /// </summary>
    void GenerateNameTable()
    {
        ListOfNames = GameData.Instance.getPlayerNames();

        int count = (int) (ListOfNames.Count * 0.1f);
        int max = 0;

        while (count > 0)
        {
            max++;

            String Name = PlayerNameGenerator.GenerateNewPlayerName();
            if (!ListOfNames.Contains(Name))
            {
                ListOfNames.Add(Name);
                count--;
            }

            // Caps the loop at 31 attempts so repeated duplicate names cannot keep it running.
            if (max > 30)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Removes the picked entry, so two calls never return the same entry; the pool must not be
    /// empty.
    /// </summary>
    String GetNameFromTable()
    {
        int index = UnityEngine.Random.Range(0, ListOfNames.Count);
        String name = ListOfNames[index];
        ListOfNames.RemoveAt(index);
        return name;
    }

    void MatchMake(int Value)
    {
        int CurrentLevelId = GManager.GetCurrentLevelToPlay();

        if (GameData.Instance.isMultiplayerMission(CurrentLevelId))
        {
            PanelRoot.SetActive(true);
            // Cancels reveals pending from an earlier run so they cannot write stale opponents
            // into the rows.
            StopAllCoroutines();

            SearchStatusText.text = Localizer.Instance.getLocalizedText("SEARCHING_FOR_PLAYERS").ToUpper();

            GenerateNameTable();

            int Level = GameData.Instance.getPlayerLevel();
            // Levels are drawn within ten percent of the player's: level 20 gives Range(18, 22),
            // rounded to 18..22.
            float LevelVariance = Level * 0.1f;

            PlayerElements[0].SetName(GameData.Instance.getPlayerName().ToUpper());
            PlayerElements[0].SetIcon(MPMissionPlanelPlayerLineHandler.EIconType.ICON_LOADED);
            PlayerElements[0].SetColors(MatchmakedMainColor, MatchmakedHighLightColor, MatchmakedCorColor, MatchmakedEndColor);
            PlayerElements[0].SetLevel(Level);

            GeneratedPlayers = new GeneratedPlayer[2];

            GeneratedPlayers[0] = new GeneratedPlayer(
                GetNameFromTable().ToUpper(),
                Mathf.RoundToInt(UnityEngine.Random.Range(Level - LevelVariance, Level + LevelVariance)));

            GeneratedPlayers[1] = new GeneratedPlayer(
                GetNameFromTable().ToUpper(),
                Mathf.RoundToInt(UnityEngine.Random.Range(Level - LevelVariance, Level + LevelVariance)));


            for (int i = 1; i <= 2; i++)
            {
                PlayerElements[i].SetName(Localizer.Instance.getLocalizedText("SEARCHING").ToUpper());
                PlayerElements[i].SetIcon(MPMissionPlanelPlayerLineHandler.EIconType.ICON_LOADING);
                PlayerElements[i].SetColors(MatchmakingMainColor, MatchmakingHighLightColor, MatchmakingCorColor, MatchmakingEndColor);
                // The int overload of Range excludes its max, so row 1 waits 1 or 2 seconds and
                // row 2 waits 2 to 5, never less than row 1.
                StartCoroutine(SwitchToMatchmaked(i, UnityEngine.Random.Range(i, i * 3)));
            }

        }
        else
        {
            // Clearing the opponents makes SetSessionGhosts add nothing here.
            PanelRoot.SetActive(false);
            StopAllCoroutines();
            GeneratedPlayers = null;
        }
    }

    public void OnEnable()
    {
        // Runs once for the current level, then again on each selection change.
        MatchMake(0);
        GManager.OnSelectedLevelChanged += MatchMake;
    }

    public void OnDisable()
    {
        GManager.OnSelectedLevelChanged -= MatchMake;
        StopAllCoroutines();
    }

    /// <summary>
    /// Registers both opponents whether or not their rows have been revealed yet.
    /// </summary>
    public void SetSessionGhosts()
    {
        if (GeneratedPlayers != null)
        {
            for (int i=0; i< 2; i++)
            {
                GameData.Instance.addSessionGhost(GeneratedPlayers[i].Name, GeneratedPlayers[i].Level);
            }
        }
    }

    IEnumerator SwitchToMatchmaked(int PlayerIndex, float Delay)
    {
        yield return new WaitForSeconds(Delay);

        PlayerElements[PlayerIndex].SetName(GeneratedPlayers[PlayerIndex - 1].Name);
        PlayerElements[PlayerIndex].SetIcon(MPMissionPlanelPlayerLineHandler.EIconType.ICON_LOADED);
        PlayerElements[PlayerIndex].SetColors(MatchmakedMainColor, MatchmakedHighLightColor, MatchmakedCorColor, MatchmakedEndColor);
        PlayerElements[PlayerIndex].SetLevel(GeneratedPlayers[PlayerIndex - 1].Level);
        // Row 2 has the longer delay, so its reveal switches the status text.
        if (PlayerIndex == 2)
        {
            SearchStatusText.text = Localizer.Instance.getLocalizedText("PLAYERS_FOUND").ToUpper();
        }
    }

    class GeneratedPlayer
    {
        public String Name;
        public int Level;
        
        public GeneratedPlayer(String aName, int aLevel)
        {
            Name = aName.ToUpper();
            Level = aLevel;
        }
    }

}
