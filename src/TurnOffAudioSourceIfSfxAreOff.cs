/*
 * Enables or disables the referenced source to match the sound setting at start and, if
 * ConstantCheck is set, again each real-time second until the flag is cleared or the object is
 * destroyed.
 */
using UnityEngine;
using System.Collections;

public class TurnOffAudioSourceIfSfxAreOff : MonoBehaviour {
    public AudioSource AudioSourceReference;

	[Tooltip("Will check for sfx state change every second")]
	public bool ConstantCheck;

	private Coroutine SoundCheckCoroutine;

	// Use this for initialization
	public void Start () {
        SettingVolume();

         if (ConstantCheck) SoundCheckCoroutine = StartCoroutine(ConstantSoundStateCheck());
    }

	public void OnDestroy()
	{
		if (SoundCheckCoroutine != null) StopCoroutine(SoundCheckCoroutine);
	}

    public void SettingVolume() { 
        if (AudioSourceReference != null) AudioSourceReference.enabled = GameData.Instance.isSoundEnabled();
    }

	private IEnumerator ConstantSoundStateCheck()
	{
		// Clearing ConstantCheck ends the loop after the current one-second wait.
		while (ConstantCheck)
		{
			yield return new WaitForSecondsRealtime(1);
            SettingVolume();
		}
	}
}
