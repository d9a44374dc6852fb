/*
 * Starts calm and combat music for the session planet on this object and crossfades them each
 * frame. On boss levels combat starts at full volume and calm at zero; otherwise the reverse.
 * While the level controller reports the game not running, both fade out on unscaled time, which
 * advances even when Time.timeScale is zero. While running, combat rises during combat or on boss
 * levels and falls otherwise, and calm rises back to full.
 */
using UnityEngine;
using UnityEngine.Audio;

public class LevelMusic : MonoBehaviour {
    private AudioSource combatAudio;
    private AudioSource _calmAudio;

    public AudioMixerGroup explorationGroup;
    public AudioMixerGroup combatGroup;

    private LevelController _controller;
    private bool IsBossLevel;

	void Start () {
        _controller = GetComponent<LevelController>();
        IsBossLevel = GameData.Instance.isBossLevel(GameData.Instance.getSessionLevel());
        //play music on transition between planets because this prefab is instantiated
        //at the beginning of them.
        AudioClip chosenClip = ListConfig<LevelSpecs, PlanetIds>.getSpecs(GameData.Instance.getSessionPlanet()).calmMusic;
        if (chosenClip)
        {
            _calmAudio = Utils.add2DAudioSource(gameObject, explorationGroup, chosenClip, true);
            _calmAudio.volume = IsBossLevel ? 0 : 1;
            AudioManager.Instance.playMusic(_calmAudio);
        }
        chosenClip = ListConfig<LevelSpecs, PlanetIds>.getSpecs(GameData.Instance.getSessionPlanet()).combatMusic;
        if (chosenClip)
        {
            combatAudio = Utils.add2DAudioSource(gameObject, combatGroup, chosenClip, true);
            combatAudio.volume = IsBossLevel ? 1 : 0;
            AudioManager.Instance.playMusic(combatAudio);
        }
	}

    void Update () {
        // Soft volume off music on pause
        if (!_controller.gameRunning) {
            if (combatAudio && combatAudio.volume > 0) combatAudio.volume -= Time.unscaledDeltaTime * 2f;
            if (_calmAudio && _calmAudio.volume > 0) _calmAudio.volume -= Time.unscaledDeltaTime * 2f;
        } else {
            if (combatAudio) {
                if (LevelInfo.Instance.isInCombat() || IsBossLevel) {
                    if (combatAudio.volume < 1) combatAudio.volume += Time.deltaTime;
                } else if (combatAudio.volume > 0) {
                    // Combat fades out at a fifth of its fade-in rate: from full it takes five
                    // seconds to reach zero, against one second to rise.
                    combatAudio.volume -= Time.deltaTime * 0.2f;
                }
            }
            if (_calmAudio && _calmAudio.volume < 1) {
                _calmAudio.volume += Time.deltaTime * 2f;
            }
        }
    }
}
