/*
 * Fades the referenced source out while the level is not running and back up toward TargetVolume
 * while it runs, forcing zero whenever sound is off.
 */
using UnityEngine;

public class TurnOnOffAudioSourceOnPause : MonoBehaviour {
    public AudioSource AudioSourceReference;
    [Range (0, 1)]
    public float TargetVolume;

    [Tooltip("For Use with Change Audio Source Volume On Player Distance Script")]
    public bool DoNotChangeVolumeOnResume;

    void Update()
    {
        // Soft volume off Audio on pause
        if (!LevelController.Instance.gameRunning)
        {
            if (AudioSourceReference != null) {
                if (GameData.Instance.isSoundEnabled()) {
                    if (AudioSourceReference.volume > 0) {
                        // At 2 per second a full-volume source is silent after half a second;
                        // unscaled time keeps the fade moving even when Time.timeScale is zero.
                        AudioSourceReference.volume -= Time.unscaledDeltaTime * 2f;
                    }
                } else {
                    AudioSourceReference.volume = 0;
                }
            }
        }
        // Return Audio to normal if Not Paused
        else
        {
            // With DoNotChangeVolumeOnResume set, the volume is left untouched while the game
            // runs, even when sound is off.
            if (AudioSourceReference != null && !DoNotChangeVolumeOnResume)
            {
                if (GameData.Instance.isSoundEnabled()) {
                    if (AudioSourceReference.volume < TargetVolume) {
                        AudioSourceReference.volume += Time.deltaTime * 2f;
                    }
                } else {
                    AudioSourceReference.volume = 0;
                }
            }
        }
    }
}
