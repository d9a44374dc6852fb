/*
 * While the level runs, moves a playing source's volume toward a level that falls with the
 * player's distance, and sets it to zero when sound is off.
 */
using UnityEngine;

public class ChangeAudioSourceVolumeOnPlayerDistance : MonoBehaviour {

    public AudioSource AudioSourceToAlterVolume;
    public Transform ParentTransform;

    public float VolumeRangeMin;
    public float VolumeRangeMax = 10;

    // Update is called once per frame
    void Update () {
        if (AudioSourceToAlterVolume != null)
        {
            if (AudioSourceToAlterVolume.isPlaying)
            {
                if (LevelController.Instance.gameRunning)
                {
                    float TargetDistance = Vector3.Distance(ParentTransform.position, LevelController.Instance.player.transform.position);
                    if (!GameData.Instance.isSoundEnabled()) {
                        AudioSourceToAlterVolume.volume = 0f;
                    } else {
                        // Target is clamp(max - distance, min, max) / max: with max 10 and
                        // distance 4 it is 0.6; lerping by deltaTime covers only part of the gap
                        // each frame.
                        AudioSourceToAlterVolume.volume = Mathf.Lerp(AudioSourceToAlterVolume.volume, Mathf.Clamp(VolumeRangeMax - TargetDistance, VolumeRangeMin, VolumeRangeMax) / VolumeRangeMax, Time.deltaTime);
                    }
                }
            }
        }
    }
}
