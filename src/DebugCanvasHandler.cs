/*
 * Debug controls that reset progress, unlock levels and items, grant coins or XP, and force a
 * level end or mission completion.
 */
using UnityEngine;

public class DebugCanvasHandler : MonoBehaviour {
	public PauseScreenHandler pauseScreen;
	void Start () {

	}

	public void resetProgress ()
	{
		GameData.Instance.resetPlayerProgress ();
		TransitionManager.Instance.transitionTo ("MainMenu");
	}

	public void unlockLevels (int levels)
	{
		// Moves the completed-level count past the current highest, e.g. highest 4 with levels 2
		// sets 4 + 2 + 1 = 7.
		GameData.Instance.setCompletedLevels (GameData.Instance.getHighestCompletedLevel () + levels + 1);
		TransitionManager.Instance.transitionTo ("MainMenu");
	}

	public void unlockItems ()
	{
		for (int i = 0; i < ListConfig<SkillSpecs, SkillIds>.getSpecsList ().Length; i++) {
			SkillSpecs current = ListConfig<SkillSpecs, SkillIds>.getSpecsList () [i];
			// Every skill except PLAYER_SKILL_NONE gets a token, while PLAYER_SKILL_NONE gets one
			// only when none is held.
			if (GameData.Instance.getTokenCount (current.name) == 0 || current.id != SkillIds.PLAYER_SKILL_NONE) {
				GameData.Instance.addTokens (current.name, 1);
			}
		}
		GameData.Instance.SendSkillStatusEvent ();
	}

	public void addCoins (int value)
	{
		GameData.Instance.addCoins (value, "Debug", true);
	}

	public void levelUp ()
	{
		// Adds exactly the XP still needed for the next level.
		GameData.Instance.addXp (GameData.Instance.getRemainingXpToLevelUp ());
	}

	public void debugEndGame (bool success)
	{
		// Resumes play and hides this canvas before the level is ended.
		pauseScreen.debugResumeGame ();
		gameObject.SetActive (false);
		LevelController.Instance.debugEndGame (success);

	}

	public void completeMissions ()
	{
		pauseScreen.debugResumeGame ();
		gameObject.SetActive (false);
		LevelController.Instance.completeMission ();
	}
}
